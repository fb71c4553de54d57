/*
 * Builds the standby CPU's setup text for its Master transfer areas, which use the first half of
 * the user's transfer range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs7.xaml
    /// </summary>
    public partial class RedundantIOs7 : Page
    {
        private const string sSeg1 = "In the device properties of the standby CPU (";
        private const string sSeg2 = "), under PROFINET interface X1 -> Operating mode -> i-device communication, set up transfer areas as follows:\n";
        private const string sSeg3 = "    MasterI controller I";
        private const string sSeg8 = " <- idevice Q";
        private const string sSeg4 = ", length = ";
        private const string sSeg5 = " bytes\n    MasterQ controller Q";
        private const string sSeg9 = " -> idevice I";
        private const string sSeg6 = ", length = ";
        private const string sSeg7 = " bytes";

        public RedundantIOs7()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/TransferAreaMS4.PNG", UriKind.Relative));
            String XferOffset = UserInputData.MSXferStart.ToString();           //master I:  offset = user offset, length = user len/2
            // Integer division rounds down, so start 100 and length 101 give offset 100 and length
            // 50, covering bytes 100..149. Together with RedundantIOs6's 150..200, the two halves
            // fill all 101 bytes without overlap.
            String XferLen = (UserInputData.MSXferLen / 2).ToString();          //master Q:  offset = user offset, length = user len/2
            String str = sSeg1 + UserInputData.StandbyCPUName + sSeg2;
            str += sSeg3 + XferOffset + sSeg8 + XferOffset + ", length = " + XferLen;
            str += sSeg5 + XferOffset + sSeg9 + XferOffset + ", length = " + XferLen + sSeg7;
            OpenMaster.Text = str;
        }
    }
}
