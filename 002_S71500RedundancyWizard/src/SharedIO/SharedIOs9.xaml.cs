/*
 * Wizard page that shows a picture and builds the master CPU's transfer area instructions. It uses
 * the upper part of the area that starts at MSXferStart, while SharedIOs10 describes the lower
 * half.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs9.xaml
    /// </summary>
    public partial class SharedIOs9 : Page
    {
        public SharedIOs9()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("\\HardwareSetupImages\\TransferAreaMS1.PNG", System.UriKind.Relative));
            // For integer values with start 100 and length 11, the text reads "StandbyI <- Q105,
            // length = 6 bytes" and then "StandbyQ -> I105, length = 6 bytes".
            string s = sSeg1 + UserInputData.MasterCPUName + sSeg2 + sSeg3 + (UserInputData.MSXferStart + UserInputData.MSXferLen / 2).ToString();
            // Length minus length / 2 gives this half any odd extra byte, so with integers the two
            // pages together cover the whole length.
            s += sSeg4 + (UserInputData.MSXferLen - UserInputData.MSXferLen / 2).ToString();
            s += sSeg5 + (UserInputData.MSXferStart + UserInputData.MSXferLen / 2).ToString();
            s += sSeg6 + (UserInputData.MSXferLen - UserInputData.MSXferLen / 2).ToString() + sSeg7;

            OpenMaster.Text = s;
        }
        private const string sSeg1 = "In the device properties of the master CPU (";
        private const string sSeg2 = "), under PROFINET interface X1 -> Operating mode -> i-device communication, set up transfer areas as follows:\n";
        private const string sSeg3 = "    StandbyI <- Q";
        private const string sSeg4 = ", length = ";
        private const string sSeg5 = " bytes\n    StandbyQ -> I";
        private const string sSeg6 = ", length = ";
        private const string sSeg7 = " bytes"; 
    }
    }
