/*
 * Shows two static images for importing the GSD file and has no input or navigation logic.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs12.xaml
    /// </summary>
    public partial class SharedIOs12 : Page
    {
        public SharedIOs12()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ImportGSD.png", UriKind.Relative));
            // The second image fills its own element, Image2.
            Image2.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\ImportGSD2.png", UriKind.Relative));
        }
    }
}
