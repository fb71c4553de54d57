/*
 * Shows a wizard step page with a single screenshot, loaded by relative path into the Image
 * control when the page is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs2.xaml
    /// </summary>
    public partial class SharedIOs2 : Page
    {
        public SharedIOs2()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/SharedHM.PNG", UriKind.Relative));
        }
    }
}
