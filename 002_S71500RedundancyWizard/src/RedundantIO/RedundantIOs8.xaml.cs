/*
 * Shows two images on adding remote IO. Each image is scaled with Stretch.Uniform, so it fits its
 * control while keeping its aspect ratio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs8.xaml
    /// </summary>
    public partial class RedundantIOs8 : Page
    {
        public RedundantIOs8()
        {
            InitializeComponent();
            RemoteIO1.Source = new BitmapImage(new Uri("/HardwareSetupImages/Add Remote IO.PNG", UriKind.Relative));
            RemoteIO1.Stretch = Stretch.Uniform;
            RemoteIO2.Source = new BitmapImage(new Uri("/HardwareSetupImages/Add Remote IO2.PNG", UriKind.Relative));
            RemoteIO2.Stretch = Stretch.Uniform;
        }
    }
}
