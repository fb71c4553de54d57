/*
 * Shows a wizard step page with two fixed screenshots. They are loaded by relative path into the
 * Image and Image2 controls declared in the page markup when the page is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs14.xaml
    /// </summary>
    public partial class SharedIOs14 : Page
    {
        public SharedIOs14()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\SetIP1.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\SetIP2.PNG", UriKind.Relative));
        }
    }
}
