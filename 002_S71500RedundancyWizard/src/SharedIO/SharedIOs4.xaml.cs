/*
 * Wizard page that only loads the GSD screenshot into its Image control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs4.xaml
    /// </summary>
    public partial class SharedIOs4 : Page
    {
        public SharedIOs4()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/GSD.PNG", UriKind.Relative));
        }
    }
}
