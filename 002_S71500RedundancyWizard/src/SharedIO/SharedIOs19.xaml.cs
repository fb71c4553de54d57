/*
 * Shows a wizard step page with two address-space screenshots, loaded by relative path into Image1
 * and Image2 at construction. There is no other logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs19.xaml
    /// </summary>
    public partial class SharedIOs19 : Page
    {
        public SharedIOs19()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\SharedIOSetAdressSpaceM.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/SharedIOSetAdressSpace.PNG", UriKind.Relative));
        }
    }
}
