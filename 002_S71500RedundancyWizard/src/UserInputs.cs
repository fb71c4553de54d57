/*
 * Holds the wizard's shared state in static fields so each page can read what earlier pages
 * entered. This covers setup type, file path, address ranges, CPU names, numeric settings kept as
 * strings, and Profibus module lists. Nothing here checks values; pages write and read them
 * directly. Working is a separate flag that MainWindow checks, ignoring setup changes while it is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TIA;

namespace S7_1500_Redundancy_Wizard
{
    // Utility Class which holds IO assumptions from last imported project
    public static class UserInputData
    {
        // single or redundant
        public static String SingleIO;   // Accept True of False strings
        /// <summary>
        /// Null until some page assigns it.
        /// </summary>
        public static String FilePath;

        // Range Lists
        public static List<AddressSpace> Addresses;
        public const int minDBCacheSize = 50;
        /// <summary>
        /// These AddressSpace fields, like Addresses, stay null until assigned, so readers cannot
        /// assume they are set.
        /// </summary>
        public static AddressSpace LocalQ;
        public static AddressSpace LocalI;
        public static AddressSpace GSDStandbyQ;
        public static AddressSpace GSDStandbyI;
        public static AddressSpace GSDMasterQ;
        public static AddressSpace GSDMasterI;
        public static AddressSpace DEVStandbyQ;
        public static AddressSpace DEVStandbyI;
        public static AddressSpace DEVMasterQ;
        public static AddressSpace DEVMasterI;

        // CPU Names
        public static String MasterCPUName = "";
        /// <summary>
        /// Numeric settings are kept as strings, several defaulting to "-1", so readers must parse
        /// them before doing arithmetic.
        /// </summary>
        public static String LastQ = "-1";
        public static String StandbyCPUName = "";
        public static String LastI = "-1";
        public static String LastM = "50";
        public static String StandbyNumber = "0";
        public static String MasterOutTransfer = "-1";
        public static String MasterInTransfer = "-1";
        public static String StandbyOutTransfer = "-1";
        public static String StandbyInTransfer = "-1";
        public static String MasterNumber = "0";
        public static String DBRangeBegin = "30";
        public static String DBRangeEnd = "32";
        // transfer Q/Ms into Is
        public static Boolean singleTransfer = false;

        // MasterProfibus Modules
        public static List<ProfibusIO> MasterProfibus = new List<ProfibusIO>();
        /// <summary>
        /// Both lists start empty rather than null, so modules can be added without a null check.
        /// </summary>
        public static List<ProfibusIO> StandbyProfibus = new List<ProfibusIO>();

        /// <summary>
        /// Plain integers, unlike the string settings above; both start at 1024.
        /// </summary>
        public static int MSXferStart = 1024;
        public static int MSXferLen = 1024;
    }

    // Prevents second click when inquiring about PLCs
    public static class Working
    {
        /// <summary>
        /// MainWindow ignores setup selection while this is true, so whatever sets it must clear it
        /// again or selection stays blocked.
        /// </summary>
        public static Boolean working = false;
    }
}
