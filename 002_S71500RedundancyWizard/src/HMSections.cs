/*
 * Name tables for the transfer sections of the master and standby sides, with integer constants
 * used as indexes into the matching arrays.
 */
namespace S7_1500_Redundancy_Wizard
{
    public static class HMsections
    {
        public const int Q = 0;
        public const int I = 1;
        public const int SYNC = 2;
        public const int ALARM = 3;

        public static string[] MasterTransferSections = { "MASTER_Q_IO", "MASTER_I_IO", "MASTER_SYNC_BLOCK", "MASTER_ALARM" };
        public static string[] StandbyTransferSections = { "STANDBY_Q_IO", "STANDBY_I_IO", "STANDBY_SYNC_BLOCK", "STANDBY_ALARM" };
    };
    public static class MainSections
    {
        public const int Q = 0;
        public const int I = 1;

        /// <summary>
        /// Index Q (0) and I (1) select entries here; the master table holds standby names and the
        /// standby table holds master names.
        /// </summary>
        public static string[] MasterTransferSections = { "STANDBYQ", "STANDBYI" };
        public static string[] StandbyTransferSections = { "MASTERQ", "MASTERI" };
    };
}
