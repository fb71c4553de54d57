/*
 * Wraps one TiaPortal session and one open project behind calls keyed by device name, for
 * exporting, importing, compiling and copying library content into PLC programs. Each public
 * operation first resolves a device name to its controller through getController, which searches
 * the project's devices. It then hands that controller to TIABlocks, TIATags or TIALibrary, or to
 * the engineering collections directly. A TiaPortal object is created as soon as an Openess is
 * constructed, while the project, Library and Network exist only after ConnectToProject, so that
 * call must come first. Where no controller matches, most operations skip their work.
 */
using System;
using System.Collections.Generic;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using Siemens.Engineering.Compiler;
using System.IO;
using Microsoft.Win32;

namespace TIA
{
    public class Openess
    {
        #region Public
        /// <summary>
        /// Filled with the project's devices by ConnectToProject; getController looks devices up by
        /// name through it.
        /// </summary>
        public ProjectDevices Devices = new ProjectDevices();
        /// <summary>
        /// Null until ConnectToProject. A library must then be opened on it through
        /// ConnectGlobalLibrary or ConnectProjectLibrary before the Import...FromLibrary methods
        /// can find master copies.
        /// </summary>
        public TIALibrary Library;
        /// <summary>
        /// Null until ConnectToProject builds it for the opened project.
        /// </summary>
        public ProjectNetwork Network;

        public Openess()
        {
            
        }
        /// <summary>
        /// Opens the project file at path in this instance's portal and rebuilds Devices, Network
        /// and Library around it. The three are only touched once Open succeeds, so a failed open
        /// leaves them as they were.
        /// </summary>
        public void ConnectToProject(string path)
        {
            try
            {
                proj = portal.Projects.Open(path);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            Devices.ConnectProject(proj);
            Network = new ProjectNetwork(proj);
            Library = new TIALibrary(portal, proj);
        }

        /// <summary>
        /// Disposes the portal created with this instance; it does not call Save or CloseProject
        /// itself.
        /// </summary>
        public void Dispose()
        {
            portal.Dispose();
        }

        /// <summary>
        /// Resolves the controller and lets Library copy the master copy into the program block
        /// folder named by Path; TIALibrary.ImportBlocksFromLibrary decides how Path is split.
        /// </summary>
        public void ImportBlocksFromLibrary(string deviceName, string masterCopyName, string Path)
        {
            ControllerTarget controller = getController(deviceName);
            Library.ImportBlocksFromLibrary(controller, masterCopyName, Path);
        }

        public void ImportDataTypesFromLibrary(string deviceName, string masterCopyName)
        {
            ControllerTarget controller = getController(deviceName);
            Library.ImportDataTypesFromLibrary(controller, masterCopyName);
        }

        public void ImportTagTableFromLibrary(string deviceName, string masterCopyName)
        {
            ControllerTarget controller = getController(deviceName);
            Library.ImportTagTableFromLibrary(controller, masterCopyName);
        }

        /// <summary>
        /// Returns an empty list, not null, when the device has no controller.
        /// </summary>
        public List<string> GetBlockNames(string devicename)
        {
            List<string> blocks = new List<string>();
            ControllerTarget controller = getController(devicename);
            if (controller != null)
            {
                blocks = TIABlocks.GetBlockNames(controller);
            }
            return blocks;
        }

        /// <summary>
        /// path is given without an extension. Any path.xml or path.scl is deleted before the
        /// controller is even looked up, so both files are gone whether or not the export then
        /// runs.
        /// </summary>
        public void ExportBlock(string devicename, string path, string blockname)
        {
            if (System.IO.File.Exists(path + ".xml"))
            {
                System.IO.File.Delete(path + ".xml");
            }
            if (System.IO.File.Exists(path + ".scl"))
            {
                System.IO.File.Delete(path + ".scl");
            }
            ControllerTarget controller = getController(devicename);
            if (controller != null)
            {
                try
                {
                    TIABlocks.ExportBlocks(controller, path, blockname);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

        }

        public void ImportBlocks(string devicename, string path, string folderPath)
        {
            ControllerTarget controller = getController(devicename);
            if (controller != null)
            {
                try
                {
                    TIABlocks.ImportBlock(controller, path, folderPath);
                }
                catch (Exception ex)
                {

                    throw ex;
                }

            }

        }

        /// <summary>
        /// Collects the names of the controller's data types in the order getUDTs walks the
        /// folders; the list is empty when no controller is found.
        /// </summary>
        public List<string> GetUDTs(string devicename)
        {

            List<string> udts = new List<string>();
            ControllerTarget controller = getController(devicename);
            if (controller != null)
            {
                try
                {
                    getUDTs(controller, ref udts);
                }
                catch (Exception ex)
                {

                    throw ex;
                }

            }
            return udts;
        }

        /// <summary>
        /// path is the full file name, and an existing file there is deleted first. The user
        /// folders are searched through exportUDTs, and the top-level data type folder is tried
        /// only when no user folder holds udtName.
        /// </summary>
        public void ExportUDTs(string deviceName, string path, string udtName)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                if (!exportUDTs(controller, path, udtName))
                {
                    try
                    {
                        controller.ControllerDatatypeFolder.Datatypes.Find(udtName).Export(path, ExportOptions.WithDefaults);
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// ImportOptions.Override lets the imported type replace an existing one of the same name.
        /// </summary>
        public void ImportUDTs(string deviceName, string path)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                controller.ControllerDatatypeFolder.Datatypes.Import(path, ImportOptions.Override);
            }
        }

        public void Save()
        {
            proj.Save();
        }

        /// <summary>
        /// proj is cleared after closing, so any later project call needs another ConnectToProject
        /// first; Devices, Library and Network are not reset here.
        /// </summary>
        public void CloseProject()
        {
            proj.Close();
            proj = null;
        }

        /// <summary>
        /// Replaces the external source called blockname with the file at filepath: an existing
        /// source of that name is deleted first, so the name ends up bound to the new file.
        /// </summary>
        public void AddSourceFile(string deviceName, string blockname, string filepath)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                try
                {
                    ExternalSource existing = controller.ExternalSourceFolder.ExternalSources.Find(blockname);
                    if (existing != null)
                        controller.ExternalSourceFolder.ExternalSources.Delete(existing);
                    controller.ExternalSourceFolder.ExternalSources.CreateFromFile(blockname, filepath);
                }
                catch (Exception ex)
                {
                    
                    throw ex;
                }

            }
        }

        /// <summary>
        /// Generates and compiles blocks from every external source in the controller's folder, not
        /// only the ones just added. The first source that throws ends the loop, and later sources
        /// are not processed.
        /// </summary>
        public void GernerateBlocksFromSource(string deviceName)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                foreach (ExternalSource block in controller.ExternalSourceFolder.ExternalSources)
                {
                    try
                    {
                        block.GenerateBlocksFromSourceAndCompile();
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }
                }
            }
        }

        public void RemoveBlock(string devicename, string blockName, string filepath)
        {
            ControllerTarget controller = getController(devicename);
            if (controller != null)
            {
                try
                {
                    TIABlocks.RemoveBlock(controller, blockName, filepath);
                }
                catch (Exception ex)
                {

                    throw ex;
                }

            }
        }

        public void ExportSystemBlocks(string deviceName, string path)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                try
                {
                    TIABlocks.ExportSystemBlock(controller, path);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }
        }

        public void ImportSystemBlocks(string deviceName, string path)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                try
                {
                    TIABlocks.ImportSystemBlock(controller, path);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }
        }

        public void Compile(string deviceName)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
               // The compiler result is not read, so compile errors do not surface to the caller.
               controller.ProgramblockFolder.Compile(default(BuildOptions));
            }
        }

        /// <summary>
        /// Fills folder, passed by ref, with the controller's block folder structure via TIABlocks;
        /// folder is left untouched when no controller is found.
        /// </summary>
        public void GetFileSystem(string deviceName, ref TIAFolder folder)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                TIABlocks.GetFileSystem(controller, ref folder);
            }
        }

        /// <summary>
        /// path is used as a prefix for one file per tag table, as TIATags.ExportTags builds the
        /// names.
        /// </summary>
        public void ExportTags(string deviceName, string path)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                try
                {
                    TIATags.ExportTags(controller, path);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }
        }

        public void ImportTags(string deviceName, string path)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
            {
                try
                {
                    TIATags.ImportTags(controller, path);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the name of the controller device item, which can differ from deviceName. When
        /// the device is unknown or has no controller it returns the literal text "not a
        /// controller", so a caller compares against that text to detect the miss.
        /// </summary>
        public string GetControllerName(string deviceName)
        {
            ControllerTarget controller = getController(deviceName);
            if (controller != null)
                return controller.Name;
            else
                return "not a controller";
        }
        
        /// <summary>
        /// deviceName must name a device with a controller: the result of getController goes
        /// straight to TIATags, as it also does in ExportConstants and RemoveSystemBlock.
        /// </summary>
        public List<string> GetTagTableNames(string deviceName)
        {
            ControllerTarget controller = getController(deviceName);
            return TIATags.GetTagTableNames(controller);
        }

        /// <summary>
        /// Exports each constant of table tablename to its own file; path is a prefix joined
        /// directly to each constant name.
        /// </summary>
        public void ExportConstants(string deviceName, string path, string tablename)
        {
            ControllerTarget controller = getController(deviceName);
            try
            {
                TIATags.GetConstants(controller, path, tablename);
            }
            catch (Exception ex)
            {
                
                throw ex;
            }
        }
        
        public void RemoveSystemBlock(string deviceName, string blockName)
        {
            ControllerTarget controller = getController(deviceName);
            TIABlocks.RemoveSystemBlock(controller, blockName);
        }
        #endregion
        #region Private


        /// <summary>
        /// Collects the data type names directly in the top-level data type folder, then depth
        /// first from all user folders.
        /// </summary>
        private void getUDTs(ControllerTarget controller, ref List<string> udts)
        {
            foreach (Siemens.Engineering.SW.ControllerDatatype udt in controller.ControllerDatatypeFolder.Datatypes)
            {
                udts.Add(udt.Name);
            }
            Siemens.Engineering.SW.ControllerDatatypeUserFolderAggregation UDTFolders = controller.ControllerDatatypeFolder.Folders;
            foreach (ControllerDatatypeUserFolder folder in UDTFolders)
            {
                // A folder's subfolders are walked before its own types, so with folder A holding
                // subfolder B, B's types are listed before A's.
                if (folder.Folders.Count != 0)
                {
                    getUDTs(folder, ref udts);
                }
                foreach (Siemens.Engineering.SW.ControllerDatatype udt in folder.Datatypes)
                {
                    udts.Add(udt.Name);
                }
            }
        }

        /// <summary>
        /// Performs the same walk as the overload above, started from a user folder instead of the
        /// controller's top-level folder. It adds only the types of UDTFolders' subfolders; its
        /// caller adds UDTFolders' own types afterwards.
        /// </summary>
        private void getUDTs(ControllerDatatypeUserFolder UDTFolders, ref List<string> udts)
        {
            foreach (ControllerDatatypeUserFolder folder in UDTFolders.Folders)
            {
                if (folder.Folders.Count != 0)
                {
                    getUDTs(folder, ref udts);
                }
                foreach (Siemens.Engineering.SW.ControllerDatatype udt in folder.Datatypes)
                {
                    udts.Add(udt.Name);
                }
            }
        }

        /// <summary>
        /// Searches the user folders depth first for udtName, exports the first match to path and
        /// returns true; false means no user folder holds it. Each folder's subfolders are searched
        /// before the folder itself, so a name in both A and A's subfolder B is exported from B.
        /// Types directly in the top-level folder are not looked at here.
        /// </summary>
        private bool exportUDTs(ControllerTarget controller, string path, string udtName)
        {

            Siemens.Engineering.SW.ControllerDatatypeUserFolderAggregation UDTFolders = controller.ControllerDatatypeFolder.Folders;
            foreach (ControllerDatatypeUserFolder folder in UDTFolders)
            {
                if (folder.Folders.Count != 0)
                {
                    bool found;
                    try
                    {
                        found = exportUDTs(folder, path, udtName);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    if (found)
                    {
                        return true;
                    }
                }
                
                if (folder.Datatypes.Find(udtName) != null)
                {
                    try
                    {
                        folder.Datatypes.Find(udtName).Export(path, ExportOptions.WithDefaults);
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Runs the same search as the overload above over the subfolders of a user folder; the
        /// folder passed in is checked by its caller.
        /// </summary>
        private bool exportUDTs(ControllerDatatypeUserFolder folders, string path, string udtName)
        {
            foreach (ControllerDatatypeUserFolder folder in folders.Folders)
            {
                if (folder.Folders.Count != 0)
                {
                    bool found;
                    try
                    {
                        found = exportUDTs(folder, path, udtName);
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }
                    if (found)
                    {
                        return true;
                    }
                }
                if (folder.Datatypes.Find(udtName) != null)
                {
                    try
                    {
                        folder.Datatypes.Find(udtName).Export(path, ExportOptions.WithDefaults);
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first device item that is a ControllerTarget, or null if there is none or
        /// the device name is unknown.
        /// </summary>
        private ControllerTarget getController(string deviceName)
        {
                Device device = Devices.GetDevices().Find(deviceName);
                if (device == null) return null;
                Siemens.Engineering.HW.IDeviceItemAggregation deviceItems = device.DeviceItems;
                ControllerTarget controller = null;

                // Only the device's top-level items are checked, in collection order, and the
                // first ControllerTarget found ends the loop.
                foreach (var deviceItem in deviceItems)
                {
                    controller = deviceItem as ControllerTarget;
                    if(controller != null)
                    {
                        break;
                    }
                }
              return controller;
        }
        #endregion

        #region data
        /// <summary>
        /// Created when the Openess is constructed, so the engineering assemblies must already be
        /// resolvable at that point, which OpenessFactory's resolver arranges.
        /// </summary>
        private TiaPortal portal = new TiaPortal();
        /// <summary>
        /// Set by ConnectToProject and cleared by CloseProject; Save and CloseProject use it
        /// directly.
        /// </summary>
        private Project proj;
        #endregion
    }
}
