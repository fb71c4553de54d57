/*
 * Builds a wizard page that tells the user how to set the iDevice transfer-area addresses on both
 * GSD objects and then download the project to both CPUs. The transfer area, starting at
 * UserInputData.MSXferStart and MSXferLen long, is split in half. The first half is the range
 * shown for the master's areas and the second half for the standby's. All text is built once at
 * construction, so it reflects the user input as it was when the page was created.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs16.xaml
    /// </summary>
    public partial class SharedIOs16 : Page
    {
        private const string sSeg1M = "Select the standby GSD object in the device view, and pull open the device details pane from the left.  Set the idevice transfer area addresses as follows:\n\n    MasterI I-address = ";
        private const string sSeg1S = "Select the master GSD object in the device view, and pull open the device details pane from the left.  Set the idevice transfer area addresses as follows:\n\n    StandbyI I-address = ";
        private const string sSeg2M = "\n    MasterQ Q-address = ";
        private const string sSeg2S = "\n    StandbyQ Q-address = ";
        private const string sSeg3 = "Download the project to the master (";
        private const string sSeg4 = ") and standby (";
        private const string sSeg5 = ") CPUs.  Verify that the CPUs are not indicating any Profinet errors.  If Profinet errors occur, diagnose and correct them.";
        public SharedIOs16()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\GSDIdeviceAddr1.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\GSDIdeviceAddr2.PNG", UriKind.Relative));
            SetMAddr.Text = sSeg1M + UserInputData.MSXferStart.ToString() + ".." +
                (UserInputData.MSXferStart + UserInputData.MSXferLen / 2 - 1).ToString() + sSeg2M +
                UserInputData.MSXferStart.ToString() + ".." + (UserInputData.MSXferStart + UserInputData.MSXferLen / 2 - 1).ToString();
            // The standby range starts right after the master half and ends at Start+Len-1. With
            // Start 100 and Len 64 that is 132..163.
            SetSAddr.Text = sSeg1S + (UserInputData.MSXferStart + UserInputData.MSXferLen / 2).ToString() + ".." +
                (UserInputData.MSXferStart + UserInputData.MSXferLen - 1).ToString() + sSeg2S +
                (UserInputData.MSXferStart + UserInputData.MSXferLen / 2).ToString() + ".." + (UserInputData.MSXferStart + UserInputData.MSXferLen - 1).ToString();
            // The master and standby CPU names fill the two gaps between the three fixed segments.
            Download.Text = sSeg3 + UserInputData.MasterCPUName + sSeg4 + UserInputData.StandbyCPUName + sSeg5;
        }
    }
}
