/*
 * Builds the master CPU's setup text for its Standby transfer areas, which use the second half of
 * the user's transfer range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs6.xaml
    /// </summary>
    public partial class RedundantIOs6 : Page
    {
        
        private const string sSeg1 = "In the device properties of the master CPU (";
        private const string sSeg2 = "), under PROFINET interface X1 -> Operating mode -> i-device communication, set up transfer areas as follows:\n";
        private const string sSeg3 = "    StandbyI controller I";
        private const string sSeg8 = " <- idevice Q";
        private const string sSeg4 = ", length = ";
        private const string sSeg5 = " bytes\n    StandbyQ controller Q";
        private const string sSeg9 = " -> idevice I";
        private const string sSeg6 = ", length = ";
        private const string sSeg7 = " bytes";

        public RedundantIOs6()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/TransferAreaMS3.PNG", UriKind.Relative));
            // The offset skips the first half, and integer division rounds that half down; for
            // example, start 100 and length 101 give offset 150.
            String XferOffset = (UserInputData.MSXferStart + (UserInputData.MSXferLen / 2)).ToString();
            // The length takes the remainder, so an odd byte goes to this half; length 101 gives
            // 101 - 50 = 51, covering bytes 150..200.
            String XferLen = (UserInputData.MSXferLen - (UserInputData.MSXferLen / 2)).ToString();
            String str = sSeg1 + UserInputData.MasterCPUName + sSeg2;
            str += sSeg3 + XferOffset + sSeg8 + XferOffset +", length = " + XferLen;
            str += sSeg5 + XferOffset + sSeg9 + XferOffset + ", length = " + XferLen + sSeg7;
            OpenMaster.Text = str;
        }
    }
}
