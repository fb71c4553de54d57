/*
 * Shows the start-master image and, while the page is built, enables the wizard's Prev button by
 * reaching the WorkWindow held in the main window's WorkPage content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs14.xaml
    /// </summary>
    public partial class RedundantIOs14 : Page
    {
        public RedundantIOs14()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri("/HardwareSetupImages/StartMaster.PNG", UriKind.Relative));
            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Prev_Ready(true);
        }
    }
}
