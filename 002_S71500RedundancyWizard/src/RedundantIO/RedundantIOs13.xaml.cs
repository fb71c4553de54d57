using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs13.xaml
    /// </summary>
    public partial class RedundantIOs13 : Page
    {
        public RedundantIOs13()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri("/HardwareSetupImages/ImportAlarms.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri("/HardwareSetupImages/ImportAlarms2.PNG", UriKind.Relative));
        }
        /// <summary>
        /// Set on each Loaded rather than in the constructor, so the buttons are reset whenever
        /// this page is shown again.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //Disable Prev button to prevent backward movement
            //Enable Next button to move forward
            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Prev_Ready(false);
            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Next_Ready(true);
        }
    }
}
