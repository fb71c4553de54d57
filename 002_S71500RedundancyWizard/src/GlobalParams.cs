using System;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Three roles, numbered 0 to 2 in declaration order.
    /// </summary>
    public enum Controller
    {
        Master = 0,
        Standby,
        IO,
    };

    /// <summary>
    /// Steps of the redundant-IO sequence; Error and VerifyData come after Done, so ordinal
    /// comparisons cannot treat Done as the last value.
    /// </summary>
    public enum RedundantIOState
    {
        Connect = 0,
        GetData,
        ConfigureMaster,
        ProgramMaster,
        ConfigureStandby,
        ProgramStandby,
        MasterValidate,
        StandbyValidate,
        Disconnect,
        Done,
        VerifyData,
        Error
    };




    /// <summary>
    /// Indexes the Q and I entries of the transfer section arrays.
    /// </summary>
    public enum TransferDir
    {
        Q = 0,
        I = 1
    };

    /// <summary>
    /// Steps of the shared-IO sequence, with Done as the highest value.
    /// </summary>
    public enum SharedIOState
    {
        Connect = 0,
        GetHMDevices,
        Error,
        FilterHM,
        FilterHMDone,
        ConfigureHMSoftware,
        ConfigureMaster,
        ConfigureMasterHM,
        ProgramMaster,
        ProgramStandby,
        ConfigureStandby,
        ConfigureStandbyHM,
        Disconnect,
        GetUserData,
        CheckMainControllers,
        Map,
        VerifyMaster,
        VerifyStandby,
        skip,
        skip2,
        Done
    }



    /// <summary>
    /// The trailing type numbers match the implicit ordinals, so casting an int from 0 to 14 gives
    /// the listed entry.
    /// </summary>
    public enum ErrorType
    {
        WrongTransferCount,            // type 0
        HMMasterTransferName,          // type 1
        HMStandbyTransferName,         // type 2
        HMGSDNotInMaster,              // type 3
        HMGSDNotInStandby,             // type 4
        CantFindMaster,                // type 5
        CantFindStandby,               // type 6
        CantFindMasterTransfer,        // type 7
        CantFindStandbyTransfer,       // type 8
        DB0Size,                       // type 9
        OverLoadTransfer,              // type 10
        Connection,                    // type 11
        ImportExportFail,              // type 12
        IOXferOverlap,                 // type 13
        MSXferMisconfig                // type 14

    };

    public struct ProfibusIO
    {
        public string Name;
        public Int32 Address;
    };

    /// <summary>
    /// Holds one named entry's output (Q) and input (I) address spaces side by side.
    /// </summary>
    public struct HMAddressMap
    {
        public string Name;
        public TIA.AddressSpace Q;
        public TIA.AddressSpace I;

    }


}
