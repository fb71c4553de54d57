/*
 * Wizard page that shows two alarm-import screenshots and, each time it loads, disables the host
 * WorkWindow's Prev button and enables Next.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs24.xaml
    /// </summary>
    public partial class SharedIOs24 : Page
    {
        public SharedIOs24()
        {

            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ImportAlarms.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ImportAlarms2.PNG", UriKind.Relative));

        }
        /// <summary>
        /// Runs on every load, not just at construction, so returning to this page resets both
        /// buttons; the casts throw if the main window's WorkPage content is not a WorkWindow.
        /// </summary>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow MW = (MainWindow)Application.Current.MainWindow;
            WorkWindow WW = (WorkWindow)MW.WorkPage.Content;
            WW.Prev_Ready(false);
            WW.Next_Ready(true);
        }
    }
}
