/*
 * A page that only displays two setup images, loaded from relative resource paths into RemoteIO1
 * and RemoteIO2 when the page is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    public partial class RedundantIOs10 : Page
    {
        public RedundantIOs10()
        {
            InitializeComponent();
            RemoteIO1.Source = new BitmapImage(new Uri("/HardwareSetupImages/IP Address.PNG", UriKind.Relative));
            RemoteIO2.Source = new BitmapImage(new Uri("/HardwareSetupImages/NetworkConnections.PNG", UriKind.Relative));
        }
    }
}
