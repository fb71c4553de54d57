/*
 * Shows only the transfer area layout image, loaded through a relative URI into the page's Image
 * control when the page is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs5.xaml
    /// </summary>
    public partial class RedundantIOs5 : Page
    {
        public RedundantIOs5()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri("\\HardWareSetupImages\\XferAreaLayout2.PNG", UriKind.Relative));
        }
    }
}
