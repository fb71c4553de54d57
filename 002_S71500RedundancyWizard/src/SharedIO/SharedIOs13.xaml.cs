/*
 * Shows a static image of the GSD hardware and has no input or navigation logic.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs13.xaml
    /// </summary>
    public partial class SharedIOs13 : Page
    {
        public SharedIOs13()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/GSDHardware.PNG", UriKind.Relative));
        }
    }
}
