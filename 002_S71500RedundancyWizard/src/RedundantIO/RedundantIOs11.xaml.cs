/*
 * A page that only displays one setup image, loaded into Image from a relative resource path when
 * the page is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    public partial class RedundantIOs11 : Page
    {
        public RedundantIOs11()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/Clock.PNG", UriKind.Relative));
        }
    }
}
