/*
 * Wizard page that collects the master and standby CPU names. Each text box saves its name to
 * UserInputData when it loses focus. After every save, and once when the page loads, the page
 * tells the WorkWindow whether Next may be enabled, which needs both names. Pressing Return in one
 * box moves focus to the other, and that focus change runs the save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs5.xaml
    /// </summary>
    public partial class SharedIOs5 : Page
    {
        /// <summary>
        /// True only when both boxes hold text. This value is sent to WorkWindow.Next_Ready.
        /// </summary>
        public bool bReady;

        public SharedIOs5()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/DevicesNetworks.PNG", System.UriKind.RelativeOrAbsolute));

            MasterCPU.Text = UserInputData.MasterCPUName;
            SlaveCPU.Text = UserInputData.StandbyCPUName;

            // Only the empty string counts as missing, so a name made only of spaces still passes.
            bReady = !(MasterCPU.Text.Equals("") || SlaveCPU.Text.Equals(""));

            // The cast assumes the application's main window is a MainWindow whose WorkPage
            // currently holds a WorkWindow. If it does not, an InvalidCastException is thrown.
            MainWindow main = (MainWindow)System.Windows.Application.Current.MainWindow;
            WorkWindow work = (WorkWindow)main.WorkPage.Content;
            
            work.Next_Ready(bReady);
        }

        private void MasterCPU_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                SlaveCPU.Focus();
        }

        private void MasterCPU_LostFocus(object sender, RoutedEventArgs e)
        {
            // The name is stored before the check, so later pages read the value that was just
            // typed.
            UserInputData.MasterCPUName = MasterCPU.Text;

            bReady = !(MasterCPU.Text.Equals("") || SlaveCPU.Text.Equals(""));

            MainWindow main = (MainWindow)System.Windows.Application.Current.MainWindow;
            WorkWindow work = (WorkWindow)main.WorkPage.Content;

            work.Next_Ready(bReady);
        }

        private void SlaveCPU_LostFocus(object sender, RoutedEventArgs e)
        {
            // This mirrors the master handler, so the standby name is stored before readiness is
            // checked again.
            UserInputData.StandbyCPUName = SlaveCPU.Text;

            bReady = !(MasterCPU.Text.Equals("") || SlaveCPU.Text.Equals(""));

            MainWindow main = (MainWindow)System.Windows.Application.Current.MainWindow;
            WorkWindow work = (WorkWindow)main.WorkPage.Content;

            work.Next_Ready(bReady);
        }

        private void SlaveCPU_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MasterCPU.Focus();
        }
    }
}
