/*
 * Wizard page that shows a picture and builds the standby CPU's transfer area instructions from
 * the saved CPU name, transfer start address and transfer length.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs10.xaml
    /// </summary>
    public partial class SharedIOs10 : Page
    {
        public SharedIOs10()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("\\HardwareSetupImages\\TransferAreaMS2.PNG", System.UriKind.Relative));

            // For integer values with start 100 and length 11, the text reads "MasterI <- Q100,
            // length = 5 bytes" and then "MasterQ -> I100, length = 5 bytes".
            string s = sSeg1 + UserInputData.StandbyCPUName + sSeg2 + sSeg3 + UserInputData.MSXferStart.ToString();
            // Length / 2 is the lower half of the area, and SharedIOs9 gives the master the
            // remaining bytes from start + length / 2.
            s += sSeg4 + (UserInputData.MSXferLen / 2).ToString();
            s += sSeg5 + UserInputData.MSXferStart.ToString();
            s += sSeg6 + (UserInputData.MSXferLen / 2).ToString() + sSeg7;
            
            OpenMaster.Text = s;
        }
        private const string sSeg1 = "In the device properties of the standby CPU (";
        private const string sSeg2 = "), under PROFINET interface X1 -> Operating mode -> i-device communication, set up transfer areas as follows:\n";
        private const string sSeg3 = "    MasterI <- Q";
        private const string sSeg4 = ", length = ";
        private const string sSeg5 = " bytes\n    MasterQ -> I";
        private const string sSeg6 = ", length = ";
        private const string sSeg7 = " bytes"; 
    }
}
