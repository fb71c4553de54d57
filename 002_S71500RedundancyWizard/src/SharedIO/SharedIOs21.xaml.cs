/*
 * Wizard page that only shows the shared PROFIBUS network picture, which is loaded after
 * InitializeComponent creates the Image control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs21.xaml
    /// </summary>
    public partial class SharedIOs21 : Page
    {
        public SharedIOs21()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/PBNetShared.PNG", System.UriKind.Relative));
        }
    }
}
