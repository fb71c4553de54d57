/*
 * Scans the devices of one CPU side of a redundant pair and fills the shared UserInputData with
 * address ranges, transfer offsets, device numbers and PROFIBUS I/O, adding every conflict it
 * finds to ConfigureSharedIO.Errors. GetProjectData makes two passes. The first merges each
 * device's I/O ranges into two spans and checks them against MSXferStart, but only records number
 * and address spaces for a GSD device named after either CPU. The second checks the I-device
 * transfer areas of both CPUs against the expected offsets and keeps the lowest start per
 * direction. Numbers pass in and out of UserInputData as strings, so they must parse as integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace  S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Holds no state of its own; every method reads the project through the passed API and writes
    /// only to UserInputData, ConfigureSharedIO.Errors or its return value.
    /// </summary>
    public static class ProjectData
    {
        /// <summary>
        /// Collects what's needed to fill User Input Data about the Project
        /// </summary>
        public static void GetProjectData(List<string> Devices, Controller type, TIA.Openess API)
        {
            // These are running spans over all devices that are not skipped: device inputs widen
            // addressSpaceMasterQ and device outputs widen addressSpaceStandbyI. Their starting
            // bounds come from the AddressSpace constructor.
            TIA.AddressSpace addressSpaceMasterQ = new TIA.AddressSpace();
            TIA.AddressSpace addressSpaceStandbyI = new TIA.AddressSpace();

            // int.Parse throws FormatException if any of these four fields is not an integer. A
            // negative value means not yet set, and the second pass replaces it with the first
            // transfer-area start it finds.
            int maxMasterI = int.Parse(UserInputData.MasterInTransfer);
            int maxMasterQ = int.Parse(UserInputData.MasterOutTransfer);
            int maxStandbyI = int.Parse(UserInputData.StandbyInTransfer);
            int maxStandbyQ = int.Parse(UserInputData.StandbyOutTransfer);


            string transferNameQ = HMsections.MasterTransferSections[(int)TransferDir.Q];
            string transferNameI = HMsections.MasterTransferSections[(int)TransferDir.I];
            if (type == Controller.Standby)
            {
                transferNameQ = HMsections.StandbyTransferSections[(int)TransferDir.Q];
                transferNameI = HMsections.StandbyTransferSections[(int)TransferDir.I];
            }

            // First pass: per device, either record a matching GSD CPU and skip it, or merge its
            // transfer-module or whole-device ranges into the two spans.
            foreach (string device in Devices)
            {
                TIA.AddressSpace addressSpaceQ = new TIA.AddressSpace();
                TIA.AddressSpace addressSpaceI = new TIA.AddressSpace();

                // Read address space from GSD projects:
                if (API.Devices.GetSubtype(device) != null && API.Devices.GetSubtype(device).Contains("GSD"))
                {
                    // Keeps the text between the first '_' and the following '-', e.g. "a_CPU1-b"
                    // gives "CPU1". A config name without '_' is taken whole up to its first '-'.
                    string Name = API.Devices.GetConfigName(device);
                    // With several '_' only the part between the first and second survives, e.g.
                    // "x_CPU1_y-z" gives "CPU1".
                    Name = Name.Split('_')[Name.Contains("_") ? 1 : 0];
                    Name = Name.Split('-')[0];

                    // The match against either CPU name ignores case. A GSD device matching
                    // neither name falls through to the generic address handling below.
                    if (Name.ToLower() == UserInputData.MasterCPUName.ToLower() ||
                        Name.ToLower() == UserInputData.StandbyCPUName.ToLower())
                    {
                        // Which fields are written depends on the type argument, not on which name
                        // matched. A Master run fills StandbyNumber and the GSDMaster fields, and
                        // a Standby run fills MasterNumber and the GSDStandby fields.
                        if (type == Controller.Master)
                        {
                            UserInputData.StandbyNumber = API.Devices.GetDeviceNumber(device).ToString();//save the standby device number so we can know the standby interface address later
                            UserInputData.GSDMasterI = API.Devices.GetAddressSpace(device, TIA.AddressType.input);
                            UserInputData.GSDMasterQ = API.Devices.GetAddressSpace(device, TIA.AddressType.output);
                        }
                        else
                        if (type == Controller.Standby)
                        {
                            UserInputData.MasterNumber = API.Devices.GetDeviceNumber(device).ToString();//save the master device number so we can know the master interface address later
                            UserInputData.GSDStandbyQ = API.Devices.GetAddressSpace(device, TIA.AddressType.output);
                            UserInputData.GSDStandbyI = API.Devices.GetAddressSpace(device, TIA.AddressType.input);

                        }
                        // Skips the overlap checks and span merging, so a matched GSD CPU never
                        // widens the spans or raises IOXferOverlap.
                        continue;
                    }
                }

                //Find out address space for dual first CPUs that may be
                // otherwise used in other transfer areas
                if (API.Devices.GetModuleNames(device).Find(x => x.ToLower().Contains(transferNameQ.ToLower())) != null) //module used for M/S
                {
                    // This branch is chosen only when a module name contains the Q-direction
                    // transfer name (case-insensitive substring). The I-direction module is then
                    // read in the same branch, giving four reads: output and input of each.
                    addressSpaceQ = API.Devices.GetAddressSpace(device, transferNameQ, TIA.AddressType.output);
                    // An end at or past MSXferStart counts as overlapping the master/standby
                    // transfer area. The error is recorded and the scan goes on, so one device can
                    // add up to four errors here. err.error is not set for this error type.
                    if (addressSpaceQ.EndAdress >= UserInputData.MSXferStart)
                    {
                        Error err = new Error();
                        err.TypeofError = ErrorType.IOXferOverlap;
                        string profiName = API.Devices.GetProfinetName(device).ToString();
                        // The message prints EndAdress - 1, e.g. an end of 128 appears as Q127.
                        // The Local_IO messages below print EndAdress unchanged.
                        err.device = string.Format("Module {0}.{1} address Q{2} overlapping M/S transfer start at {3}", profiName, transferNameQ, addressSpaceQ.EndAdress - 1, UserInputData.MSXferStart);
                        ConfigureSharedIO.Errors.Add(err);

                    }
                    // Outputs widen the standby input span: the end only grows and the start only
                    // shrinks. The result is the hull of the initial bounds and all ranges seen,
                    // gaps included. For example, after outputs 10–20 and 40–50 the end is at
                    // least 50.
                    if (addressSpaceQ.EndAdress > addressSpaceStandbyI.EndAdress)
                        addressSpaceStandbyI.EndAdress = addressSpaceQ.EndAdress;
                    if (addressSpaceQ.StartAdress < addressSpaceStandbyI.StartAdress)
                        addressSpaceStandbyI.StartAdress = addressSpaceQ.StartAdress;

                    addressSpaceI = API.Devices.GetAddressSpace(device, transferNameQ, TIA.AddressType.input);
                    if (addressSpaceI.EndAdress >= UserInputData.MSXferStart)
                    {
                        Error err = new Error();
                        err.TypeofError = ErrorType.IOXferOverlap;
                        string profiName = API.Devices.GetProfinetName(device).ToString();
                        err.device = string.Format("Module {0}.{1} address I{2} overlapping M/S transfer start at {3}", profiName, transferNameQ, addressSpaceI.EndAdress - 1, UserInputData.MSXferStart);
                        ConfigureSharedIO.Errors.Add(err);

                    }

                    // Inputs widen the master output span in the same way.
                    if (addressSpaceI.EndAdress > addressSpaceMasterQ.EndAdress)
                        addressSpaceMasterQ.EndAdress = addressSpaceI.EndAdress;
                    if (addressSpaceI.StartAdress < addressSpaceMasterQ.StartAdress)
                        addressSpaceMasterQ.StartAdress = addressSpaceI.StartAdress;

                    // The second half reads the I-direction transfer module and feeds the same two
                    // spans with the same rules.
                    addressSpaceQ = API.Devices.GetAddressSpace(device, transferNameI, TIA.AddressType.output);
                    if (addressSpaceQ.EndAdress >= UserInputData.MSXferStart)
                    {
                        Error err = new Error();
                        err.TypeofError = ErrorType.IOXferOverlap;
                        string profiName = API.Devices.GetProfinetName(device).ToString();
                        err.device = string.Format("Module {0}.{1} address Q{2} overlapping M/S transfer start at {3}", profiName, transferNameI, addressSpaceQ.EndAdress - 1, UserInputData.MSXferStart);
                        ConfigureSharedIO.Errors.Add(err);

                    }
                    if (addressSpaceQ.EndAdress > addressSpaceStandbyI.EndAdress)
                        addressSpaceStandbyI.EndAdress = addressSpaceQ.EndAdress;
                    if (addressSpaceQ.StartAdress < addressSpaceStandbyI.StartAdress)
                        addressSpaceStandbyI.StartAdress = addressSpaceQ.StartAdress;

                    addressSpaceI = API.Devices.GetAddressSpace(device, transferNameI, TIA.AddressType.input);
                    if (addressSpaceI.EndAdress >= UserInputData.MSXferStart)
                    {
                        Error err = new Error();
                        err.TypeofError = ErrorType.IOXferOverlap;
                        string profiName = API.Devices.GetProfinetName(device).ToString();
                        err.device = string.Format("Module {0}.{1} address I{2} overlapping M/S transfer start at {3}", profiName, transferNameI, addressSpaceI.EndAdress - 1, UserInputData.MSXferStart);
                        ConfigureSharedIO.Errors.Add(err);
                    }
                    if (addressSpaceI.EndAdress > addressSpaceMasterQ.EndAdress)
                        addressSpaceMasterQ.EndAdress = addressSpaceI.EndAdress;
                    if (addressSpaceI.StartAdress < addressSpaceMasterQ.StartAdress)
                        addressSpaceMasterQ.StartAdress = addressSpaceI.StartAdress;

                }
                else //other type of module
                {
                    // A device without a transfer module contributes its whole output and input
                    // ranges.
                    addressSpaceQ = API.Devices.GetAddressSpace(device, TIA.AddressType.output);
                    if (addressSpaceQ.EndAdress >= UserInputData.MSXferStart)
                    {
                        Error err = new Error();
                        err.TypeofError = ErrorType.IOXferOverlap;
                        // Prefers the controller name. A reply of "not a controller" in any letter
                        // case makes it fall back to the PROFINET name.
                        string profiName = API.GetControllerName(device);
                        if (profiName.Equals("not a controller", StringComparison.CurrentCultureIgnoreCase))
                        {
                            profiName = API.Devices.GetProfinetName(device).ToString();
                        }
                        err.device = string.Format("Module {0}.Local_IO address Q{1} overlapping M/S transfer start at {2}", profiName, addressSpaceQ.EndAdress , UserInputData.MSXferStart);
                        ConfigureSharedIO.Errors.Add(err);

                    }
                    if (addressSpaceQ.EndAdress > addressSpaceStandbyI.EndAdress)
                        addressSpaceStandbyI.EndAdress = addressSpaceQ.EndAdress;
                    if (addressSpaceQ.StartAdress < addressSpaceStandbyI.StartAdress)
                        addressSpaceStandbyI.StartAdress = addressSpaceQ.StartAdress;

                    addressSpaceI = API.Devices.GetAddressSpace(device, TIA.AddressType.input);
                    if (addressSpaceI.EndAdress >= UserInputData.MSXferStart)
                    {
                        Error err = new Error();
                        err.TypeofError = ErrorType.IOXferOverlap;
                        string profiName = API.GetControllerName(device);
                        if (profiName.Equals("not a controller", StringComparison.CurrentCultureIgnoreCase))
                        {
                            profiName = API.Devices.GetProfinetName(device).ToString();
                        }
                        err.device = string.Format("Module {0}.Local_IO address I{1} overlapping M/S transfer start at {2}", profiName, addressSpaceI.EndAdress, UserInputData.MSXferStart);
                        ConfigureSharedIO.Errors.Add(err);
                    }
                    if (addressSpaceI.EndAdress > addressSpaceMasterQ.EndAdress)
                        addressSpaceMasterQ.EndAdress = addressSpaceI.EndAdress;
                    if (addressSpaceI.StartAdress < addressSpaceMasterQ.StartAdress)
                        addressSpaceMasterQ.StartAdress = addressSpaceI.StartAdress;
                }

            }
            // An end of 0 or below becomes 1, so LastI and LastQ are never set to zero or a
            // negative value from here.
            if (addressSpaceMasterQ.EndAdress <= 0)
                addressSpaceMasterQ.EndAdress = 1;
            if (addressSpaceStandbyI.EndAdress <= 0)
                addressSpaceStandbyI.EndAdress = 1;

            // LastI and LastQ only ever grow. For example, LastI "10" with a span end of 24
            // becomes "24", while an end of 8 leaves "10". int.Parse throws if the stored text is
            // not an integer.
            if (int.Parse(UserInputData.LastI) < addressSpaceMasterQ.EndAdress)
                UserInputData.LastI = addressSpaceMasterQ.EndAdress.ToString();
            if (int.Parse(UserInputData.LastQ) < addressSpaceStandbyI.EndAdress)
                UserInputData.LastQ = addressSpaceStandbyI.EndAdress.ToString();

            // Second pass, which does not use type: finds each CPU by exact, case-sensitive
            // controller name, checks its I-device transfer areas and narrows the four max values.
            foreach (string device in Devices)
            {
                //
                // check I direction addressing on local databases configured by M/S
                //
                if (UserInputData.MasterCPUName == API.GetControllerName(device))
                {
                    // The area name is matched ignoring case. Find gives the first entry and
                    // FindLast the last; with a single entry both starts are equal. In the message
                    // the first is credited to the master CPU and the last to the standby.
                    if (API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.Q].ToLower()) != null)
                    {
                        int checkStartAdr = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.Q].ToLower()).StartAdress;
                        // A negative value means unset; otherwise the smaller start wins, so the
                        // variable ends up holding the lowest start seen. For example, -1 then 132
                        // gives 132, and a later 100 gives 100.
                        if (maxMasterI < 0 || checkStartAdr < maxMasterI)
                        {
                            maxMasterI = checkStartAdr;
                        }

                        // The last matching entry feeds maxStandbyQ, while the first fed
                        // maxMasterI.
                        int checkEndSAdr = API.Devices.GetIDeviceSpace(device).FindLast(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.Q].ToLower()).StartAdress;
                        if (maxStandbyQ < 0 || checkEndSAdr < maxStandbyQ)
                        {
                            maxStandbyQ = checkEndSAdr;
                        }
                        // Stores the first matching entry.
                        UserInputData.DEVStandbyQ = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.Q].ToLower());
                        // The area is misconfigured when the first and last starts differ or the
                        // start is not MSXferStart + MSXferLen / 2, using integer division. For
                        // example, start 100 with length 64 expects 132, and length 65 also
                        // expects 132.
                        if (checkStartAdr != checkEndSAdr || checkStartAdr != (UserInputData.MSXferStart + (UserInputData.MSXferLen / 2)))
                        {
                            Error err = new Error();
                            // Only the MSXferMisconfig errors in this method set err.error.
                            err.error = true;
                            err.TypeofError = ErrorType.MSXferMisconfig;
                            err.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n Should be at offset {1} in both CPUs, project configured for {2} in {3} and {4} in {5}.", MainSections.MasterTransferSections[(int)TransferDir.Q], UserInputData.MSXferStart + (UserInputData.MSXferLen / 2), checkStartAdr, UserInputData.MasterCPUName, checkEndSAdr, UserInputData.StandbyCPUName);
                            ConfigureSharedIO.Errors.Add(err);
                        }

                    }
                    // The I-direction master area gets the same checks. Its first entry feeds
                    // maxMasterQ and its last feeds maxStandbyI, and the first is stored as
                    // DEVStandbyI.
                    if (API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.I].ToLower()) != null)
                    {
                        int checkStartAdr = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.I].ToLower()).StartAdress;
                        if (maxMasterQ < 0 || checkStartAdr < maxMasterQ)
                        {
                            maxMasterQ = checkStartAdr;
                        }


                        int checkEndSAdr = API.Devices.GetIDeviceSpace(device).FindLast(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.I].ToLower()).StartAdress;
                        if (maxStandbyI < 0 || checkEndSAdr < maxStandbyI)
                        {
                            maxStandbyI = checkEndSAdr;
                        }

                        UserInputData.DEVStandbyI = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.MasterTransferSections[(int)TransferDir.I].ToLower());
                        if (checkStartAdr != checkEndSAdr || checkStartAdr != (UserInputData.MSXferStart + (UserInputData.MSXferLen / 2)))
                        {
                            Error err = new Error();
                            err.error = true;
                            err.TypeofError = ErrorType.MSXferMisconfig;
                            err.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n Should be at offset {1} in both CPUs, project configured for {2} in {3} and {4} in {5}.", MainSections.MasterTransferSections[(int)TransferDir.I], UserInputData.MSXferStart + (UserInputData.MSXferLen / 2), checkStartAdr, UserInputData.MasterCPUName, checkEndSAdr, UserInputData.StandbyCPUName);
                            ConfigureSharedIO.Errors.Add(err);                        
                        }

                    }
                }

                //
                //check Q direction addressing on local databases configured by M/S
                //
                if (UserInputData.StandbyCPUName == API.GetControllerName(device))
                {
                    // Standby CPU areas must start at MSXferStart itself, not at the half-length
                    // offset. Here FindLast feeds the master-side value and Find the standby-side
                    // one, and the message credits the last entry to the standby CPU.
                    if (API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.Q].ToLower()) != null)
                    {
                        int checkEndMAdr = API.Devices.GetIDeviceSpace(device).FindLast(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.Q].ToLower()).StartAdress;
                        if (maxMasterQ < 0 || checkEndMAdr < maxMasterQ)
                        {
                            maxMasterQ = checkEndMAdr;
                        }


                        int checkStartAdr = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.Q].ToLower()).StartAdress;
                        if (maxStandbyI < 0 || checkStartAdr < maxStandbyI)
                        {
                            maxStandbyI = checkStartAdr;
                        }
                        // The entry is read from the standby CPU's Q area but stored in the
                        // master-side field DEVMasterQ.
                        UserInputData.DEVMasterQ = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.Q].ToLower());
                        // For example, MSXferStart 100 requires both entries to start at 100.
                        if (checkEndMAdr != checkStartAdr || checkEndMAdr != UserInputData.MSXferStart)
                        {
                            Error err = new Error();
                            err.error = true;
                            err.TypeofError = ErrorType.MSXferMisconfig;
                            err.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n Should be at offset {1} in both CPUs, project configured for {2} in {3} and {4} in {5}.", MainSections.StandbyTransferSections[(int)TransferDir.Q], UserInputData.MSXferStart, checkEndMAdr, UserInputData.StandbyCPUName, checkStartAdr, UserInputData.MasterCPUName);
                            ConfigureSharedIO.Errors.Add(err);

                        }
                    }


                    // The I-direction standby area works the same way: its last entry feeds
                    // maxMasterI and its first feeds maxStandbyQ, and the first is stored as
                    // DEVMasterI.
                    if (API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.I].ToLower()) != null)
                    {
                        int checkEndMAdr = API.Devices.GetIDeviceSpace(device).FindLast(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.I].ToLower()).StartAdress;
                        if (maxMasterI < 0 || checkEndMAdr < maxMasterI)
                        {
                            maxMasterI = checkEndMAdr;
                        }

                        int checkStartAdr = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.I].ToLower()).StartAdress;
                        if (maxStandbyQ < 0 || checkStartAdr < maxStandbyQ)
                        {
                            maxStandbyQ = checkStartAdr;
                        }
                        UserInputData.DEVMasterI = API.Devices.GetIDeviceSpace(device).Find(x => x.Name.ToLower() == MainSections.StandbyTransferSections[(int)TransferDir.I].ToLower());
                        if (checkEndMAdr != checkStartAdr || checkEndMAdr != UserInputData.MSXferStart)
                        {
                            Error err = new Error();
                            err.error = true;
                            err.TypeofError = ErrorType.MSXferMisconfig;
                            err.device = string.Format("Master / Standby transfer area {0} not configured as instructed by wizard.\n Should be at offset {1} in both CPUs, project configured for {2} in {3} and {4} in {5}.", MainSections.StandbyTransferSections[(int)TransferDir.I], UserInputData.MSXferStart, checkEndMAdr, UserInputData.StandbyCPUName, checkStartAdr, UserInputData.MasterCPUName);
                            ConfigureSharedIO.Errors.Add(err);
                        }

                    }
                }

            }
            // All four are written back even if unchanged, so a value that stayed negative because
            // no area was found is stored as negative text.
            UserInputData.MasterInTransfer = maxMasterI.ToString();
            UserInputData.StandbyOutTransfer = maxStandbyQ.ToString();

            UserInputData.MasterOutTransfer = maxMasterQ.ToString();
            UserInputData.StandbyInTransfer = maxStandbyI.ToString();
        }
        /// <summary>
        /// Collects what's needed to fill User Input Data about the Profibus I/O
        /// </summary>
        /// <param name="Devices">List of devices in Project</param>
        /// <param name="type">Controller Type Master or Standby</param>
        public static void GetProfibusData(List<string> Devices, Controller type, TIA.Openess API)
        {
            // Entries are appended and nothing here clears MasterProfibus or StandbyProfibus, so a
            // repeated call adds the same devices again.
            foreach (string device in Devices)
            {
                // A null PROFIBUS I/O name marks a device without PROFIBUS I/O, and such devices
                // are ignored.
                if (API.Devices.GetProfibusIOName(device) != null)
                {
                    ProfibusIO piob = new ProfibusIO();
                    piob.Name = API.Devices.GetProfibusIOName(device);
                    piob.Address = API.Devices.GetProfiAddress(device);
                    // An entry is kept only if its name contains the chosen CPU's name as a
                    // case-sensitive substring; all other devices are dropped.
                    if (type == Controller.Master)
                    {
                        if (piob.Name.Contains(UserInputData.MasterCPUName))
                            UserInputData.MasterProfibus.Add(piob);
                    }
                    else
                    {
                        if (piob.Name.Contains(UserInputData.StandbyCPUName))
                            UserInputData.StandbyProfibus.Add(piob);
                    }
                }


            }
        }
        /// <summary>
        /// Counts the number of Profinet networks / subnets. This is relevant if you need to configure for 
        /// cross redundancy networks
        /// </summary>
        /// <param name="subnets">list of subnets</param>
        public static int ProfinetNetworkCount(List<TIA.Subnets> subnets, TIA.Openess API)
        {
            // Counts PROFINET subnets with at least one device whose input or output start is
            // above -1. Other network types and subnets without such a device add nothing, and an
            // empty list gives 0.
            int networks = 0;
            foreach (TIA.Subnets subnet in subnets)
            {
                if (subnet.Type == TIA.NetworkType.Profinet)
                {
                    foreach (string device in subnet.Devices)
                    {
                        TIA.AddressSpace addressSpaceI = API.Devices.GetAddressSpace(device, TIA.AddressType.input);
                        TIA.AddressSpace addressSpaceQ = API.Devices.GetAddressSpace(device, TIA.AddressType.output);

                        if (addressSpaceI.StartAdress > -1 || addressSpaceQ.StartAdress > -1)
                        {
                            ++networks;
                            // Stops at the first addressed device, so each subnet is counted at
                            // most once.
                            break;
                        }
                    }
                }
            }
            return networks;
        }
    }
}
