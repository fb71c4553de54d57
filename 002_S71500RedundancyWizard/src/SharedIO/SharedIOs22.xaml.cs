/*
 * Shows a wizard step page with two time-sync screenshots. Each is loaded by relative path and set
 * to Stretch.Fill, so it fills its control's area without keeping its aspect ratio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs22.xaml
    /// </summary>
    public partial class SharedIOs22 : Page
    {
        public SharedIOs22()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/TimeSyncShM.PNG", UriKind.Relative));
            Image1.Stretch = Stretch.Fill;
            Image2.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/TimeSyncShS.PNG", UriKind.Relative));
            Image2.Stretch = Stretch.Fill;
        }
    }
}
