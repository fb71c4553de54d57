/*
 * Shows a wizard step page with two screenshots, loaded by relative path into Image1 and Image2
 * when the page is constructed. The page holds no further logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs17.xaml
    /// </summary>
    public partial class SharedIOs17 : Page
    {
        public SharedIOs17()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/SharedIO.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ChangedBackName.PNG", UriKind.Relative));
        }
    }
}
