/*
 * First page of the redundant-IO setup, where the user enters the master and standby CPU names.
 * Each name is written to UserInputData when its box loses focus. On load and after each edit, the
 * page checks that both names are non-empty and reports the result to the hosting WorkWindow
 * through Next_Ready, so Next appears only when both are filled in. Pressing Return moves focus
 * from master to standby to the instruction element, which also triggers the lost-focus update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// CPU Initialization. Get the CPU names and select the CPUs.
    /// </summary>
    public partial class RedundantIOs1 : Page
    {
        /// <summary>
        /// True only when both name boxes hold text; recomputed on load and on each lost focus.
        /// </summary>
        public bool bReady;

        public RedundantIOs1()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/DevicesNetworks.PNG", UriKind.RelativeOrAbsolute));
        }

        // CPU names
        private void MasterCPU_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SlaveCPU.Focus();
            }
        }

        private void MasterCPU_LostFocus(object sender, RoutedEventArgs e)
        {
            UserInputData.MasterCPUName = MasterCPU.Text;
            bReady = !MasterCPU.Text.Equals("") && !SlaveCPU.Text.Equals("");
            // Reaches the WorkWindow through the main window's WorkPage; the casts assume this
            // page is hosted there.
            MainWindow app = (MainWindow)Application.Current.MainWindow;
            WorkWindow WW = (WorkWindow)app.WorkPage.Content;
            WW.Next_Ready(bReady);
        }

        private void SlaveCPU_LostFocus(object sender, RoutedEventArgs e)
        {
            UserInputData.StandbyCPUName = SlaveCPU.Text;
            bReady = !MasterCPU.Text.Equals("") && !SlaveCPU.Text.Equals("");
            MainWindow app = (MainWindow)Application.Current.MainWindow;
            WorkWindow WW = (WorkWindow)app.WorkPage.Content;
            WW.Next_Ready(bReady);
        }
        private void SlaveCPU_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Instruction.Focus();
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            bReady = !MasterCPU.Text.Equals("") && !SlaveCPU.Text.Equals("");
            MainWindow app = (MainWindow)Application.Current.MainWindow;
            WorkWindow WW = (WorkWindow)app.WorkPage.Content;
            WW.Next_Ready(bReady);
        }
    }
}
