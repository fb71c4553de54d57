/*
 * Wizard page that shows a picture and two instruction texts telling the user to set the master
 * and standby CPUs as IO devices without a controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs6.xaml
    /// </summary>
    public partial class SharedIOs6 : Page
    {
        public SharedIOs6()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardWareSetupImages/NotAssignedIdevice.PNG", System.UriKind.Relative));
            // With the master name PLC_1, the text starts "Open the Properties of the master
            // controller (PLC_1)." and then gives the two steps.
            MasterInstructions.Text = sSegment1 + "master" + sSegment2 + UserInputData.MasterCPUName + sSegment3;
            StandbyInstructions.Text = sSegment1 + "standby" + sSegment2 + UserInputData.StandbyCPUName + sSegment3;
        }
        private const string sSegment1 = "Open the Properties of the ";
        private const string sSegment2 = " controller (";
        private const string sSegment3 = ").\nUnder Profinet Interface->Operating mode check IO device.\nDo not assign a controller.";
            
    }
    
}
