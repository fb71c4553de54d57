/*
 * Code-behind for a WPF page that, after loading its XAML, shows the IOSetup.PNG hardware setup
 * picture through a relative resource URI in its Image element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for ReundantIOs2.xaml
    /// </summary>
    public partial class ReundantIOs2 : Page
    {
        public ReundantIOs2()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/IOSetup.PNG", UriKind.Relative));
        }
    }
}
