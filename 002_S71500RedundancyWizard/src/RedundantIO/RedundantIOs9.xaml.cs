/*
 * Wizard page that only shows two fixed hardware setup pictures.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs9.xaml
    /// </summary>
    public partial class RedundantIOs9 : Page
    {
        public RedundantIOs9()
        {
            InitializeComponent();

            // InitializeComponent must run first, because RemoteIO1 and RemoteIO2 are created when
            // the XAML loads.
            RemoteIO1.Source = new BitmapImage(new Uri("/HardwareSetupImages/TimeSync.PNG", System.UriKind.Relative));
            RemoteIO2.Source = new BitmapImage(new Uri("/HardwareSetupImages/SlaveTimeSync.PNG", System.UriKind.Relative));
        }
    }
}
