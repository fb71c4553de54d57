/*
 * Runs the redundancy wizard's work on a project through one shared Openess handle: it connects,
 * checks the master and standby controllers and their transfer areas, gathers network data,
 * rewrites exported blocks for one controller, imports them back and checks the result. The public
 * methods share static state: the API handle, the controller-to-device map, the selected device
 * and the folder tree. ConnectProject must run first. VerifyMainControllers fills the map that
 * GetProjectData, Configure and the name queries read, and Configure sets the device that Program,
 * UpdateDB and Verification act on. Configure exports blocks to XML, loads them into the DataBlock
 * and Block registries, and saves edited copies under a Test folder that Program and UpdateDB
 * import. Most problems are added to Errors or written to status rather than thrown, so callers
 * read both after each step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using TIA;


namespace S7_1500_Redundancy_Wizard
{
    public static class ConfigureSoftware
    {
        /// <summary>
        /// Openess handle created in ConnectProject; every project call here goes through it, and
        /// ConfigureSharedIO is given the same handle.
        /// </summary>
        static Openess API;
        /// <summary>
        /// Device names of the open project, read in VerifyMainControllers.
        /// </summary>
        static List<string> Devices;
        /// <summary>
        /// Folder tree loaded at the start of Program; the import helpers look up each block's
        /// target folder path in it, so they only work after Program has loaded it.
        /// </summary>
        static TIAFolder folder;
        /// <summary>
        /// Device chosen by Configure from the controller map; Program, UpdateDB, Verification and
        /// their helpers all act on it, so Configure has to run before them.
        /// </summary>
        static string selectedDevice;
        /// <summary>
        /// Set to 0 by Configure and to 1 when the project already has a Redundancy_Blocks folder.
        /// It becomes -1 when USER_PROGRAM_DB cannot be moved into the user DB range, and -2 when a
        /// DB in that range is missing while the cache is sized.
        /// </summary>
        public static int status = 0;
        /// <summary>
        /// Collects problems from every step; nothing in this class clears the list, so entries
        /// from earlier calls remain.
        /// </summary>
        public static List<Error> Errors = new List<Error>();
        /// <summary>
        /// Maps controller name to device name; it is rebuilt by VerifyMainControllers and is empty
        /// until that runs.
        /// </summary>
        static Dictionary<string, string> deviceByController = new Dictionary<string, string>();

        /// <summary>
        /// Creates the API handle, hands it to ConfigureSharedIO, opens the project at
        /// UserInputData.FilePath and empties the block registries; returns false only when opening
        /// the project fails.
        /// </summary>
        public static bool ConnectProject()
        {
            bool success = true;
            OpenessFactory factory = new OpenessFactory();
            try
            {
                // A failure here is recorded in Errors but does not make the result false.
                API = factory.NewAPI();
            }
            catch (Exception e)
            {
                Error error = new Error();
                error.TypeofError = ErrorType.Connection;
                error.device = e.Message;
                Errors.Add(error);
            }
            
            ConfigureSharedIO.Connect(API);

            try
            {
                // The result turns false only on this failure, which is also added to Errors with
                // the exception text as its device.
                API.ConnectToProject(UserInputData.FilePath);
            }
            catch(Exception e)
            {
                Error error = new Error();
                error.TypeofError = ErrorType.Connection;
                error.device = e.Message;
                Errors.Add(error);
                success = false;
            }

            // The block registries and the shared-IO errors are emptied so nothing from an earlier
            // project or run remains.
            DataBlock.ClearBlocks();
            Block.ClearBlocks();
            ConfigureSharedIO.Errors.Clear();

            return success;
        }

        /// <summary>
        /// Builds the controller map and checks that the chosen master and standby exist and expose
        /// both transfer address spaces, recording every gap in Errors.
        /// </summary>
        public static bool VerifyMainControllers()
        {
            Devices = API.Devices.GetDeviceNames();

            // Cleared first so a repeated call does not hit Dictionary.Add's duplicate-key
            // exception on controllers already present.
            deviceByController.Clear();

            string name;
            foreach(string device in Devices)
            {
                string controllerName = API.GetControllerName(device);
                // Devices for which GetControllerName gives this text are skipped. Two devices
                // with the same controller name would make Add throw.
                if(controllerName != "not a controller")
                {
                    deviceByController.Add(controllerName, device);
                }
            }

            // When the master is not in the map only CantFindMaster is recorded, and its transfer
            // sections are not checked.
            if(!deviceByController.TryGetValue(UserInputData.MasterCPUName, out name))
            {
                Error error = new Error();
                error.TypeofError = ErrorType.CantFindMaster;
                error.device = UserInputData.MasterCPUName;
                Errors.Add(error);
            }
            else
            {
                List<AddressSpace> addressSpaces = API.Devices.GetIDeviceSpace(name);
                // Names are compared without regard to case. A missing I section is recorded with
                // status 2, and a missing Q section with status 1.
                if(addressSpaces.Find(x=>x.Name.ToLower() == MainSections.MasterTransferSections[MainSections.I].ToLower()) == null)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.CantFindMasterTransfer;
                    error.device = UserInputData.MasterCPUName;
                    error.status = 2;
                    Errors.Add(error);
                }
                if (addressSpaces.Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[MainSections.Q].ToLower()) == null)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.CantFindMasterTransfer;
                    error.device = UserInputData.MasterCPUName;
                    error.status = 1;
                    Errors.Add(error);
                }
            }

            if(!deviceByController.TryGetValue(UserInputData.StandbyCPUName, out name))
            {
                Error error = new Error();
                error.TypeofError = ErrorType.CantFindStandby;
                error.device = UserInputData.StandbyCPUName;
                Errors.Add(error);
            }
            else
            {
                List<AddressSpace> addressSpaces = API.Devices.GetIDeviceSpace(name);
                if (addressSpaces.Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[MainSections.I].ToLower()) == null)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.CantFindStandbyTransfer;
                    error.device = UserInputData.StandbyCPUName;
                    error.status = 2;
                    Errors.Add(error);
                }
                if (addressSpaces.Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[MainSections.Q].ToLower()) == null)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.CantFindStandbyTransfer;
                    error.device = UserInputData.StandbyCPUName;
                    error.status = 1;
                    Errors.Add(error);
                }
            }

            // With a single transfer, only one side needs transfer sections. The first block drops
            // the master's transfer errors when the standby has none, and the second then drops
            // the standby's when no master errors are left. Master missing with standby complete
            // leaves none. Standby missing with master complete also leaves none. Both missing
            // keeps all of them.
            if(UserInputData.singleTransfer)
            {
                if (Errors.FindAll(x => x.TypeofError == ErrorType.CantFindMasterTransfer) != null)
                {
                    if (Errors.Find(x => x.TypeofError == ErrorType.CantFindStandbyTransfer) == null)
                    {
                        foreach (Error error in Errors.FindAll(x => x.TypeofError == ErrorType.CantFindMasterTransfer))
                        {
                            Errors.Remove(error);
                        }
                    }
                }
                if (Errors.FindAll(x => x.TypeofError == ErrorType.CantFindStandbyTransfer) != null)
                {
                    if (Errors.Find(x => x.TypeofError == ErrorType.CantFindMasterTransfer) == null)
                    {
                        foreach (Error error in Errors.FindAll(x => x.TypeofError == ErrorType.CantFindStandbyTransfer))
                        {
                            Errors.Remove(error);
                        }
                    }
                }
            }
            // Always true; success is judged by the caller from Errors.
            return true;
        }

        /// <summary>
        /// Collects device data from every subnet of the master and then of the standby, and stores
        /// each controller's IDevice number as text.
        /// </summary>
        public static bool GetProjectData()
        {
            string name;
            // Relies on VerifyMainControllers having found the master; when the key is absent
            // TryGetValue leaves name null.
            deviceByController.TryGetValue(UserInputData.MasterCPUName, out name);

            foreach(string subnetName in API.Devices.GetSubnet(name))
            {
                // Subnet names of the device are matched by exact name against the network's
                // subnet list; Profibus subnets are read a second time for their Profibus data.
                Subnets subnet = API.Network.GetSubNets().Find(x => x.Name == subnetName);
                ProjectData.GetProjectData(subnet.Devices, Controller.Master, API);
                if(subnet.Type == NetworkType.Profibus)
                {
                    ProjectData.GetProfibusData(subnet.Devices, Controller.Master, API);
                }
            }

            // A null IDevice number is stored as "0"; otherwise the number's text is kept, and the
            // other controller's setup later writes it into its blocks.
            if(API.Devices.GetIDeviceNumber(name) != null)
            {
                UserInputData.MasterNumber = (API.Devices.GetIDeviceNumber(name)).ToString();
            }
            else
            {
                UserInputData.MasterNumber = "0";
            }
            

            // The same collection for the standby, tagged Controller.Standby so ProjectData keeps
            // the two sides apart.
            deviceByController.TryGetValue(UserInputData.StandbyCPUName, out name);

            foreach (string subnetName in API.Devices.GetSubnet(name))
            {
                Subnets subnet = API.Network.GetSubNets().Find(x => x.Name == subnetName);
                ProjectData.GetProjectData(subnet.Devices, Controller.Standby, API);
                if (subnet.Type == NetworkType.Profibus)
                {
                    ProjectData.GetProfibusData(subnet.Devices, Controller.Standby, API);
                }
            }

            if (API.Devices.GetIDeviceNumber(name) != null)
            {
                UserInputData.StandbyNumber = (API.Devices.GetIDeviceNumber(name)).ToString();
            }
            else
            {
                UserInputData.StandbyNumber = "0";
            }

            return true;
        }

        /// <summary>
        /// Builds the edited block set for one controller. It exports that controller's blocks to
        /// XML, loads them into the registries, then writes the changed global config, startup,
        /// best-effort, Profibus and Main blocks into the Test folder for Program to import.
        /// </summary>
        public static bool Configure(string controller, Controller type)
        {
            bool success = true;

            //Clear Old UserBlocks
            foreach(string file in Directory.GetFiles(Directories.XML + "\\Userblocks"))
            {
                File.Delete(file);
            }

            // Stored in the shared field, since Program, UpdateDB and Verification act on this
            // same device later.
            deviceByController.TryGetValue(controller, out selectedDevice);

            //Export User Blocks
            List<string> names = API.GetBlockNames(selectedDevice);
            // When USER_PROGRAM is absent, the exported Main OB is turned into FB USER_PROGRAM
            // number 2 with instance DB 30 named USER_PROGRAM_DB. Both are saved in
            // Directories.XML as USER_PROGRAM.xml and USER_PROGRAM_DB.xml, which importBlocks
            // reads later.
            if (!names.Contains("USER_PROGRAM"))
            {
                // The device is compiled before the Main export.
                API.Compile(selectedDevice);
                try
                {
                    API.ExportBlock(selectedDevice, Directories.XML + "\\MasterMain", "Main");
                }
                catch(Exception e)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.ImportExportFail;
                    error.device = e.Message;
                    Errors.Add(error);
                    // Without the export there is no Main to convert.
                    return false;
                }
                convertOBToFB(Directories.XML + "\\MasterMain", "USER_PROGRAM", "2");
                buildDB(Directories.XML + "\\USER_PROGRAM", 30, "USER_PROGRAM_DB");
                // Only the temporary MasterMain export is removed; the converted FB and its DB
                // stay.
                File.Delete(Directories.XML + "\\MasterMain.xml");
            }
            // The name list was read before the conversion, so this loop exports exactly the
            // blocks the device had. A failed export is recorded and the loop goes on with the
            // next name.
            API.Compile(selectedDevice);
            foreach (string name in names)
                {
                    try
                {
                        API.ExportBlock(selectedDevice, Directories.XML + $"\\Userblocks\\{name}", name);
                }
                catch (Exception e)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.ImportExportFail;
                    error.device = e.Message;
                    Errors.Add(error);
                }
                }
            API.ExportTags(selectedDevice, Directories.XML + "\\Userblocks\\");
            // The registries are emptied before each trackBlocks so only the blocks just exported
            // are known.
            Block.ClearBlocks();
            DataBlock.ClearBlocks();
            
            trackBlocks(Directories.XML + "\\Userblocks");

            TIAFolder folderSystem = new TIAFolder();
            API.GetFileSystem(selectedDevice,ref folderSystem);
            
            // The project's folders are kept in Userblocks, where makeInstanceNonOptimized reads them.
            folderSystem.Save(Directories.XML + "\\Userblocks\\FolderSystem.xml");
            status = 0;
            // With a Redundancy_Blocks folder already in the project, all later paths, including
            // Test, Main.xml and GLOBAL_CONFIG_DB.xml, resolve inside Userblocks for the rest of
            // the run. UpdateDB later drops that last segment.
            if(folderSystem.GetFolderFromPath("/Program blocks/Redundancy_Blocks") != null)
            {
                Directories.XML += "\\Userblocks";
                status = 1;
            }   
            else
            {
                // Without that folder, OB100 and OB30 are turned into FBs, or defaults are copied
                // in, before the registries are rebuilt.
                OBtoFB("100");
                OBtoFB("30");
            }
            Block.ClearBlocks();
            DataBlock.ClearBlocks();
            // The registries now hold the blocks of whichever folder Directories.XML points to,
            // and the steps below look blocks up there through GetDB and Block.GetBlockByNumber.
            trackBlocks(Directories.XML);
            

            // Each of the next four steps catches its own failure and records it. alterMain has no
            // catch, so an error there ends Configure with an exception.
            configureGlobalConfigDB(type);
            startUpConfig(type);
            setBestEffortBlock(type);
            setProfibusDB(type);


            alterMain(type);
            
            // Always true by this point; false is returned only when the Main export fails.
            return success;  
        }

        /// <summary>
        /// Imports everything Configure prepared into the selected device, then the edited Test
        /// copies, and finally removes the two placeholder blocks.
        /// </summary>
        public static bool Program()
        {
            bool success = true;

            folder = new TIAFolder();
            // FolderSystem.xml is read from the current base directory, so Directories.XML must
            // point where Configure left it.
            folder.Load(Directories.XML + "\\FolderSystem.xml");

            // Data types and tags are imported before the blocks that follow, and the Test imports
            // come last so they replace the blocks brought in here.
            importUDTs();
            importTags();
            importDummies();
            importBlocks();
            importSystemBlocks();
            importSCL();


            API.Compile(selectedDevice);
            importTest();   
            // Dummy and Data_block_1 are removed only after the Test blocks are in, each from the
            // folder the tree gives for it.
            API.RemoveBlock(selectedDevice, "Dummy", folder.GetPath("Dummy"));
            API.RemoveBlock(selectedDevice, "Data_block_1", folder.GetPath("Data_block_1"));
            
            return success;
        }

        /// <summary>
        /// Saves, closes and disposes in that order; the first failure skips the remaining steps
        /// and the result is false.
        /// </summary>
        public static bool Disconnect()
        {
            bool success = true;
            try
            {
                API.Save();
                API.CloseProject();
                API.Dispose();
            }
            catch(Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Copies Alarms.xlsx and HMAlarms.xlsx from the application folder into the project file's
        /// folder, overwriting existing copies.
        /// </summary>
        public static bool AlarmExport()
        {
            string DirectoryPath = UserInputData.FilePath;
            // This local array named Directories hides the Directories class inside the method.
            // For "C:\A\B\project" the loop keeps all but the last part, giving "C:\A\B\".
            string[] Directories = DirectoryPath.Split('\\');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Directories.Length - 1; i++)
            {
                sb.Append(Directories[i] + @"\");
            }
            StringBuilder hsb = new StringBuilder(sb.ToString());

            sb.Append(@"Alarms.xlsx");

            File.Copy(Application.StartupPath + @"\Alarms.xlsx", sb.ToString(),true);

            hsb.Append("HMAlarms.xlsx");

            File.Copy(Application.StartupPath + @"\HMAlarms.xlsx", hsb.ToString(), true);

            return true;
        }

        /// <summary>
        /// Imports each DB file in the Test folder that DataBlock.LoadDB accepts, compiles the
        /// device, then removes the last segment of Directories.XML.
        /// </summary>
        public static bool UpdateDB()
        {
            bool success = true;
            DataBlock.ClearBlocks();
            TIAFolder folders = new TIAFolder();
            folders.Load(Directories.XML + @"\FolderSystem.xml");
            XmlDocument databaseDocument;
            foreach(string file in Directory.GetFiles(Directories.XML + "\\Test"))
            {
                // The lowercase check matches ".xml" in any case, but anywhere in the path, not
                // only at its end.
                if (file.ToLower().Contains(".xml"))
                {
                    databaseDocument = new XmlDocument();
                    databaseDocument.Load(file);
                    DataBlock database = new DataBlock();
                    // A file that LoadDB rejects is skipped without an error entry; an import
                    // failure is recorded and the loop continues.
                    if (database.LoadDB(databaseDocument, file))
                    {
                        try
                        {
                            API.ImportBlocks(selectedDevice, file, folders.GetPath(database.Name));
                        }
                        catch (Exception e)
                        {
                            Error error = new Error();
                            error.TypeofError = ErrorType.ImportExportFail;
                            error.device = e.Message;
                            Errors.Add(error);
                        }
                    }
                }
            }
            API.Compile(selectedDevice);
            int position;
            // Everything after the last backslash is cut, so "...\XML\Userblocks" becomes
            // "...\XML"; this is the segment Configure appends when Redundancy_Blocks exists.
            position = Directories.XML.LastIndexOf('\\');
            Directories.XML = Directories.XML.Remove(position);
            return success;
        }
        /// <summary>
        /// Re-exports every block of the device into Userblocks, reloads the registries from them,
        /// checks the user DB range, sizes the DB caches, and then empties Userblocks again.
        /// </summary>
        public static bool Verification()
        {
            DataBlock.ClearBlocks();
            Block.ClearBlocks();
            List<string> after;
            // The name list is read before compiling, so blocks that appear through compilation
            // are not exported.
            after = API.GetBlockNames(selectedDevice);

            API.Compile(selectedDevice);
            foreach (string name in after)
            {
                try
                {
                    API.ExportBlock(selectedDevice, Directories.XML + $"\\Userblocks\\{name}", name);
                }
                catch (Exception e)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.ImportExportFail;
                    error.device = e.Message;
                    Errors.Add(error);
                }
            }
            trackBlocks(Directories.XML + "\\Userblocks");
            verifyTransferedDB();
            setDBCache();
            foreach (string file in Directory.GetFiles(Directories.XML + "\\Userblocks"))
            {
                File.Delete(file);
            }
            return true;
        }

        /// <summary>
        /// Scans registry keys "0" to "219" in order and returns the first DB with this exact name,
        /// or null. A DB named X held under key 5 is found on the sixth lookup, and a DB under key
        /// 220 or higher is never found.
        /// </summary>
        public static DataBlock GetDB(string Name)
        {
            string key = "0";
            while (int.Parse(key) < 220)
            {
                if (DataBlock.GetDBFromKey(key) != null && DataBlock.GetDBFromKey(key).Name == Name)
                {
                    return DataBlock.GetDBFromKey(key);
                }

                key = (int.Parse(key) + 1).ToString();
            }
            return null;
        }

        /// <summary>
        /// Rewrites an exported OB XML as an FB with the given name and number and Standard memory
        /// layout, removes SecondaryType, and saves it as Directories.XML\FBname.xml. A missing
        /// file or node ends in the catch, which records "Main OB Missing" and writes no file.
        /// </summary>
        private static void convertOBToFB(string xmlpath, string FBname, string FBnumber)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                doc.Load(xmlpath+ ".xml");
                string xmlPiece = $@"/Document/SW.CodeBlock/AttributeList";
                doc.SelectSingleNode(xmlPiece + "/Name").InnerText = FBname;
                doc.SelectSingleNode(xmlPiece + "/Type").InnerText = "FB";
                doc.SelectSingleNode(xmlPiece + "/Number").InnerText = FBnumber;
                doc.SelectSingleNode(xmlPiece + "/MemoryLayout").InnerText = "Standard";
                XmlNode node = doc.SelectSingleNode(xmlPiece);
                XmlNode nodeToRemove = doc.SelectSingleNode(xmlPiece + "/SecondaryType");
                node.RemoveChild(nodeToRemove);
                doc.Save(Directories.XML +  "\\" + FBname + ".xml");
            }
            catch(Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Main OB Missing";
                Errors.Add(error);
            }
        }
        
        /// <summary>
        /// Reads path.xml as a code block, names its instance DB DBname, and saves the DB built
        /// from its interface with number DBnumber as path_DB.xml. For example ...\USER_PROGRAM
        /// gives ...\USER_PROGRAM_DB.xml. There is no catch, so a load failure propagates to the
        /// caller.
        /// </summary>
        private static void buildDB(string path, int DBnumber, string DBname)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path + ".xml");

            Block block = new Block();
            block.Load(document, path);
            block.BlockInterface.DBname = DBname;

            DataBlock db = DatablockBuilder.CreateInstanceDB(block.BlockInterface,DBnumber);
            db.Save(path + "_DB.xml");
        }

        /// <summary>
        /// Imports each XML in the base directory whose document holds a SW.ControllerDatatype
        /// node; a failed import is recorded and the rest continue.
        /// </summary>
        private static void importUDTs()
        {
            
            foreach(string file in Directory.GetFiles(Directories.XML))
            {
                XmlDocument document = new XmlDocument();
                if (file.Contains(".xml"))
                {
                    document.Load(file);
                    if (document.SelectSingleNode("Document/SW.ControllerDatatype") != null)
                    {
                        try
                        {
                            API.ImportUDTs(selectedDevice, file);
                        }
                        catch (Exception e)
                        {
                            Error error = new Error();
                            error.TypeofError = ErrorType.ImportExportFail;
                            error.device = e.Message;
                            Errors.Add(error);
                        }
                    }
                }   
            }
        }

        /// <summary>
        /// Imports the tag table from Redundancy_Tags.xml in the base directory; a failure is
        /// recorded, not thrown.
        /// </summary>
        private static void importTags()
        {
            try
            {
                API.ImportTags(selectedDevice, Directories.XML + "\\Redundancy_Tags.xml");
            }
            catch(Exception e)
            {
                Error error = new Error();
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = e.Message;
                Errors.Add(error);
            }
        }

        /// <summary>
        /// Every file in the Dummies folder is loaded as a code block, with no extension filter,
        /// and imported into the folder the tree gives for its name.
        /// </summary>
        private static void importDummies()
        {
            XmlDocument document = new XmlDocument();
            foreach (string file in Directory.GetFiles(Directories.Dummies))
            {
                document.Load(file);
                string name = document.SelectSingleNode("Document/SW.CodeBlock/AttributeList/Name").InnerText;
                try
                {
                    API.ImportBlocks(selectedDevice, file, folder.GetPath(name));
                }
                catch(Exception e)
                {
                    Error error = new Error();
                    error.TypeofError = ErrorType.ImportExportFail;
                    error.device = e.Message;
                    Errors.Add(error);
                }
                
            }
        }

        /// <summary>
        /// Imports the converted user program and OB FBs, then every DB file, then every non-SCL
        /// code block in the base directory, and compiles.
        /// </summary>
        private static void importBlocks()
        {
            XmlDocument doc = new XmlDocument();

            // These three imports have no catch and go to the empty folder path; a failure ends
            // importBlocks and Program with an exception.
            API.ImportBlocks(selectedDevice, Directories.XML + "\\USER_PROGRAM.xml","");
            API.ImportBlocks(selectedDevice, Directories.XML + "\\USER_OB100.xml", "");
            API.ImportBlocks(selectedDevice, Directories.XML + "\\USER_OB30.xml", "");

            // First pass: only data blocks, each placed in the folder the tree gives for its name.
            foreach (string block in Directory.GetFiles(Directories.XML))
            {
                if (block.Contains(".xml"))
                {
                    doc.Load(block);

                    if (doc.SelectSingleNode("Document/SW.DataBlock") != null)
                    {
                        string name = doc.SelectSingleNode("Document/SW.DataBlock/AttributeList/Name").InnerText;
                        try
                        {
                            API.ImportBlocks(selectedDevice, block, folder.GetPath(name));
                        }
                        catch (Exception e)
                        {
                            Error error = new Error();
                            error.TypeofError = ErrorType.ImportExportFail;
                            error.device = e.Message;
                            Errors.Add(error);
                        }
                    }
                }
            }
            
            // Second pass: code blocks other than SCL. Each existing block of that name is removed
            // before import so the file's version replaces it. SCL blocks come from importSCL
            // instead.
            foreach (string block in Directory.GetFiles(Directories.XML))
            {
                if (block.Contains(".xml"))
                {
                    doc.Load(block);

                    if (doc.SelectSingleNode("Document/SW.CodeBlock") != null && doc.SelectSingleNode("Document/SW.CodeBlock/AttributeList/ProgrammingLanguage").InnerText != "SCL")
                    {
                        string name = doc.SelectSingleNode("Document/SW.CodeBlock/AttributeList/Name").InnerText;
                        API.RemoveBlock(selectedDevice, doc.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/Name").InnerText, "");
                        try
                        {
                            API.ImportBlocks(selectedDevice, block, folder.GetPath(name));
                        }
                        catch (Exception e)
                        {
                            Error error = new Error();
                            error.TypeofError = ErrorType.ImportExportFail;
                            error.device = e.Message;
                            Errors.Add(error);
                        }
                    }
                }
            }
            API.Compile(selectedDevice);
        }

        /// <summary>
        /// Imports the system block file and the Dummy block from the System folder; if the first
        /// fails, the Dummy import is skipped and one error is recorded.
        /// </summary>
        private static void importSystemBlocks()
        {
            try
            {
                API.ImportSystemBlocks(selectedDevice, Directories.XML + "\\System\\0Get_Name_DBsystem.xml");
                API.ImportBlocks(selectedDevice, Directories.XML + "\\System\\Dummy.xml", "");
            }
            catch(Exception e)
            {
                Error error = new Error();
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = e.Message;
                Errors.Add(error);
            }
            API.Compile(selectedDevice);
        }

        /// <summary>
        /// Registers each file in the SCL folder as a source under the name quoted on its first
        /// line. For the line FUNCTION_BLOCK "Foo", the split on '"' gives ["FUNCTION_BLOCK ",
        /// "Foo", ""], and element 1 is "Foo".
        /// </summary>
        private static void importSCL()
        {
            foreach (string source in Directory.GetFiles(Directories.SCL))
            {
                string name;
                using (StreamReader sr = new StreamReader(source))
                {
                    name = sr.ReadLine().Split('"')[1];
                }
                API.AddSourceFile(selectedDevice, name, source);
            }
            // Blocks are generated once, after every source has been added.
            API.GernerateBlocksFromSource(selectedDevice);
        }

        /// <summary>
        /// Loads each XML in the folder into the DataBlock or Block registry and saves it back,
        /// renumbering it when the load fails.
        /// </summary>
        private static void trackBlocks(string directory)
        {
            foreach (string block in Directory.GetFiles(directory))
            {
                if(block.Contains(".xml"))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(block);
                    if (document.SelectSingleNode("/Document/SW.DataBlock") != null)
                    {
                        DataBlock database = new DataBlock();
                        // Each failed load raises the number by one and retries, so the loop ends
                        // only when LoadDB succeeds. A DB 5 that fails at 5 and 6 is saved as DB 7
                        // at its Path.
                        while(!database.LoadDB(document, block))
                        {
                            database.SetDBNumber((int.Parse(database.GetDBNumber()) + 1).ToString());
                        }
                        database.Save(database.Path);
                    }
                    else if (document.SelectSingleNode("/Document/SW.CodeBlock") != null)
                    {
                        Block codeblock = new Block();
                        while (!codeblock.Load(document, block))
                        {
                            // Code blocks follow the same rule, raising BlockInterface.Number
                            // until Load succeeds, and are saved at GetPath.
                            codeblock.SetBlockNumber((int.Parse(codeblock.BlockInterface.Number) + 1).ToString());
                        }
                        codeblock.Save(codeblock.GetPath());
                    }
                }
            }
        }

        /// <summary>
        /// Fills GLOBAL_CONFIG_DB with the numbers of the helper DBs, the other controller's
        /// IDevice number, the transfer areas, the byte totals and the user DB range, then saves it
        /// as Test/GlobalDB.xml.
        /// </summary>
        private static void configureGlobalConfigDB(Controller type)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(Directories.XML + "\\GLOBAL_CONFIG_DB.xml");
                // The registry entry is found by the DB number read from the document, so
                // trackBlocks must already have loaded this file.
                DataBlock globalConfigDB = DataBlock.GetDBFromKey(DataBlock.GetDBNumber(document));

                // Each call looks up a DB by name and writes its number into the named attribute;
                // a missing DB adds its own error without stopping the rest.
                globalConfigDBAny("MSControl_DB", "MSControl", ref globalConfigDB);
                globalConfigDBAny("Pre_Q_DB", "PRE_Q_CACHE", ref globalConfigDB);
                globalConfigDBAny("Pre_M_DB", "PRE_M_CACHE", ref globalConfigDB);
                globalConfigDBAny("Post_Q_DB", "POST_Q_CACHE", ref globalConfigDB);
                globalConfigDBAny("Post_M_DB", "POST_M_CACHE", ref globalConfigDB);
                globalConfigDBAny("GLOBAL_DEBUG_DB", "GLOBAL_DEBUG", ref globalConfigDB);
                globalConfigDBAny("SCAN_DB", "SCAN", ref globalConfigDB);
                globalConfigDBAny("SCAN_CACHE_DB", "SCAN_CACHE", ref globalConfigDB);
                globalConfigDBAny("PRE_DB_CACHE","PRE_DB_CACHE", ref globalConfigDB);
                globalConfigDBAny("POST_DB_CACHE", "POST_DB_CACHE", ref globalConfigDB);
                globalConfigDBAny("TRANSFER_CHECKSUM", "TRANSFER_CHECKSUM", ref globalConfigDB);
                globalConfigDBAny("RECEIVE_CHECKSUM", "RECEIVE_CHECKSUM", ref globalConfigDB);
                globalConfigDBAny("IO_Addresses", "IO_ADDRESSES", ref globalConfigDB);
                globalConfigDBAny("Alarm_Areas", "ALARM_AREAS", ref globalConfigDB);


                // IO_DEVICE_NUMBER takes the partner's number: the standby's when configuring the
                // master and the master's when configuring the standby. DefaultMaster is true only
                // for the master.
                switch(type)
                {
                    case Controller.Master:
                        {
                            globalConfigDB.SetPoint("IO_DEVICE_NUMBER", UserInputData.StandbyNumber);
                            globalConfigDB.SetPoint("DefaultMaster", "true");
                            break;
                        }
                    case Controller.Standby:
                        {
                            globalConfigDB.SetPoint("IO_DEVICE_NUMBER", UserInputData.MasterNumber);
                            globalConfigDB.SetPoint("DefaultMaster", "false");
                            break;
                        }
                }



                globalConfigDB.SetPoint("IDevice_Master_Out", UserInputData.MasterOutTransfer);
                globalConfigDB.SetPoint("Total_Output_Bytes", UserInputData.LastQ);

                globalConfigDB.SetPoint("Total_Memory_Bytes", UserInputData.LastM);

                globalConfigDB.SetPoint("IDevice_Master_In", UserInputData.MasterInTransfer);
                globalConfigDB.SetPoint("IDevice_Standby_In", UserInputData.StandbyInTransfer);
                globalConfigDB.SetPoint("IDevice_Standby_Out", UserInputData.StandbyOutTransfer);


                globalConfigDB.SetPoint("User_DB_START", UserInputData.DBRangeBegin);
                globalConfigDB.SetPoint("User_DB_End", UserInputData.DBRangeEnd);


                // Both helpers also resize the cache DBs and save them to Test, so the Q and M
                // totals match the cache arrays.
                setQCache(globalConfigDB);
                setMCache(globalConfigDB);

                
                globalConfigDB.Save(Directories.XML + "/Test/GlobalDB.xml");



            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Global Config DB Missing";
                Errors.Add(error);
            }
        }
        /// <summary>
        /// Writes the number of the DB named name into attribute. GetDB gives null for an unknown
        /// name, and the call on it throws; the catch records which DB could not be set.
        /// </summary>
        private static void globalConfigDBAny(string attribute, string name, ref DataBlock globalConfig)
        {
            try
            {
                DataBlock DB = GetDB(name);
                string DBnumber = DB.GetDBNumber();
                if (DB.Name == name)
                {
                    globalConfig.SetPoint(attribute, DBnumber);
                }

            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Setting Global Config DB number for DB " + name ;
                Errors.Add(error);
            }
        }
        /// <summary>
        /// Sets the ByteArray length of PRE_Q_CACHE and POST_Q_CACHE to LastQ and saves them as
        /// PreQ and PostQ in Test; each DB fails and is recorded on its own.
        /// </summary>
        private static void setQCache(DataBlock globalConfig)
        {
            globalConfig.SetPoint("Total_Output_Bytes", UserInputData.LastQ);
            try
            {
                DataBlock PreDB = GetDB("PRE_Q_CACHE");
                PreDB.SetArrayLength("ByteArray", UserInputData.LastQ);
                PreDB.Save(Directories.XML + "\\Test\\PreQ.XML");
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Setting Pre Q Chache DB";
                Errors.Add(error);
            }

            try
            {
                DataBlock PostDB = GetDB("POST_Q_CACHE");
                PostDB.SetArrayLength("ByteArray", UserInputData.LastQ);
                PostDB.Save(Directories.XML + "\\Test\\PostQ.XML");
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Setting Post Q Cache DB";
                Errors.Add(error);
            }

        }

        /// <summary>
        /// The same for PRE_M_CACHE and POST_M_CACHE with LastM, saved as PreM and PostM.
        /// </summary>
        private static void setMCache(DataBlock globalConfig)
        {
            globalConfig.SetPoint("Total_Memory_Bytes", UserInputData.LastM);

            try
            {
                DataBlock PreDB = GetDB("PRE_M_CACHE");
                PreDB.SetArrayLength("ByteArray", UserInputData.LastM);
                PreDB.Save(Directories.XML + "\\Test\\PreM.XML");
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Setting Pre M Cache DB";
                Errors.Add(error);
            }

            try
            {
                DataBlock PostDB = GetDB("POST_M_CACHE");
                PostDB.SetArrayLength("ByteArray", UserInputData.LastM);
                PostDB.Save(Directories.XML + "\\Test\\PostM.XML");
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Setting Post M Cache DB";
                Errors.Add(error);
            }

        }

        /// <summary>
        /// Rewires network 1 of OB100 so the INIT call gets two Bool constants, one telling whether
        /// this controller is the master and one for single IO, and saves the network under Test.
        /// </summary>
        private static void startUpConfig(Controller type)
        {
            try
            {
                Block startup = Block.GetBlockByNumber("100", BlockType.OB);

                // The INIT call's ID is taken before the variables of network 1 are removed, since
                // the new wires must reach that same call.
                string initID = startup.Network.GetFunctionReferenceID("INIT", "1");
                startup.Network.RemoveVariables("1");
                string AValID = null;
                
                switch(type)
                {
                    case Controller.Master:
                        {
                            AValID = (startup.Network.AddConstant(startup, "Bool", "true", "1")).ToString();
                            break;
                        }
                    case Controller.Standby:
                        {
                            AValID = (startup.Network.AddConstant(startup, "Bool", "false", "1")).ToString();
                            break;
                        }
                }
                // SingleIO is lowercased, so "True" becomes the constant "true".
                string SingleID = (startup.Network.AddConstant(startup, "Bool", UserInputData.SingleIO.ToLower(), "1")).ToString();
                // The old wires are cleared and rebuilt: the power rail to en, the master flag to
                // input 1 and the single-IO flag to input 2.
                startup.Network.ClearWires("1");

                startup.Network.AddWire("Powerrail", null, "en", initID, "1");
                startup.Network.AddWire("IdentCon", AValID, "1", initID, "1");
                startup.Network.AddWire("IdentCon", SingleID, "2", initID, "1");
                
                startup.Network.Save(Directories.XML + "/Test/Starup.xml");
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error configuring OB100";
                Errors.Add(error);
            }
        }

        /// <summary>
        /// Fills the Network array of BEST_EFFORT_DB: element 0 gets the partner's device number
        /// and later elements get the IO system names of the device's networks.
        /// </summary>
        private static void setBestEffortBlock(Controller type)
        {
            
            try
            {
                DataBlock BestEffort = GetDB("BEST_EFFORT_DB");
                List<Subnets> subnets = new List<Subnets>();
                List<Subnets> allSubnets = API.Network.GetSubNets();
                List<string> device = API.Devices.GetSubnet(selectedDevice);
                foreach(string net in device)
                {
                    subnets.Add(allSubnets.Find(x => x.Name == net));
                }
                // Only subnets of the selected device are counted, matched by name in the
                // project's subnet list.
                int NetworkCount = ProjectData.ProfinetNetworkCount(subnets, API);

                switch(type)
                {
                    case Controller.Master:
                        {
                            BestEffort.ArraySetPoint("Network", "0", "STANDBY_DEVICE_NUMBER", UserInputData.StandbyNumber);
                            break; }
                    case Controller.Standby:
                        {
                            BestEffort.ArraySetPoint("Network", "0", "STANDBY_DEVICE_NUMBER", UserInputData.MasterNumber);
                            break;
                        }
                }
                // With NetworkCount 3, i = 2 sets element 1 to "Local~PROFINET_IO-System_1" and i
                // = 3 sets element 2 to "..._2"; with one network the loop does not run.
                for (int i = 2; i <= NetworkCount; i++ )
                {
                    BestEffort.ArraySetPoint("Network", (i - 1).ToString(), "IO_SYSTEM", "Local~PROFINET_IO-System_" + (i-1).ToString());
                }
                // Profibus on either controller adds the DP master system at element NetworkCount,
                // right after the PROFINET entries, e.g. element 3 for three networks.
                if(UserInputData.MasterProfibus.Count > 0 || UserInputData.StandbyProfibus.Count > 0)
                { 
                        BestEffort.ArraySetPoint("Network", (NetworkCount).ToString(), "IO_SYSTEM", "Local~DP-Mastersystem");
                }
                BestEffort.Save(Directories.XML + "/Test/BestEffort.xml");
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Configuring Best Effort DB";
                Errors.Add(error);
            }
        }

        /// <summary>
        /// Changes Main so USER_PROGRAM runs through a contact on MSControl.MasterControl, and,
        /// when both controllers have Profibus, adds a first network calling ProfibusHandling; the
        /// result is saved as Test\Main.xml.
        /// </summary>
        private static void alterMain(Controller type)
        {
            XmlDocument mainDocument = new XmlDocument();
            Block main = new Block();
            mainDocument.Load(Directories.XML + "\\Main.xml");
            main.Load(mainDocument,Directories.XML + "\\Main.xml");

            //Find USER_PROGRAM network
            int network = 1;
            // Networks are scanned from 1 upward until one calls USER_PROGRAM; the loop stops only
            // on a match.
            while(main.Network.GetFunctionReferenceID("USER_PROGRAM",network.ToString()) == null)
            {
                network++;
            }

            //Get Initial data
            string OldUserID = main.Network.GetFunctionReferenceID("USER_PROGRAM", network.ToString());
            // The IDs are read before RemoveParts so the original MasterControl, Initial_Call and
            // Remanence operands can be wired again.
            string MasterVariableID = main.Network.GetVariableReferenceID("MSControl.MasterControl",network.ToString());

            string StartUpID = main.Network.GetVariableReferenceID("Initial_Call", network.ToString());
            string RemanenceID = main.Network.GetVariableReferenceID("Remanence", network.ToString());

            main.Network.RemoveParts(network.ToString());
            string BoolID;

            // A normally closed contact for the standby and a normally open one otherwise, so
            // USER_PROGRAM runs when MasterControl is false on the standby and true on the master.
            if (type == Controller.Standby)
            {
                BoolID = (main.Network.InsertContact(Contact.NC, main, network.ToString())).ToString();
            }
            else
            {
                BoolID = (main.Network.InsertContact(Contact.NO, main, network.ToString())).ToString();
            }

            main.Network.ClearWires(network.ToString());

            main.Network.AddWire("Powerrail", null, "in", BoolID, network.ToString());
            main.Network.AddWire("IdentCon", MasterVariableID, "operand", BoolID, network.ToString());
            main.Network.AddWire("NameCon", "Out", BoolID, "en", OldUserID, network.ToString());
            // Initial_Call and Remanence are wired to inputs 1 and 2 of USER_PROGRAM only if the
            // old network used them.
            if (StartUpID != null)
            {
                main.Network.AddWire("IdentCon", StartUpID, "1", OldUserID, network.ToString());
            }
            if(RemanenceID != null)
            {
                main.Network.AddWire("IdentCon", RemanenceID, "2", OldUserID, network.ToString());
            }

            // Unlike the best-effort setup, which needs Profibus on either side, the handling
            // network is added only when both controllers have Profibus devices.
            if(UserInputData.MasterProfibus.Count > 0 && UserInputData.StandbyProfibus.Count > 0)
            {
                main.Network.InsertNetwork(1);
                Block profibusHandle = new Block();
                XmlDocument profibusDocument = new XmlDocument();
                profibusDocument.Load(Directories.XML + "\\ProfibusHandling.xml");
                profibusHandle.Load(profibusDocument, Directories.XML + "\\ProfibusHandling.xml");
                main.AssignConnectedBlockID(23, ref profibusHandle.BlockInterface);
                main.Network.AddPartToBlock(profibusHandle.BlockInterface, "1");
                // Default master, MasterControl and the DP master system are added as tags and
                // wired to inputs 1, 2 and 3 of the handling call, with the power rail on en.
                int defaultMasterID = main.Network.AddTagReference(main, "GLOBAL_CONFIG_DB.DefaultMaster", "Bool", "GlobalVariable",  "1");
                int globalMasterControlID = main.Network.AddTagReference(main, "MSControl.MasterControl", "Bool", "GlobalVariable", "1");
                int MSSystemID = main.Network.AddTagReference(main, "Local~DP-Mastersystem", "HW_IOSYSTEM", "GlobalVariable", "1");
                main.Network.AddWire("Powerrail", null, "en", profibusHandle.BlockInterface.Uid, "1");
                main.Network.AddWire("IdentCon", defaultMasterID.ToString(), "1", profibusHandle.BlockInterface.Uid, "1");
                main.Network.AddWire("IdentCon", globalMasterControlID.ToString(), "2", profibusHandle.BlockInterface.Uid, "1");
                main.Network.AddWire("IdentCon", MSSystemID.ToString(), "3", profibusHandle.BlockInterface.Uid, "1");
            }
            main.Save(Directories.XML + "\\Test\\Main.xml");


        }

        /// <summary>
        /// Replaces each block in the device with the edited copy in Test: the existing block of
        /// the same name is removed from its folder, then the file is imported there.
        /// </summary>
        private static void importTest()
        {
            foreach (string file in Directory.GetFiles(Directories.XML + "\\Test"))
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                try
                { 
                    // A file holding neither a DB nor a code block is loaded and skipped; any
                    // failure is recorded with the exception text.
                    if (document.SelectSingleNode("Document/SW.DataBlock") != null)
                    {
                        string name = document.SelectSingleNode("Document/SW.DataBlock/AttributeList/Name").InnerText;
                        API.RemoveBlock(selectedDevice, name,folder.GetPath(name));
                        API.ImportBlocks(selectedDevice, file, folder.GetPath(name));
                    }
                    if (document.SelectSingleNode("Document/SW.CodeBlock") != null)
                    {
                        string name = document.SelectSingleNode("Document/SW.CodeBlock/AttributeList/Name").InnerText;
                        API.RemoveBlock(selectedDevice, name, folder.GetPath(name));
                        API.ImportBlocks(selectedDevice, file, folder.GetPath(name));
                    }
                }
                catch (Exception e)
                {
                    Error error = new Error();
                    error.error = true;
                    error.TypeofError = ErrorType.ImportExportFail;
                    error.device = e.Message;
                    Errors.Add(error);
                }
            }
        }

        /// <summary>
        /// When the registry holds OB obNumber, its export is turned into FB User_OB&lt;n&gt;
        /// number 6 with instance DB 30, both are copied into Userblocks, and Delete is called on
        /// the OB's entry. Otherwise default copies are taken from the Defaults folder.
        /// </summary>
        private static void OBtoFB(string obNumber)
        {
            if(Block.GetBlockByNumber(obNumber,BlockType.OB) != null)
            {
                Block startup = Block.GetBlockByNumber(obNumber, BlockType.OB);
                // The converted FB is written to the base directory, and buildDB reads it from
                // there to write User_OB<n>_DB.xml beside it.
                convertOBToFB(Directories.XML + "\\Userblocks\\" + startup.BlockInterface.BlockName, "User_OB" + obNumber, "6");
                buildDB(Directories.XML + "\\User_OB" + obNumber, 30, "User_OB" + obNumber + "_DB");
                XmlDocument document = new XmlDocument();
                document.Load(Directories.XML + "\\User_OB" + obNumber + ".xml");
                document.Save(Directories.XML + "\\Userblocks\\User_OB" + obNumber + ".xml");
                document.Load(Directories.XML + "\\User_OB" + obNumber + "_DB.xml");
                document.Save(Directories.XML + "\\Userblocks\\User_OB" + obNumber + "_DB.xml");
                
                startup.Delete();
            }
            else
            {
                // For obNumber "100" this copies Defaults\User_OB100.xml and its _DB file into the
                // base directory.
                XmlDocument document = new XmlDocument();
                document.Load(Directories.XML + "\\Defaults\\User_OB" + obNumber + ".xml");
                document.Save(Directories.XML + "\\User_OB" + obNumber + ".xml");
                document.Load(Directories.XML + "\\Defaults\\User_OB" + obNumber + "_DB.xml");
                document.Save(Directories.XML + "\\User_OB" + obNumber + "_DB.xml");
            }
        }

        /// <summary>
        /// Moves USER_PROGRAM_DB into the user DB range when it lies outside, then records a
        /// DB0Size error for each number in the range with no DB or a DB of size 0.
        /// </summary>
        private static void verifyTransferedDB()
        {
            DataBlock Block0 = GetDB("USER_PROGRAM_DB");
            if (int.Parse(Block0.GetDBNumber()) < int.Parse(UserInputData.DBRangeBegin) || int.Parse(Block0.GetDBNumber()) > int.Parse(UserInputData.DBRangeEnd))
            {
                // The DB is removed from the registry, renumbered to the range start, saved and
                // reloaded, with the number raised until LoadDB succeeds. A number still outside
                // the range after that sets status to -1.
                string path = Block0.Path;
                Block0.Remove();
                Block0.SetDBNumber(UserInputData.DBRangeBegin);
                Block0.Save(path);
                XmlDocument document = new XmlDocument();
                document.Load(path);
                while(!Block0.LoadDB(document, path))
                {
                    Block0.SetDBNumber((int.Parse(Block0.GetDBNumber()) + 1).ToString());
                }
                if(int.Parse(Block0.GetDBNumber()) < int.Parse(UserInputData.DBRangeBegin) || int.Parse(Block0.GetDBNumber()) > int.Parse(UserInputData.DBRangeEnd))
                {
                    status = -1;
                }
            }
            // For a range of 10 to 12 with no DB 11, one DB0Size error with status 11 is added.
            for(int i = int.Parse(UserInputData.DBRangeBegin); i <= int.Parse(UserInputData.DBRangeEnd); i++)
            {
                DataBlock DB = DataBlock.GetDBFromKey(i.ToString());
                if(DB == null)
                {
                    Error error = new Error();
                    error.status = i;
                    error.TypeofError = ErrorType.DB0Size;
                    Errors.Add(error);
                }
                else if (DB.GetSize() == 0)
                {
                    Error error = new Error();
                    error.status = i;
                    error.TypeofError = ErrorType.DB0Size;
                    Errors.Add(error);
                }
                
            }
        }
        /// <summary>
        /// Sums the sizes of the DBs in the user range, with a floor of minDBCacheSize, resizes
        /// PRE_DB_CACHE and POST_DB_CACHE to that many bytes and imports them, then checks the
        /// total transfer size.
        /// </summary>
        private static void setDBCache()
        {
            int cacheSize = 0;
            TIAFolder folder = new TIAFolder();
            API.GetFileSystem(selectedDevice, ref folder);
            for (int i = int.Parse(UserInputData.DBRangeBegin); i <= int.Parse(UserInputData.DBRangeEnd); i++)
            {
                DataBlock Block = DataBlock.GetDBFromKey(i.ToString());
                // One missing DB in the range sets status to -2 and returns before any cache is
                // resized.
                if(Block == null)
                {
                    status = -2;
                    return;
                }
                // DBs not in Standard memory are converted and read back first, so the size added
                // is the one after conversion.
                if(Block.GetMemoryType() != DatablockMemory.Standard)
                {
                    Block = makeInstanceNonOptimized(Block);
                }          
                cacheSize += Block.GetSize();                          
            }
            if (cacheSize < UserInputData.minDBCacheSize)
            {
                cacheSize = UserInputData.minDBCacheSize;
            }
            try
            {
                DataBlock cacheDB = GetDB("PRE_DB_CACHE");
                cacheDB.SetArrayLength("ByteArray", cacheSize.ToString());
                cacheDB.Save(cacheDB.Path);
                API.ImportBlocks(selectedDevice, cacheDB.Path, folder.GetPath(cacheDB.Name));
                cacheDB = GetDB("POST_DB_CACHE");
                cacheDB.SetArrayLength("ByteArray", cacheSize.ToString());
                cacheDB.Save(cacheDB.Path);
                API.ImportBlocks(selectedDevice, cacheDB.Path, folder.GetPath(cacheDB.Name));
                
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error DB Cache DBs";
                Errors.Add(error);
            }

            // With a cache of 600 bytes, LastQ 300 and LastM 200, the total of 1100 is over 1024
            // and is stored as the status of an OverLoadTransfer error.
            if ((cacheSize + int.Parse(UserInputData.LastQ) + int.Parse(UserInputData.LastM)) > 1024)
            {
                Error error = new Error();
                error.TypeofError = ErrorType.OverLoadTransfer;
                error.status = (cacheSize + int.Parse(UserInputData.LastQ) + int.Parse(UserInputData.LastM));
                Errors.Add(error);
            }
            
        }

        /// <summary>
        /// Converts a DB to non-optimized memory in the device and returns it reloaded from a fresh
        /// export. For an instance DB, the FB it is an instance of is set to Standard and imported
        /// instead.
        /// </summary>
        private static DataBlock makeInstanceNonOptimized(DataBlock DB)
        {
            TIAFolder folders = new TIAFolder();
            // The folder tree is read from Userblocks\FolderSystem.xml, the project's folders that
            // Configure keeps there.
            folders.Load(Directories.XML + "\\Userblocks\\FolderSystem.xml");
            XmlDocument document = new XmlDocument();
            // An instance DB's layout follows its FB, so the FB's XML in Userblocks is changed and
            // imported rather than the DB itself.
            if(DB.GetDataBlockType() == DatablockType.InstanceDB)
            {
                string SourceName = DB.InstanceOf();
                string Source = Directories.XML + "\\Userblocks\\" + SourceName + ".xml";
                document.Load(Source);
                Block SourceBlock = new Block();
                SourceBlock.Load(document, Source);
                SourceBlock.BlockInterface.MakeStandard();
                SourceBlock.Save(SourceBlock.GetPath());
                API.ImportBlocks(selectedDevice, Source, folders.GetPath(SourceBlock.BlockInterface.BlockName));
            }
            else
            {
                DB.MakeNonOptimized();
                DB.Save(DB.Path);
                API.ImportBlocks(selectedDevice, DB.Path, folders.GetPath(DB.Name));
            }          
            // After compiling, the DB is exported over its own file, removed from the registry and
            // loaded again, so the same object now holds the device's converted form.
            API.Compile(selectedDevice);
            // ExportBlock adds the extension itself.
            API.ExportBlock(selectedDevice, Path.ChangeExtension(DB.Path, null), DB.Name);
            DB.Remove();
            document.Load(DB.Path);
            DB.LoadDB(document, DB.Path);
            return DB;
        }
        
        /// <summary>
        /// Fills the NodeAddresses array of the Profibus DB with one entry per Profibus device of
        /// this controller and saves it as Test/Profibus.xml.
        /// </summary>
        private static void setProfibusDB(Controller type)
        {
            try
            {
                DataBlock ProfibusDB = GetDB("Profibus");
                List<ProfibusIO> profibusArray = UserInputData.MasterProfibus;
                if(type == Controller.Standby)
                {
                    profibusArray = UserInputData.StandbyProfibus;
                }

                if(profibusArray != null)
                {
                    foreach (ProfibusIO IO in profibusArray)
                    {
                        // Each device is written at the index equal to its bus address, e.g.
                        // address 5 sets element 5 to "<name>~DPSlave".
                        ProfibusDB.ArraySetPoint("NodeAddresses", IO.Address.ToString(), IO.Name + "~DPSlave");
                    }
                    ProfibusDB.Save(Directories.XML + "/Test/Profibus.xml");
                }
            }
            catch (Exception)
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Error Setting Profibus DB";
                Errors.Add(error);
            }
        }

        /// <summary>
        /// Lists the controller names found by the last VerifyMainControllers; before that call the
        /// list is empty.
        /// </summary>
        public static List<string> GetCPUNames()
        {
            List<string> names = new List<string>();
            foreach(KeyValuePair<string, string> controller in deviceByController)
            {
                names.Add(controller.Key);
            }
            return names;
        }

        /// <summary>
        /// Lists the address space names of the device behind CPUName; the name must be in the map
        /// filled by VerifyMainControllers.
        /// </summary>
        public static List<string> GetTransferNames(string CPUName)
        {
            List<string> names = new List<string>();
            string device;
            deviceByController.TryGetValue(CPUName, out device);
            foreach(AddressSpace space in API.Devices.GetIDeviceSpace(device))
            {
                names.Add(space.Name);
            }
            return names;
        }
    }
}
