/*
 * Wizard page that loads two screenshots into its Image and LlamaBitesCanBeQuiteNasty controls and
 * leaves the navigation buttons untouched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs3.xaml
    /// </summary>
    public partial class SharedIOs3 : Page
    {
        public SharedIOs3()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/HM_Idevice.PNG", UriKind.Relative));
            LlamaBitesCanBeQuiteNasty.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/SharedIODeviceCount.PNG", UriKind.Relative));
        }
    }
}
