/*
 * Wizard page that only shows the transfer area layout picture, which is loaded after
 * InitializeComponent creates the Image control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for SharedIOs8.xaml
    /// </summary>
    public partial class SharedIOs8 : Page
    {
        public SharedIOs8()
        {
            InitializeComponent();

            Image.Source = new BitmapImage(new Uri("\\HardWareSetupImages\\XferAreaLayout1.PNG", System.UriKind.Relative));
        }
    }
}
