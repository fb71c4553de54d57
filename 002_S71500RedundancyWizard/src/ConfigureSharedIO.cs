/*
 * Reads a TIA project through the TIA.Openess wrapper kept in API and treats every device whose
 * controller is neither the master nor the standby CPU as a head module. It checks each head
 * module's transfer areas and the master/standby transfer layout, and rebuilds each module's
 * program from exported XML and SCL files. It also writes address maps to text files and fills the
 * IO_ADDRESSES and ALARM_AREAS arrays for a controller. State is shared through static fields:
 * GetHMDevices fills HMDevices and Controllers, GetControllerNetworkInfo fills subnets, and
 * getParameters writes the current device's addresses into UserInputData for later steps to read.
 * Problems are collected in Errors rather than returned, since every Boolean public method ends by
 * returning true. Connect must run first, GetHMDevices before the other head-module steps, and
 * GetControllerNetworkInfo before HMControllers, because gsdHMSelector searches subnets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TIA;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// This class reconfigure's and reprogram's the HMs
    /// </summary>
    public static class ConfigureSharedIO
    {
        /// <summary>
        /// Collects every problem found by the checks and configuration steps. Nothing in this
        /// class clears it; ConfigureSoftware.ConnectProject does.
        /// </summary>
        public static List<Error> Errors = new List<Error>();

        /// <summary>
        /// Device names classed as head modules by GetHMDevices; CheckHMData may remove entries,
        /// and every later loop over head modules walks this list in its order.
        /// </summary>
        static private List<String> HMDevices = new List<String>();

        /// <summary>
        /// Wrapper set by Connect; nearly every method dereferences it.
        /// </summary>
        static TIA.Openess API;

        /// <summary>
        /// Snapshot of the project's subnets taken by GetControllerNetworkInfo and searched by
        /// gsdHMSelector; it stays null until that method has run.
        /// </summary>
        static private List<TIA.Subnets> subnets;

        /// <summary>
        /// Controller names parallel to HMDevices as filled by GetHMDevices; CheckHMData keeps a
        /// head module only while its current controller name is still in this list.
        /// </summary>
        public static List<string> Controllers = new List<string>();

        /// <summary>
        /// Stores the connected TIA instance
        /// </summary>
        /// <param name="api">
        /// Connected instance of TIA
        /// </param>
        public static void Connect(TIA.Openess api)
        {

            // Stored for all later calls, so this must run before any other public method.
            API = api;

        }

        /// <summary>
        /// Searches the devices list for Head Modules
        /// </summary>
        /// <returns>
        /// True
        /// </returns>
        public static Boolean GetHMDevices()
        {
            // A device is a head module here when its controller name matches neither configured
            // CPU name nor the literal "not a controller"; both lists are rebuilt on each call.
            List<string> deviceNames = API.Devices.GetDeviceNames();
            HMDevices.Clear();
            Controllers.Clear();

            foreach (string devName in deviceNames)
            {
                string ctl = API.GetControllerName(devName);

                // The comparison is exact and case-sensitive, so a CPU name typed differently from
                // the project lands in the head-module list.
                if (ctl != UserInputData.MasterCPUName && ctl != UserInputData.StandbyCPUName &&
                    ctl != "not a controller")
                {
                    // HMDevices and Controllers are appended in step, after both were emptied above.
                    HMDevices.Add(devName);
                    Controllers.Add(ctl);
                }
            }

            // The list may be empty; callers see true either way.
            return (true);
        }

        /// <summary>
        /// Checks to for missing Head Module data
        /// </summary>
        /// <returns>
        /// True
        /// </returns>
        public static Boolean CheckHMData()
        {
            // Needs GetHMDevices to have run, because the head-module list and the controller list
            // come from there.
            String networkMaster = null;

            List<String> toBeRemoved = new List<string>();

            String networkStandby = null;

            List<String> rackDevsMaster = new List<String>();

            List<String> rackDevsStandby = new List<String>();

            //parse list of HM devices and remove MHs set as single or redundant
            foreach (String device in HMDevices)
            {
                // Asks for the controller name again and drops a device whose name no longer
                // appears in Controllers; removal is deferred to the next loop because a List
                // cannot change while it is being enumerated.
                if (Controllers.Find(x => x == API.GetControllerName(device)) == null)
                {
                    toBeRemoved.Add(device);
                }
            }

            foreach (String remove in toBeRemoved)
            {
                HMDevices.Remove(remove);
            }

            //find head module network for redundant master
            foreach (String device in API.Devices.GetDeviceNames())
            {
                // Takes the first device whose controller is the master CPU; its subnets define
                // which devices count as being in the master rack.
                if (API.GetControllerName(device) == UserInputData.MasterCPUName)
                {
                    networkMaster = device;

                    break;
                }
            }

            //find head module network for redundant standby
            foreach (String device in API.Devices.GetDeviceNames())
            {
                if (API.GetControllerName(device) == UserInputData.StandbyCPUName)
                {
                    networkStandby = device;

                    break;
                }
            }

            //add recognized rack devices to list for check versus HM GSD List
            foreach (String subnet in API.Devices.GetSubnet(networkMaster))
            {
                // Collects the PROFINET names of every device on each master subnet, so a head
                // module can later be matched by name rather than by device name.
                foreach (String dev in API.Network.GetSubNets().Find(x => x.Name == subnet).Devices)
                {
                    rackDevsMaster.Add((string)API.Devices.GetProfinetName(dev));
                }
            }

            foreach (String subnet in API.Devices.GetSubnet(networkStandby))
            {
                foreach (String dev in API.Network.GetSubNets().Find(x => x.Name == subnet).Devices)
                {
                    rackDevsStandby.Add((string)(API.Devices.GetProfinetName(dev)));
                }
            }

            //go through list of HMs to check for missing data
            foreach (String HM in HMDevices)
            {
                //get user entered configuration data
                getParameters(HM);

                // By this point getParameters has replaced UserInputData.Addresses with this head
                // module's iDevice transfer areas, which the checks below read.
                String ctlName = API.GetControllerName(HM);

                //check for mismatch in size of transfer areas
                if (UserInputData.Addresses.Count != 8)
                {
                    // Eight transfer areas are expected per head module, and status records how
                    // many were found, for example 6 when two are absent.
                    Error error = new Error();

                    error.error = true;
                    error.TypeofError = ErrorType.WrongTransferCount;
                    error.status = (UserInputData.Addresses).Count;
                    error.device = ctlName;

                    Errors.Add(error);
                }

                //check for missing user entered transfer area names
                for (int i = 0; i < HMsections.MasterTransferSections.Length; i++)
                {
                    // The duplicate test scans the whole Errors list, so a missing section index
                    // is reported once across all head modules and also across earlier runs that
                    // left entries behind.
                    if (Errors.FindAll(x => x.TypeofError == ErrorType.HMMasterTransferName && x.status == i).Count == 0 && 	//Skips error if identical error in list
                        UserInputData.Addresses.Find(x => x.Name == HMsections.MasterTransferSections[i]) == null)
                    {
                        Error error = new Error();

                        error.error = true;
                        error.TypeofError = ErrorType.HMMasterTransferName;
                        error.status = i;
                        error.device = ctlName;

                        Errors.Add(error);
                    }
                }

                for (int i = 0; i < HMsections.StandbyTransferSections.Length; i++)
                {
                    // Same duplicate-suppressed check for the standby section names; status holds
                    // the section index, not an address.
                    if (Errors.FindAll(x => x.TypeofError == ErrorType.HMStandbyTransferName && x.status == i).Count == 0 &&
                        UserInputData.Addresses.Find(x => x.Name == HMsections.StandbyTransferSections[i]) == null)
                    {
                        Error error = new Error();

                        error.error = true;
                        error.TypeofError = ErrorType.HMStandbyTransferName;
                        error.status = i;
                        error.device = ctlName;

                        Errors.Add(error);
                    }
                }

                //check for missing GSD Name from master
                if (rackDevsMaster.Find(x => x == (string)API.Devices.GetProfinetName(HM)) == null)
                {
                    // Raised when the head module's PROFINET name appears on none of the master
                    // CPU's subnets.
                    Error error = new Error();

                    error.error = true;
                    error.TypeofError = ErrorType.HMGSDNotInMaster;
                    // -1 marks an error that refers to no section index.
                    error.status = -1;
                    error.device = ctlName;

                    Errors.Add(error);
                }

                //check for missing GSD Name from standby
                if (rackDevsStandby.Find(x => x == (string)API.Devices.GetProfinetName(HM)) == null)
                {
                    Error error = new Error();

                    error.error = true;
                    error.TypeofError = ErrorType.HMGSDNotInStandby;
                    error.status = -1;
                    error.device = ctlName;

                    Errors.Add(error);
                }
            }

            return (true);

        }

        /// <summary>
        /// Gets Controller Network Parameters
        /// </summary>
        /// <returns>
        /// True
        /// </returns>
        public static Boolean GetControllerNetworkInfo()
        {
            // Scans the master CPU and then the standby CPU, runs ProjectData over each subnet
            // attached to them, and then checks the transfer-area fields in UserInputData against
            // the layout the wizard expects; mismatches become MSXferMisconfig entries.
            List<String> devices = API.Devices.GetDeviceNames();

            // Kept in the static field because HMControllers later reads it through gsdHMSelector.
            subnets = API.Network.GetSubNets();

            Boolean stop = false;

            // This foreach has no braces; the if block and its break form its whole body, so only
            // the first matching master device is scanned.
            foreach (String device in devices)
                if (API.GetControllerName(device) == UserInputData.MasterCPUName)
                {
                    foreach (String network in(API.Devices.GetSubnet(device)))
                    {
                        //get inputs and outputs for networks connected to master

                        ProjectData.GetProjectData(subnets.Find(x => x.Name == network).Devices, Controller.Master, API);

                        // PROFIBUS subnets get an extra pass after the general project-data pass.
                        if(subnets.Find(x => x.Name == network).Type == NetworkType.Profibus)
                        {
                            ProjectData.GetProfibusData(subnets.Find(x => x.Name == network).Devices, Controller.Master, API);
                        }
                    }

                    break;
                }

            foreach (String device in devices)
            {
                if (API.GetControllerName(device) == UserInputData.StandbyCPUName)
                {
                    foreach (String network in (API.Devices.GetSubnet(device)))
                    {
                        //get inputs and outputs for networks connected to standby

                        ProjectData.GetProjectData(subnets.Find(x => x.Name == network).Devices, Controller.Standby, API);

                        if(subnets.Find(x => x.Name == network).Type == NetworkType.Profibus)
                        {
                            ProjectData.GetProfibusData(subnets.Find(x => x.Name == network).Devices, Controller.Standby, API);
                        }
                    }

                    break;
                }
            }

            //check redundant, if single transferArea is configured

			if (UserInputData.GSDMasterI == null || UserInputData.GSDMasterQ == null ||
                ((UserInputData.GSDStandbyI == null || UserInputData.GSDStandbyQ == null) && !UserInputData.singleTransfer))
            {
                // Setting stop skips the range checks below, which would dereference these null
                // fields; with singleTransfer set, the standby fields may be null without an
                // error.
                stop = true;

                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.MSXferMisconfig;
                error.device = string.Format("Unable to identify Master / Standby transfer area configuration in controller.\n This may be caused by GSD filename not in \".._<cpuname>-<description>...gsd\" form");

                Errors.Add(error);
            }

            if (UserInputData.DEVMasterI == null || UserInputData.DEVMasterQ == null ||
                ((UserInputData.DEVStandbyI == null || UserInputData.DEVStandbyQ == null) && !UserInputData.singleTransfer))
            {
                stop = true;

                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.MSXferMisconfig;
                error.device = string.Format("Unable to identify Master / Standby transfer area configuration in idevice.");

                Errors.Add(error);
            }

            // Expected layout: the master half is [MSXferStart, MSXferStart + MSXferLen/2) and the
            // standby half runs from there to MSXferStart + MSXferLen, with EndAdress exclusive.
            if (!stop)
            {
                //confirm master transfer area configuration matches what wizard expects to be configured in the project
                if (UserInputData.DEVMasterI.StartAdress != UserInputData.MSXferStart ||
                    UserInputData.DEVMasterI.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2 ||
                    UserInputData.GSDMasterI.StartAdress != UserInputData.MSXferStart ||
                    UserInputData.GSDMasterI.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2)
                {
                    // With MSXferStart 100 and MSXferLen 64, the master areas must start at 100
                    // and end at 132, and the message prints the inclusive range 100..131, so each
                    // printed end is EndAdress - 1.
                    Error error = new Error();
                    error.error = true;
                    error.TypeofError = ErrorType.MSXferMisconfig;
                    error.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n " +
                        "Should be at offset {1}..{2} in both CPUs, project configured for Q{3}..{4} in {5} (idevice) and I{6}..{7} in {8} (controller).",
                        UserInputData.DEVMasterI.Name,
                        UserInputData.MSXferStart,
                        UserInputData.MSXferStart + UserInputData.MSXferLen / 2 - 1,
                        UserInputData.DEVMasterI.StartAdress,
                        UserInputData.DEVMasterI.EndAdress - 1,
                        UserInputData.StandbyCPUName,
                        UserInputData.GSDMasterI.StartAdress,
                        UserInputData.GSDMasterI.EndAdress - 1,
                        UserInputData.MasterCPUName
                        );

                    Errors.Add(error);
                }

                if (UserInputData.DEVMasterQ.StartAdress != UserInputData.MSXferStart ||
                    UserInputData.DEVMasterQ.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2 ||
                    UserInputData.GSDMasterQ.StartAdress != UserInputData.MSXferStart ||
                    UserInputData.GSDMasterQ.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2)
                {
                    Error error = new Error();

                    error.error = true;
                    error.TypeofError = ErrorType.MSXferMisconfig;
                    error.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n " +
                        "Should be at offset {1}..{2} in both CPUs, project configured for I{3}..{4} in {5} (idevice) and Q{6}..{7} in {8} (controller).",
                        UserInputData.DEVMasterQ.Name,
                        UserInputData.MSXferStart,
                        UserInputData.MSXferStart + UserInputData.MSXferLen / 2 - 1,
                        UserInputData.DEVMasterQ.StartAdress,
                        UserInputData.DEVMasterQ.EndAdress - 1,
                        UserInputData.StandbyCPUName,
                        UserInputData.GSDMasterQ.StartAdress,
                        UserInputData.GSDMasterQ.EndAdress - 1,
                        UserInputData.MasterCPUName
                        );

                    Errors.Add(error);
                }

                //confirm standby transfer area configuration matches what wizard expects to be configured in the project
                if (!UserInputData.singleTransfer)
                {
                    // Same example: the standby areas must span 132 to 164, printed as 132..163;
                    // an odd MSXferLen such as 65 halves to 32 by integer division, giving 132 to
                    // 165.
                    if (UserInputData.DEVStandbyI.StartAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2 ||
                        UserInputData.DEVStandbyI.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen ||
                        UserInputData.GSDStandbyI.StartAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2 ||
                        UserInputData.GSDStandbyI.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen)
                    {
                        Error error = new Error();
                        error.error = true;
                        error.TypeofError = ErrorType.MSXferMisconfig;
                        error.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n " +
                            "Should be at offset {1}..{2} in both CPUs, project configured for Q{3}..{4} in {5} (idevice) and I{6}..{7} in {8} (controller).",
                            UserInputData.DEVStandbyI.Name,
                            UserInputData.MSXferStart + UserInputData.MSXferLen / 2,
                            UserInputData.MSXferStart + UserInputData.MSXferLen - 1,
                            UserInputData.DEVStandbyI.StartAdress,
                            UserInputData.DEVStandbyI.EndAdress - 1,
                            UserInputData.MasterCPUName,
                            UserInputData.GSDStandbyI.StartAdress,
                            UserInputData.GSDStandbyI.EndAdress - 1,
                            UserInputData.StandbyCPUName
                            );

                        Errors.Add(error);
                    }

                    if (UserInputData.DEVStandbyQ.StartAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2 ||
                        UserInputData.DEVStandbyQ.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen ||
                        UserInputData.GSDStandbyQ.StartAdress != UserInputData.MSXferStart + UserInputData.MSXferLen / 2 ||
                        UserInputData.GSDStandbyQ.EndAdress != UserInputData.MSXferStart + UserInputData.MSXferLen)
                    {
                        Error error = new Error();

                        error.error = true;
                        error.TypeofError = ErrorType.MSXferMisconfig;
                        error.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n " +
                            "Should be at offset {1}..{2} in both CPUs, project configured for I{3}..{4} in {5} (idevice) and Q{6}..{7} in {8} (controller).",
                            UserInputData.DEVStandbyQ.Name,
                            UserInputData.MSXferStart + UserInputData.MSXferLen / 2,
                            UserInputData.MSXferStart + UserInputData.MSXferLen-1,
                            UserInputData.DEVStandbyQ.StartAdress,
                            UserInputData.DEVStandbyQ.EndAdress-1,
                            UserInputData.MasterCPUName,
                            UserInputData.GSDStandbyQ.StartAdress,
                            UserInputData.GSDStandbyQ.EndAdress-1,
                            UserInputData.StandbyCPUName
                            );

                        Errors.Add(error);
                    }
                }

            }

            return (true);
        }

        /// <summary>
        /// Rebuilds each head module's program: when the module holds the
        /// Redundancy_Head_Module_Blocks folder, its folder tree, blocks and tags are exported to
        /// the User subfolder first. It then loads DBs, reads the addresses, edits the config and
        /// cache DBs, imports everything back, and deletes the exported files.
        /// </summary>
        public static Boolean ConfigureHMSoftware()
        {
            // Directories.HM is global state that the helpers below read; it is saved here and
            // restored at the end of each iteration.
            String inPut = Directories.HM;

            //foreach Head Module
            foreach (String device in HMDevices)
            {
                TIAFolder folder = new TIAFolder();

                // Fills folder with the device's program folder tree, which is saved as
                // FileSystem.xml and later used to place imported blocks in the same folders.
                API.GetFileSystem(device, ref folder);

                //if found Redundancy HM lib
                if (folder.GetFolderFromPath("/Program blocks/Redundancy_Head_Module_Blocks") != null)
                {
                    //set path to user export folder
                    Directories.HM = Directories.HM + "\\User";

                    //export user file system of HM
                    folder.Save(Directories.HM + @"\FileSystem.xml");

                    //Get block names
                    List<String> blockNameList = API.GetBlockNames(device);

                    //compile HM (Compile first to generate SCL files)
                    API.Compile(device);

                    //export blocks
                    foreach (string fileName in blockNameList)
                    {
                        // Each block is exported in its own try, so one failure is recorded and
                        // the rest are still exported.
                        try
                        {
                            API.ExportBlock(device, Directories.HM + string.Format(@"\{0}", fileName), fileName);
                            // Tags are exported to the same folder once per block, not once per
                            // device.
                            API.ExportTags(device, Directories.HM + @"\");
                        }
                        catch (Exception e)
                        {
                            Error error = new Error();

                            error.TypeofError = ErrorType.ImportExportFail;
                            error.device = e.Message;

                            Errors.Add(error);
                        }

                    }

                    // Runs after the compile and export, and moves any .scl files out of the
                    // export folder into its Scl subfolder.
                    moveSCL();
                }

                // When the library folder was not found, Directories.HM was not switched to User,
                // so this and the following steps read the base HM folder instead.
                loadDBs();        //must load dbs before parameters as dbs hold addresses	

                // Fills UserInputData for this device; configHMConfigDB and configCache read those
                // values next.
                getParameters(device);

                // Writes offsets and sizes that depend on getParameters having just run for the
                // same device.
                configHMConfigDB();

                // Sizes the cache arrays from the same local I/Q ranges.
                configCache();

                // Imports tags, blocks and sources from Directories.HM back into the device.
                programHM(device);

                //reset  path 
                Directories.HM = inPut;

                // Runs after the reset, so it empties the User and User\Scl folders under the base
                // HM path.
                deleteUserFiles();
            }

            return (true);
        }

        /// <summary>
        /// Configures Controller Head Module software and connections
        /// </summary>
        /// <param name="controller">
        /// Name of controller
        /// </param>
        /// <param name="type">
        /// Master or Standby enum
        /// </param>
        /// <returns>
        /// True
        /// </returns>
        public static Boolean HMControllers(
            String controller,
            Controller type)
        {
            //Get devices
            List<string> deviceNames = API.Devices.GetDeviceNames();

            //Match Controller
            String device = null;

            // Picks the first device whose controller name equals the given name; the device name,
            // not the controller name, is what the two helpers need.
            foreach (string dev in deviceNames)
            {
                if (API.GetControllerName(dev) == controller)
                {
                    device = dev;

                    break;
                }
            }

            // Both helpers use HMDevices and the subnets field, so GetHMDevices and
            // GetControllerNetworkInfo must already have run.
            configureIOAddresses(type, device);

            configureAlarms(device, type);

            return (true);
        }

        /// <summary>
        /// Generates Address maps for checkout
        /// </summary>
        /// <returns>
        /// True
        /// </returns>
        public static Boolean MapHMAddresses()
        {
            // Writes one text file per subnet of the master CPU and per subnet of the standby CPU,
            // each listing the transfer addresses of the head modules found there.
            List<string> deviceNames = API.Devices.GetDeviceNames();

            List<string> hmProFinames = new List<string>();

            //get subnets from controller
            List<string> masterSubnet = new List<string>();

            List<string> standbySubnet = new List<string>();

            // Head modules are matched by PROFINET name in map, so only those names are gathered
            // here.
            foreach (string hm in HMDevices)
            {
                hmProFinames.Add((string)API.Devices.GetProfinetName(hm));
            }

            foreach (string dev in deviceNames)
            {
                if (API.GetControllerName(dev) == UserInputData.MasterCPUName)
                {
                    masterSubnet = API.Devices.GetSubnet(dev);

                    break;
                }
            }

            foreach (string dev in deviceNames)
            {
                if (API.GetControllerName(dev) == UserInputData.StandbyCPUName)
                {
                    standbySubnet = API.Devices.GetSubnet(dev);

                    break;
                }
            }

            // One subnet list is read up front and reused for every lookup below.
            List<TIA.Subnets> netList = API.Network.GetSubNets();

            //for each device on these subnets assign the processRef based on user entered name
            foreach (String network in masterSubnet)
            {
                // Master subnets use the master transfer sections and the master CPU name in the
                // file name.
                map(Controller.Master, netList.Find(x => x.Name == network).Devices, hmProFinames, network);
            }

            foreach (String network in standbySubnet)
            {
                map(Controller.Standby, netList.Find(x => x.Name == network).Devices, hmProFinames, network);
            }

            return (true);
        }

        //generates a map of device inputs and outputs for checkout
        static private void map(
            Controller type,
            List<string> Devices,
            List<string> Profinames,
            String network)
        {
           // Builds the list of matching head modules, then writes it to
           // <StartupPath>\<controller>_<network>.txt.
           List<HMAddressMap> hmAddressMap = new List<HMAddressMap>();

            // Every '/' is removed from the name used in the file name, for example "PN/IE_1"
            // becomes "PNIE_1".
            while (network.Contains('/'))
            {
                network = network.Remove(network.IndexOf('/'), 1);
            }

            // Remove with one argument drops everything from the first backslash on, so "Net\Sub"
            // becomes "Net" and the loop then ends.
            while(network.Contains('\\'))
            {
                network = network.Remove(network.IndexOf('\\'));
            }

            string muxReadSection = HMsections.MasterTransferSections[HMsections.I];
            string redundancyController = UserInputData.MasterCPUName;
            if (type == Controller.Standby)  //if the head module belongs to standby then change the transfer section to standby
            {
                muxReadSection = HMsections.StandbyTransferSections[HMsections.I];
                redundancyController = UserInputData.StandbyCPUName;
            }

            string muxWriteSection = HMsections.MasterTransferSections[HMsections.Q];
            if (type == Controller.Standby)
            {
                muxWriteSection = HMsections.StandbyTransferSections[HMsections.Q];
            }


            //cycle through all the devices on subnet(s) and calculate process image for any that are HMs
            foreach (String device in Devices)
            {
                String profiName = (String)API.Devices.GetProfinetName(device);

                // A device on the subnet is reported only when its PROFINET name equals one of the
                // head modules' names.
                if (Profinames.Contains(profiName))
                {
                    HMAddressMap hmMap = default(HMAddressMap);

                    hmMap.Name = profiName;

                    hmMap.Q = API.Devices.GetAddressSpace(device, muxWriteSection, AddressType.output);
                    
                    hmMap.I = API.Devices.GetAddressSpace(device, muxReadSection, AddressType.input);

                    hmAddressMap.Add(hmMap);
                }

            }

            // An existing map for this controller and network is deleted before being written
            // again.
            if (File.Exists(Application.StartupPath + @"\" + redundancyController + "_" + network + ".txt"))
            {
                File.Delete(Application.StartupPath + @"\" + redundancyController + "_" + network + ".txt");
            }

            //write to file
            using (StreamWriter w = File.CreateText(Application.StartupPath + @"\" + redundancyController + "_" + network + ".txt"))
            {
                foreach (HMAddressMap hm in hmAddressMap)
                {
                    String write = "Name: " + hm.Name + Environment.NewLine;

                    // A StartAdress of -1 means the section has no such area, so that line is left
                    // out.
                    if (hm.I.StartAdress > -1)
                    {
                        write = write.Insert(write.Length, "Input Start Address " + hm.I.StartAdress.ToString()
                            + " Input End Address " + hm.I.EndAdress.ToString() + Environment.NewLine);
                    }

                    if (hm.Q.StartAdress > -1)
                    {
                        write = write.Insert(write.Length, "Output Start Address " + hm.Q.StartAdress.ToString()
                            + " Output End Address " + hm.Q.EndAdress.ToString() + Environment.NewLine + Environment.NewLine);
                    }

                    // WriteLine adds a further line break after the text, so entries with an
                    // output range end with several blank lines.
                    w.WriteLine(write);
                }
            }
        }

        //imports DBs in exported folder
        static private void loadDBs()
        {
            // Every file in Directories.HM is loaded as a DataBlock; the loaded object is not
            // kept, and the call in ConfigureHMSoftware explains why it must precede
            // getParameters.
            foreach (String file in Directory.GetFiles(Directories.HM))
            {
                // Contains matches ".xml" anywhere in the path, so FileSystem.xml is also passed
                // to LoadDB.
                if (file.Contains(".xml") == true)
                {
                    TIA.DataBlock db = new TIA.DataBlock();

                    XmlDocument doc = new XmlDocument();

                    doc.Load(file);

                    db.LoadDB(doc, file);
                }
            }
        }

        static private void getParameters(String device)
        {
            // Loads the device's iDevice transfer areas and its own input and output ranges into
            // the shared UserInputData, replacing values from the previous device.
            UserInputData.Addresses = API.Devices.GetIDeviceSpace(device);

            UserInputData.LocalI = API.Devices.GetAddressSpace(device, AddressType.input);

            UserInputData.LocalQ = API.Devices.GetAddressSpace(device, AddressType.output);

            // The local ranges start from the head module's own addresses and are then widened to
            // cover all devices on its subnets.
            int hmIEnd = UserInputData.LocalI.EndAdress;

            int hmIStart = UserInputData.LocalI.StartAdress;

            int hmQEnd = UserInputData.LocalQ.EndAdress;

            int hmQStart = UserInputData.LocalQ.StartAdress;

            List<TIA.Subnets> Networks = API.Network.GetSubNets();

            // For each subnet of the head module, every device's input and output start and end
            // are compared, and -1 values are skipped as absent areas.
            foreach (string subnet in API.Devices.GetSubnet(device))
            {
                foreach (String dev in Networks.Find(x => x.Name == subnet).Devices)
                {
                    int iStart = API.Devices.GetAddressSpace(dev, AddressType.input).StartAdress;

                    // Example: head module inputs 0..10 and a neighbour with inputs 4..20 give a
                    // start of 0 and an end of 20.
                    if ((iStart != -1) && (iStart < hmIStart))
                    {
                        hmIStart = iStart;
                    }

                    int iEnd = API.Devices.GetAddressSpace(dev, AddressType.input).EndAdress;

                    if ((iEnd != -1) && (iEnd > hmIEnd))
                    {
                        hmIEnd = iEnd;
                    }

                    int qStart = API.Devices.GetAddressSpace(dev, AddressType.output).StartAdress;

                    if ((qStart != -1) && (qStart < hmQStart))
                    {
                        hmQStart = qStart;
                    }

                    int qEnd = API.Devices.GetAddressSpace(dev, AddressType.output).EndAdress;

                    if ((qEnd != -1) && (qEnd > hmQEnd))
                    {
                        hmQEnd = qEnd;
                    }
                }
            }

            // Written back so that configHMConfigDB and configCache see the widened ranges.
            UserInputData.LocalI.StartAdress = hmIStart;
            UserInputData.LocalI.EndAdress = hmIEnd;
            UserInputData.LocalQ.StartAdress = hmQStart;
            UserInputData.LocalQ.EndAdress = hmQEnd;

        }

        /// <summary>
        /// Writes sizes, offsets and cache DB numbers into HM_CONFIG. Transfer sections are indexed
        /// Q (write), I (read), SYNC and ALARM, for master and standby alike. Each Find
        /// assumes its section exists, and CheckHMData reports it when it does not.
        /// </summary>
        static private void configHMConfigDB()
        {
            // The lookup goes through ConfigureSoftware.GetDB; when HM_CONFIG is absent, an error
            // is recorded and nothing is written.
            TIA.DataBlock db = (ConfigureSoftware.GetDB("HM_CONFIG"));

            if (db != null)
            {
                //set sizes
                db.SetPoint("TOTAL_I_BYTES", (UserInputData.LocalI.EndAdress - UserInputData.LocalI.StartAdress).ToString());

                // Sizes are End minus Start, so inputs spanning 0 to 20 give TOTAL_I_BYTES "20".
                db.SetPoint("TOTAL_Q_BYTES", (UserInputData.LocalQ.EndAdress - UserInputData.LocalQ.StartAdress).ToString());

                //local transfer are addresses
                db.SetPoint("LOCAL_I_OFFSET", UserInputData.LocalI.StartAdress.ToString());

                db.SetPoint("LOCAL_Q_OFFSET", UserInputData.LocalQ.StartAdress.ToString());

                //idevice transfer area addresses
                db.SetPoint("IDEVICE_MASTER_Q_OFFSET", UserInputData.Addresses.Find(x => x.Name == HMsections.MasterTransferSections[HMsections.Q]).StartAdress.ToString());

                db.SetPoint("IDEVICE_MASTER_I_OFFSET", UserInputData.Addresses.Find(x => x.Name == HMsections.MasterTransferSections[HMsections.I]).StartAdress.ToString());

                db.SetPoint("IDEVICE_STANDBY_Q_OFFSET", UserInputData.Addresses.Find(x => x.Name == HMsections.StandbyTransferSections[HMsections.Q]).StartAdress.ToString());

                db.SetPoint("IDEVICE_STANDBY_I_OFFSET", UserInputData.Addresses.Find(x => x.Name == HMsections.StandbyTransferSections[HMsections.I]).StartAdress.ToString());

                db.SetPoint("IDEVICE_MASTER_SYNC_OFFSET", UserInputData.Addresses.Find(x => x.Name == HMsections.MasterTransferSections[HMsections.SYNC]).StartAdress.ToString());

                db.SetPoint("IDEVICE_STANDBY_SYNC_OFFSET", UserInputData.Addresses.Find(x => x.Name == HMsections.StandbyTransferSections[HMsections.SYNC]).StartAdress.ToString());

                db.SetPoint("MASTER_ALARM", UserInputData.Addresses.Find(x => x.Name == HMsections.MasterTransferSections[HMsections.ALARM]).StartAdress.ToString());

                db.SetPoint("STANDBY_ALARM", UserInputData.Addresses.Find(x => x.Name == HMsections.StandbyTransferSections[HMsections.ALARM]).StartAdress.ToString());

                //set DB numbers
                try
                {
                    // All seven cache numbers share one try, so the first missing cache DB stops
                    // the rest and a single error is recorded.
                    db.SetPoint("MSControl_M_Cache", (ConfigureSoftware.GetDB("MSControl_M_Cache").GetDBNumber()));

                    db.SetPoint("MSControl_S_Cache", (ConfigureSoftware.GetDB("MSControl_S_Cache").GetDBNumber()));

                    db.SetPoint("Master_Q_Cache", (ConfigureSoftware.GetDB("Master_Q_Cache").GetDBNumber()));

                    db.SetPoint("Standby_Q_Cache", (ConfigureSoftware.GetDB("Standby_Q_Cache").GetDBNumber()));

                    db.SetPoint("Master_I_Cache", (ConfigureSoftware.GetDB("Master_I_Cache").GetDBNumber()));

                    db.SetPoint("Standby_I_Cache", (ConfigureSoftware.GetDB("Standby_I_Cache").GetDBNumber()));

                    db.SetPoint("Local_Q_Cache", (ConfigureSoftware.GetDB("Local_Q_Cache").GetDBNumber()));
                }
                catch (Exception)
                {
                    Error error = new Error();

                    error.error = true;
                    error.TypeofError = ErrorType.ImportExportFail;
                    error.device = "Missing Cache DB in Shared HM";

                    Errors.Add(error);
                }

                // Saved even when the cache block failed, so the offsets and sizes above are kept.
                db.Save(db.Path);
            }
            else
            {
                Error error = new Error();
                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "No HM_CONFIG DB";
                Errors.Add(error);
            }
        }

        static private void configCache()
        {
			// The array length is one less than the byte span, so a span of 20 gives "19"; an
			// empty span of 0 gives -1, which is clamped to 0.
			int length = (UserInputData.LocalQ.EndAdress - UserInputData.LocalQ.StartAdress) - 1;

			// Keeps the length from going negative when StartAdress is not below EndAdress.
			if (length < 0)
			{
				length = 0;
			}

            TIA.DataBlock db = (ConfigureSoftware.GetDB("Master_Q_Cache"));

            if (db != null)
            {
                // The three output caches get the same length from LocalQ.
                db.SetArrayLength("ByteArray", length.ToString());

                db.Save(db.Path);
            }
            else
            {
                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Missing Master Q Cache DB in Shared HM";

                Errors.Add(error);
            }

            db = (ConfigureSoftware.GetDB("Standby_Q_Cache"));

            if (db != null)
            {
                db.SetArrayLength("ByteArray", length.ToString());

                db.Save(db.Path);
            }
            else
            {
                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Missing Standby Q Cache DB in Shared HM";

                Errors.Add(error);
            }

            db = (ConfigureSoftware.GetDB("Local_Q_Cache"));

            if (db != null)
            {
                db.SetArrayLength("ByteArray", length.ToString());

                db.Save(db.Path);
            }
            else
            {
                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Missing Missing Local Q Cache DB in Shared HM";

                Errors.Add(error);
            }
            // The input caches are sized the same way from LocalI, again clamped at 0.
            length = (UserInputData.LocalI.EndAdress - UserInputData.LocalI.StartAdress) - 1;

			if (length < 0)
			{
				length = 0;
			}

            db = (ConfigureSoftware.GetDB("Master_I_Cache"));

            if (db != null)
            {

                db.SetArrayLength("ByteArray", length.ToString());

                db.Save(db.Path);
            }
            else
            {
                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Missing Master I Cache DB in Shared HM";

                Errors.Add(error);
            }

            db = (ConfigureSoftware.GetDB("Standby_I_Cache"));

            if (db != null)
            {
                db.SetArrayLength("ByteArray", length.ToString());

                db.Save(db.Path);
            }
            else
            {
                Error error = new Error();

                error.error = true;
                error.TypeofError = ErrorType.ImportExportFail;
                error.device = "Missing Standby I Cache DB in Shared HM";

                Errors.Add(error);
            }

        }
        /// <summary>
        /// Import order is tags, then dummy blocks, then DBs and non-SCL code blocks, then a
        /// compile, and last the SCL sources turned into blocks.
        /// </summary>
        static private void programHM(String device)
        {
            loadTags(device);
            // Resets the block collections kept by the TIA.DataBlock and TIA.Block types before
            // blocks are loaded again for import.
            TIA.DataBlock.ClearBlocks();
            TIA.Block.ClearBlocks();
            // Dummies come from the Dummies subfolder and are placed by the folder map in
            // FileSystem.xml.
            loadDummies(device);
            // Cleared again so that blocks loaded by loadDummies do not carry into loadBlocks.
            TIA.Block.ClearBlocks();
            loadBlocks(device);
            // The compile sits between the block import and the SCL source step.
            API.Compile(device);
            // Uses the .scl files that moveSCL placed in the Scl subfolder.
            loadSCL(device);
        }

        /// <summary>
        /// Imports only those XML files whose Document root holds a SW.ControllerTagTable node; the
        /// one XmlDocument is reloaded for each file.
        /// </summary>
        static private void loadTags(String device)
        {
            XmlDocument doc = new XmlDocument();

            foreach (String fileName in Directory.GetFiles(Directories.HM))
            {
                if (fileName.Contains(".xml"))
                {
                    doc.Load(fileName);

                    // Block and DB exports fail this test and are skipped here.
                    if (doc.SelectSingleNode("Document/SW.ControllerTagTable") != null)
                    {
                        try
                        {
                            API.ImportTags(device, fileName);
                        }
                        catch (Exception e)
                        {
                            Error error = new Error();

                            // A failed import is recorded with TypeofError and the exception
                            // message only, and the loop continues.
                            error.TypeofError = ErrorType.ImportExportFail;
                            error.device = e.Message;

                            Errors.Add(error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each file in Dummies is loaded as a block so its name can be looked up in the saved
        /// folder tree, then imported into that folder.
        /// </summary>
        static private void loadDummies(String device)
        {
            TIAFolder folder = new TIAFolder();

            folder.Load(Directories.HM + @"\FileSystem.xml");

            foreach (String fileName in Directory.GetFiles(Directories.HM + @"\Dummies"))
            {
                TIA.Block block = new TIA.Block();

                XmlDocument doc = new XmlDocument();

                doc.Load(fileName);

                block.Load(doc, fileName);

                // GetPath maps the block name to the folder it sat in when FileSystem.xml was
                // written.
                API.ImportBlocks(device, fileName, folder.GetPath(block.BlockInterface.BlockName));
            }
        }

        /// <summary>
        /// Two passes over the same files: all DBs first, then code blocks, each placed in its
        /// original folder through FileSystem.xml.
        /// </summary>
        static private void loadBlocks(String device)
        {
            TIAFolder folder = new TIAFolder();

            TIA.DataBlock genDb = new TIA.DataBlock();

            TIA.Block block = new TIA.Block();

            folder.Load(Directories.HM + @"\FileSystem.xml");

            foreach (String fileName in Directory.GetFiles(Directories.HM))
            {
                if (fileName.Contains(".xml"))
                {
                    XmlDocument doc = new XmlDocument();

                    doc.Load(fileName);

                    // LoadDB returning true marks the file as a DB; other XML files fall through
                    // to the second pass.
                    if (genDb.LoadDB(doc, fileName))
                    {
                        try
                        {
                            API.ImportBlocks(device, fileName, folder.GetPath(genDb.Name));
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

            // Second pass: files that Block.Load accepts are imported as code blocks.
            foreach (String fileName in Directory.GetFiles(Directories.HM))
            {
                if (fileName.Contains(".xml"))
                {
                    XmlDocument doc = new XmlDocument();

                    doc.Load(fileName);

                    if (block.Load(doc, fileName))
                    {
                        // SCL blocks are skipped here because loadSCL rebuilds them from their
                        // source files.
                        if (doc.SelectSingleNode("Document/SW.CodeBlock/AttributeList/ProgrammingLanguage").InnerText != "SCL")
                        {
                            try
                            {
                                API.ImportBlocks(device, fileName, folder.GetPath(block.BlockInterface.BlockName));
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
        }

        /// <summary>
        /// Every file in the Scl subfolder is added as a source under a name taken from its first
        /// line, and blocks are generated once after all of them are added.
        /// </summary>
        static private void loadSCL(String device)
        {
            foreach (String fileName in Directory.GetFiles(Directories.HM + @"\Scl"))
            {

                string name;

                using (StreamReader sr = new StreamReader(fileName))
                {
                    // The name is the text between the first pair of double quotes, so a first
                    // line FUNCTION_BLOCK "HM_Main" yields HM_Main.
                    name = sr.ReadLine().Split('"')[1];
                }

                API.AddSourceFile(device, name, fileName);
            }
            // A single generation call covers all the sources added above.
            API.GernerateBlocksFromSource(device);
        }

        /// <summary>
        /// Moves the .scl files in Directories.HM into its Scl subfolder so that loadSCL reads them
        /// there and the XML loaders never see them.
        /// </summary>
        static private void moveSCL()
        {
            foreach (String fileName in Directory.GetFiles(Directories.HM))
            {
                if (fileName.Contains(".scl") == true)
                {
                    // The last backslash-separated part is the bare file name.
                    string dest = fileName.Split('\\').Last();
                    dest = Directories.HM + @"\Scl\" + dest;

                    // Overwrite is on, so a leftover file with the same name in Scl is replaced
                    // before the original is deleted.
                    File.Copy(fileName, dest, true);

                    File.Delete(fileName);
                    
                }
            }
        }

        /// <summary>
        /// Fills IntArray in IO_ADDRESSES with the output start address of the sync section for
        /// each head module on the controller's subnets, then saves the DB.
        /// </summary>
        static private void configureIOAddresses(
            Controller type,
            String device)
        {
            TIA.DataBlock hmIODB = (ConfigureSoftware.GetDB("IO_ADDRESSES"));

            // The value is the head-module count minus one, for example "2" when HMDevices holds
            // three devices.
            hmIODB.SetArrayLength("IntArray", (HMDevices.Count - 1).ToString());

            List<String> devSubnets = API.Devices.GetSubnet(device);

            // Master and standby read different sync sections of the same head modules.
            String section = "MASTER_SYNC_BLOCK";

            if (type == Controller.Standby)
            {
                section = "STANDBY_SYNC_BLOCK";
            }

            // Shared across the subnets so that entries from later subnets follow those already
            // written.
            int index = 0;
            foreach (string subnet in devSubnets)
            {
                // Each subnet of the controller is scanned in its own call; the index goes on.
                gsdHMSelector(subnet, hmIODB, section, iOAddressChange, ref index); 
            }

            // Written to the Test folder under Directories.XML, named after the DB.
            hmIODB.Save(Directories.XML + @"\Test\" + hmIODB.Name + ".xml");
        }

        /// <summary>
        /// Same pattern as configureIOAddresses, but it fills ALARM_AREAS from the master or
        /// standby alarm section.
        /// </summary>
        static private void configureAlarms(
            String device,
            Controller type)
        {
            TIA.DataBlock alarmDB = (ConfigureSoftware.GetDB("ALARM_AREAS"));

            // The same count-minus-one length, for example "2" for three head modules.
            alarmDB.SetArrayLength("ALARM_AREAS", (HMDevices.Count - 1).ToString());

            List<String> devSubnets = API.Devices.GetSubnet(device);

            String section = "MASTER_ALARM";

            if (type == Controller.Standby)
            {
                section = "STANDBY_ALARM";
            }

            int index = 0;
            foreach (string subnet in devSubnets)
            {
                gsdHMSelector(subnet, alarmDB, section, AlarmAreasDBchange, ref index);
            }

            // Saved beside IO_ADDRESSES in the Test folder.
            alarmDB.Save(Directories.XML + @"\Test\" + alarmDB.Name + ".xml");
        }

        //generalized function for looping through HMs 
        static private void gsdHMSelector
            (String subnetName,
            TIA.DataBlock DB,
            String section,
            Func<TIA.DataBlock, string, int, string, int> DBsetter,
            ref int i)
        {
            // For one subnet, calls DBsetter for each device whose PROFINET name equals a head
            // module's, and stores the returned index back into i. When the subnet name is not in
            // the subnets field, nothing is written and i is unchanged.
            Dictionary<String, String> devProfiNamePairs = new Dictionary<String, String>();

            Dictionary<String, String> HMProfiNamePairs = new Dictionary<String, String>();
            
            // i is the caller's next free index; each setter returns the one after it.

            if (subnets.Find(x => x.Name == subnetName) != null)
            {
                // Uses the snapshot from GetControllerNetworkInfo, not a fresh query.
                TIA.Subnets subnet = subnets.Find(x => x.Name == subnetName);

                foreach (String dev in HMDevices)
                {
                    HMProfiNamePairs.Add(dev, (string)API.Devices.GetProfinetName(dev));
                }

                foreach (String dev in subnet.Devices)
                {
                    devProfiNamePairs.Add(dev, (string)API.Devices.GetProfinetName(dev));
                }

                // The outer loop follows HMDevices order, so array entries within one subnet come
                // out in head-module order, not subnet order. Example: HMDevices A, B and a subnet
                // listing B, A give A at index 0 and B at index 1.
                foreach (String HM in HMDevices)
                {
                    string HMProfiName;

                    HMProfiNamePairs.TryGetValue(HM, out HMProfiName);

                    foreach (String dev in subnet.Devices)
                    {
                        string devProfiName;

                        devProfiNamePairs.TryGetValue(dev, out devProfiName);

                        // Two devices with the same PROFINET name both match, and each takes its
                        // own index.
                        if (devProfiName == HMProfiName)
                        {
                            i = DBsetter(DB, section, i, dev);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one ALARM_AREAS element from the input start of the given section, with the
        /// device number and a fixed LENGTH of 2, and returns the next free index.
        /// </summary>
        static private int AlarmAreasDBchange(TIA.DataBlock DB, String block, int index, String device)
        {
            DB.ArraySetPoint("ALARM_AREAS", index.ToString(), "I_ADDRESS", API.Devices.GetAddressSpace(device, block, AddressType.input).StartAdress.ToString());
            DB.ArraySetPoint("ALARM_AREAS", index.ToString(), "DEVICE_NUMBER", API.Devices.GetDeviceNumber(device).ToString());
            DB.ArraySetPoint("ALARM_AREAS", index.ToString(), "LENGTH", "2");
            index++;
            return index;
        }

        /// <summary>
        /// Writes the output start address of the given section into IntArray at index and returns
        /// index + 1.
        /// </summary>
        static private int iOAddressChange(TIA.DataBlock DB, String block, int index, String device)
        {
            DB.ArraySetPoint("IntArray", index.ToString(), API.Devices.GetAddressSpace(device, block, AddressType.output).StartAdress.ToString());
            index++;
            return index;
        }

        /// <summary>
        /// Deletes only the files in User and User\Scl, not the folders; both folders must exist,
        /// or Directory.GetFiles throws DirectoryNotFoundException.
        /// </summary>
        static private void deleteUserFiles()
        {
            foreach (string fileName in Directory.GetFiles(Directories.HM + @"\User"))
            {
                File.Delete(fileName);
            }

            foreach (string fileName in Directory.GetFiles(Directories.HM + @"\User\Scl"))
            {
                File.Delete(fileName);
            }
        }
    }
}
