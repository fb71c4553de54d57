/*
 * Wizard page that only shows the clock setup picture, which is loaded after InitializeComponent
 * creates the Image control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs20.xaml
    /// </summary>
    public partial class SharedIOs20 : Page
    {
        public SharedIOs20()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/Clock.PNG", System.UriKind.Relative));
        }
    }
}
