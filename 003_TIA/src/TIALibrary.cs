/*
 * Finds master copies in a portal library and copies them into a controller's program block, data
 * type or tag folders. The library is chosen by ConnectGlobalLibrary or ConnectProjectLibrary,
 * which must run before any other method because every lookup goes through Library. Lookups check
 * the library's top-level copies first and then walk the user folder tree depth first, taking the
 * first match. A name used twice therefore resolves to whichever copy is found first in that
 * order.
 */
using System;
using System.Collections.Generic;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using Siemens.Engineering.Compiler;
using System.Collections;
using System.IO;
using Siemens.Engineering.Library;
using Siemens.Engineering.Library.MasterCopies;

namespace TIA
{
    public class TIALibrary
    {
        private ILibrary Library;
        private TiaPortal portal;
        private Project proj;

        /// <summary>
        /// Keeps the portal and project only to open a library later; no library is selected yet.
        /// </summary>
        public TIALibrary(TiaPortal Portal, Project Proj)
        {
            portal = Portal;
            proj = Proj;
        }
        /// <summary>
        /// Opens the global library file at path and makes it the current library, replacing any
        /// earlier choice.
        /// </summary>
        public void ConnectGlobalLibrary(string path)
        {
            Library = portal.GlobalLibraries.Open(path);
        }

        public void ConnectProjectLibrary()
        {
            // Makes the project's own library the current one, replacing any earlier choice.
            Library = proj.ProjectLibrary;
        }

        /// <summary>
        /// Top-level master copies come first, then every copy in the folder tree.
        /// </summary>
        public List<string> GetMasterCopies()
        {
            List<string> masterCopies = new List<string>();
            foreach (MasterCopy master in Library.MasterCopyFolder.MasterCopies)
            {
                masterCopies.Add(master.Name);
            }
            if (Library.MasterCopyFolder.Folders != null)
            {
                foreach (MasterCopyUserFolder folder in Library.MasterCopyFolder.Folders)
                {
                    addSubFolders(ref masterCopies, folder);
                }
            }
            return masterCopies;
        }

        /// <summary>
        /// Path is split on '/', and its first two segments are ignored: with two or fewer segments
        /// the copy goes to the top program block folder. For "a/b/c/d" the segments are a, b, c
        /// and d. c is found or created under the program block folder, then d inside c, and the
        /// copy lands in d.
        /// </summary>
        public void ImportBlocksFromLibrary(ControllerTarget controller, string masterCopyName, string Path)
        {
            string[] segments = Path.Split('/');
            MasterCopy masterCopy = Library.MasterCopyFolder.MasterCopies.Find(masterCopyName);
            if (masterCopy == null)
            {
                foreach (MasterCopyUserFolder folder in Library.MasterCopyFolder.Folders)
                {
                    masterCopy = getMasterCopy(masterCopyName, folder);
                    if (masterCopy != null)
                        break;
                }
            }

            if (segments.Length <= 2)
            {
                ProgramblockSystemFolder folder = controller.ProgramblockFolder;
                masterCopy.CopyTo(folder, MasterCopyMode.Default);
            }
            else
            {
                ProgramblockUserFolder folder = controller.ProgramblockFolder.Folders.Find(segments[2]);
                if (folder == null)
                {
                    folder = controller.ProgramblockFolder.Folders.Create(segments[2]);
                }
                for (int i = 3; i < segments.Length; i++)
                {
                    // Every later segment is looked up and created inside the previous one, and the
                    // copy lands in the last one.
                    ProgramblockUserFolder tempFolder = folder.Folders.Find(segments[i]);
                    if (tempFolder == null)
                    {
                        folder.Folders.Create(segments[i]);
                    }
                    // The folder is looked up again after a possible Create, so the new and the
                    // existing case both continue from the Find result.
                    tempFolder = folder.Folders.Find(segments[i]);
                    folder = tempFolder;
                }
                masterCopy.CopyTo(folder, MasterCopyMode.Default);
            }
        }

        /// <summary>
        /// These two methods look at the top-level master copies first and then, as
        /// ImportBlocksFromLibrary does, through the folders; a name found nowhere makes CopyTo fail.
        /// </summary>
        public void ImportDataTypesFromLibrary(ControllerTarget controller, string masterCopyName)
        {
            ControllerDatatypeSystemFolder folder = controller.ControllerDatatypeFolder;
            MasterCopy masterCopy = Library.MasterCopyFolder.MasterCopies.Find(masterCopyName);
            foreach (MasterCopyUserFolder userFolder in Library.MasterCopyFolder.Folders)
                if (masterCopy == null)
                    masterCopy = getMasterCopy(masterCopyName, userFolder);
            masterCopy.CopyTo(folder, MasterCopyMode.Default);
            
        }

        public void ImportTagTableFromLibrary(ControllerTarget controller, string masterCopyName)
        {
            MasterCopy masterCopy = Library.MasterCopyFolder.MasterCopies.Find(masterCopyName);
            foreach (MasterCopyUserFolder userFolder in Library.MasterCopyFolder.Folders)
                if (masterCopy == null)
                    masterCopy = getMasterCopy(masterCopyName, userFolder);
            masterCopy.CopyTo(controller.ControllerTagFolder, MasterCopyMode.Default);
        }


        /// <summary>
        /// Searches depth first: a folder's own copies are checked before its subfolders, and the
        /// first match anywhere wins. Null means the name is not in this branch.
        /// </summary>
        private MasterCopy getMasterCopy(string name, MasterCopyUserFolder folder)
        {
            if (folder.MasterCopies.Find(name) != null)
                return folder.MasterCopies.Find(name);
            else
            {
                if (folder.Folders != null)
                {
                    foreach (MasterCopyUserFolder folder2 in folder.Folders)
                    {
                        MasterCopy found = getMasterCopy(name, folder2);
                        if (found != null)
                            return found;
                    }

                }
                return null;
            }
            
        }

        /// <summary>
        /// Adds the folder's own copy names before descending, so each folder's names come before
        /// those of its subfolders.
        /// </summary>
        private void addSubFolders(ref List<string> masterCopies, MasterCopyUserFolder folder)
        {

            foreach (MasterCopy master in folder.MasterCopies)
            {
                masterCopies.Add(master.Name);
            }
            if (folder.Folders != null)
            {
                foreach (MasterCopyUserFolder folder2 in folder.Folders)
                    addSubFolders(ref masterCopies, folder2);

            }

        }
    }
}
