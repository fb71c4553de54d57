/*
 * Shows a wizard step page whose three image controls are filled with three screenshots, loaded by
 * relative path at construction. The page has no other logic, and its text comes from its markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs15.xaml
    /// </summary>
    public partial class SharedIOs15 : Page
    {
        public SharedIOs15()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\MSController1.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\MSController2.PNG", UriKind.Relative));
            Image3.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\MSController3.PNG", UriKind.Relative));
        }
    }
}
