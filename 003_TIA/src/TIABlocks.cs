/*
 * Static helpers that export, import, list and delete a controller's program blocks through TIA
 * Openness. User folders under the program block root are walked recursively, with nested folders
 * visited before a folder's own blocks. This order holds both when searching for a block to export
 * and when collecting names. Folder paths given as text are split on '/' and their first two
 * segments are skipped, so the third segment names a folder directly under the root. System blocks
 * are handled through the first folder of the root's system folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;

namespace TIA
{
    public static class TIABlocks
    {
        #region Method section

        /// <summary>
        /// Exports a specific block as .xml and if it is SCL also as .scl
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="path"></param>
        /// <param name="blockName"></param>
        public static void ExportBlocks(ControllerTarget controller, string path, string blockName)
        {
            // Searches the user folders first, and tries the root level only if the block is not
            // found there. path is a base name without an extension, since .xml and .scl are
            // appended to it.
            bool result = export(controller, blockName, path);
            if (!result)
            {
                // If the root holds no such block either, exportBlock receives null and exports
                // nothing.
                exportBlock(controller.ProgramblockFolder.Blocks.Find(blockName), controller, blockName, path);
            }
        }

        /// <summary>
        /// Returns all blocknames of a controller
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public static List<string> GetBlockNames(ControllerTarget controller)
        {
            List<string> blockNames = new List<string>();
            // Blocks from user folders come first in the list, followed by those directly under
            // the root.
            getNames(controller, ref blockNames);

            foreach (IBlock block in controller.ProgramblockFolder.Blocks)
            {
                blockNames.Add(block.Name);
            }
            return blockNames;
        }

        /// <summary>
        /// All blocks at the system level can be imported to the specified folderPath. If the folder does not exist, it will be created.
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="path"></param>
        /// <param name="folderPath"></param>
        public static void ImportBlock(ControllerTarget controller, string path, string folderPath)
        {
            ProgramblockUserFolder folder = null;
            if (folderPath != null)
            {
                // For 'a/b/Motors/Pumps' the segments are a, b, Motors and Pumps: Motors is found
                // or created under the root, Pumps under Motors, and the import goes into Pumps. A
                // path with two or fewer segments imports at the root.
                string[] folders = folderPath.Split(separator: '/');
                ProgramblockSystemFolder sysFolder = controller.ProgramblockFolder;



                if (folders.Length > 2)
                {
                    //check if subfolders exist and create them otherwise
                    folder = sysFolder.Folders.Find(folders[2]);
                    ProgramblockUserFolder prefolder;
                    if (folder == null)
                        sysFolder.Folders.Create(folders[2]);
                    // The folder is looked up again after Create, because the created folder is
                    // not taken from the Create call.
                    folder = sysFolder.Folders.Find(folders[2]);

                    for (int i = 3; i < folders.Length; i++)
                    {
                        prefolder = folder.Folders.Find(folders[i]);
                        if (prefolder == null)
                            folder.Folders.Create(folders[i]);
                        folder = folder.Folders.Find(folders[i]);
                    }
                    // Override replaces any block of the same name already in the folder.
                    folder.Blocks.Import(path, ImportOptions.Override);
                }
                else
                {
                    try
                    {
                        sysFolder.Blocks.Import(path, ImportOptions.Override);
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                }
            }
            else
            {
                try
                {
                    // With no folder path, the import goes to the root.
                    controller.ProgramblockFolder.Blocks.Import(path, ImportOptions.Override);
                }
                catch (Exception x)
                {
                    throw (x);
                }
            }
        }

        /// <summary>
        /// The block which should be removed will be looked for and deleted in the specified path (if given) or at the system level.
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="blockName"></param>
        /// <param name="filepath"></param>
        public static void RemoveBlock(ControllerTarget controller, string blockName, string filepath)
        {
            // Uses the same path convention as ImportBlock, but folders are not created here:
            // every named folder and the block itself must exist.
            ProgramblockSystemFolder sysfolder = null;
            if (filepath != null)
            {
                string[] folders = filepath.Split(separator: '/');


                if (folders.Length <= 2)
                {
                    sysfolder = controller.ProgramblockFolder;
                    IBlock block = sysfolder.Blocks.Find(blockName);
                    sysfolder.Blocks.Delete(block);
                }
                else
                {
                    ProgramblockUserFolder folder = controller.ProgramblockFolder.Folders.Find(folders[2]);
                    for (int i = 3; i < folders.Length; i++)
                    {
                        folder = folder.Folders.Find(folders[i]);
                    }
                    IBlock block = folder.Blocks.Find(blockName);
                    folder.Blocks.Delete(block);
                }
            }
            else
            {
                sysfolder = controller.ProgramblockFolder;
                IBlock block = sysfolder.Blocks.Find(blockName);
                sysfolder.Blocks.Delete(block);
            }

        }

        /// <summary>
        /// Exports all system blocks to the specified folder
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="path"></param>
        public static void ExportSystemBlock(ControllerTarget controller, string path)
        {
            // path is joined to file names by plain concatenation, so it must end with a separator
            // to write inside a directory. Each file is named after its block plus 'system.xml'.
            SystemblockSystemFolder sysfolder = controller.ProgramblockFolder.SystemFolder;

            foreach (SystemblockComponentFolder item in sysfolder.Folders)
            {
                foreach (IBlock block in item.Blocks)
                {
                    // Any earlier export of the same block is deleted before the new file is
                    // written.
                    if (File.Exists(path + block.Name + "system.xml"))
                        File.Delete(path + block.Name + "system.xml");

                    try
                    {
                        block.Export(path + block.Name + "system" + ".xml", ExportOptions.WithDefaults);
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                }
            }
        }

        /// <summary>
        /// Imports the system blocks to the SystemFolder -> only path to file is needed.
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="path"></param>
        public static void ImportSystemBlock(ControllerTarget controller, string path)
        {
            try
            {

                // Always imports into the first system component folder.
                controller.ProgramblockFolder.SystemFolder.Folders[0].Blocks.Import(path, ImportOptions.Override);
            }
            catch (Exception x)
            {
                throw (x);
            }
        }

        /// <summary>
        /// Deletes a block by name from the first system component folder, which is the only one
        /// searched.
        /// </summary>
        public static void RemoveSystemBlock(ControllerTarget controller, string blockname)
        {
            //only 1 Folder, where something can be found
            IBlock block = controller.ProgramblockFolder.SystemFolder.Folders[0].Blocks.Find(blockname);
            controller.ProgramblockFolder.SystemFolder.Folders[0].Blocks.Delete(block);
        }

        /// <summary>
        /// Fills the caller's TIAFolder with the root's name, then a nested folder tree that
        /// mirrors the user folders and their block names, then the root's own block names.
        /// </summary>
        public static void GetFileSystem(ControllerTarget controller, ref TIAFolder folder)
        {
            folder.Name = controller.ProgramblockFolder.Name;
            getSubFolders(controller, ref folder);

            foreach (IBlock block in controller.ProgramblockFolder.Blocks)
            {
                folder.AddBlockNames(block.Name);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Writes path + '.xml' for any block; for an SCL block it first also generates an SCL
        /// source at path + '.scl'. A null block only prints the message.
        /// </summary>
        private static void exportBlock(IBlock block, ControllerTarget controller, string blockname, string path)
        {
            Console.WriteLine("Exporting " + blockname);

            if (block != null)
            {

                if (block.ProgrammingLanguage == ProgrammingLanguage.SCL)
                {
                    try
                    {
                        controller.ProgramblockFolder.GenerateSourceFromBlocks(new IBlock[] { block }, path + ".scl");
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                }

                try
                {
                    block.Export(path + ".xml", ExportOptions.WithDefaults | ExportOptions.WithReadOnly);
                }
                catch (Exception x)
                {
                    throw (x);
                }
            }

        }

        /// <summary>
        /// Depth-first search of the user folders, in which a folder's subfolders are searched
        /// before its own blocks. The first hit is exported and ends the search with true; false
        /// means no user folder holds the block.
        /// </summary>
        private static bool export(ControllerTarget controller, string blockname, string path)
        {

            ProgramblockUserFolderAggregation folders = controller.ProgramblockFolder.Folders;

            foreach (ProgramblockUserFolder folder in folders)
            {
                // Recursion is skipped for folders without subfolders, since it would find nothing
                // there.
                if (folder.Folders.Count != 0)
                {
                    bool found;
                    try
                    {
                        found = export(folder, blockname, path, controller);
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                    if (found)
                        return true;
                }
                if (folder.Blocks.Find(blockname) != null)
                {
                    try
                    {
                        exportBlock(folder.Blocks.Find(blockname), controller, blockname, path);
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the same search one level down and is called recursively for each nested folder.
        /// </summary>
        private static bool export(ProgramblockUserFolder folder, string blockname, string path, ControllerTarget controller)
        {
            foreach (ProgramblockUserFolder userFolders in folder.Folders)
            {
                if (userFolders.Folders.Count != 0)
                {
                    bool found;
                    try
                    {
                        found = export(userFolders, blockname, path, controller);
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                    if (found)
                    {
                        return true;
                    }
                }
                if (userFolders.Blocks.Find(blockname) != null)
                {
                    try
                    {
                        exportBlock(userFolders.Blocks.Find(blockname), controller, blockname, path);
                    }
                    catch (Exception x)
                    {
                        throw (x);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the block names of every user folder, adding the names from nested folders
        /// before those of the folder itself.
        /// </summary>
        private static void getNames(ControllerTarget controller, ref List<string> blockNames)
        {
            ProgramblockUserFolderAggregation folders = controller.ProgramblockFolder.Folders;

            foreach (ProgramblockUserFolder folder in folders)
            {
                if (folder.Folders.Count != 0)
                {
                    getNames(folder, ref blockNames);
                }

                IBlockAggregation blocks = folder.Blocks;
                foreach (IBlock block in blocks)
                {
                    blockNames.Add(block.Name);
                }
            }
        }

        private static void getNames(ProgramblockUserFolder folder, ref List<string> blockNames)
        {
            foreach (ProgramblockUserFolder userFolders in folder.Folders)
            {
                if (userFolders.Folders.Count != 0)
                {
                    getNames(userFolders, ref blockNames);
                }
                IBlockAggregation blocks = userFolders.Blocks;
                foreach (IBlock block in blocks)
                {
                    blockNames.Add(block.Name);
                }
            }
        }

        /// <summary>
        /// Builds one TIAFolder per user folder under the root with its block names, fills in its
        /// subfolders recursively, and only then attaches it to the parent.
        /// </summary>
        private static void getSubFolders(ControllerTarget controller, ref TIAFolder folder)
        {
            ProgramblockUserFolderAggregation folders = controller.ProgramblockFolder.Folders;

            foreach (ProgramblockUserFolder fold in folders)
            {
                TIAFolder subFolder = new TIAFolder();
                subFolder.Name = fold.Name;
                IBlockAggregation blocks = fold.Blocks;
                foreach (IBlock block in blocks)
                {
                    subFolder.AddBlockNames(block.Name);
                }
                getSubFolders(fold, ref subFolder);
                folder.AddSubFolder(subFolder);
            }
        }

        /// <summary>
        /// Recursive step of getSubFolders for nested user folders.
        /// </summary>
        private static void getSubFolders(ProgramblockUserFolder userFolders, ref TIAFolder folder)
        {
            foreach (ProgramblockUserFolder fold in userFolders.Folders)
            {
                TIAFolder subFolder = new TIAFolder();
                subFolder.Name = fold.Name;
                IBlockAggregation blocks = fold.Blocks;
                foreach (IBlock block in blocks)
                {
                    subFolder.AddBlockNames(block.Name);
                }
                getSubFolders(fold, ref subFolder);
                folder.AddSubFolder(subFolder);
            }
        }
        #endregion
    }
}
