/*
 * Shows the GSD export image and builds instruction text from the master and standby CPU names
 * held in UserInputData.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs11.xaml
    /// </summary>
    public partial class SharedIOs11 : Page
    {
        const string sSeg1 = "Scroll Down and export the GSD file.\nLeave the CPU name, add a '-' and any descriptor you want to the file.\nDo this for both master (";
        const string sSeg2 = ") and standby (";
        const string sSeg3 = ") PLCs."; 
        public SharedIOs11()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ExportPLCGSD.PNG", UriKind.Relative));
            // Names are read once, when the page is constructed; e.g. master PLC1 and standby PLC2
            // end the text with "master (PLC1) and standby (PLC2) PLCs."
            Label.Text = sSeg1 + UserInputData.MasterCPUName + sSeg2 + UserInputData.StandbyCPUName + sSeg3;
        }
    }
}
