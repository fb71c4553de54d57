/*
 * First shared-IO page; it only shows a static image for inserting a module and has no input or
 * navigation logic.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs1.xaml
    /// </summary>
    public partial class SharedIO1 : Page
    {
        public SharedIO1()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/InsertET200SPModule.PNG", UriKind.Relative));
        }
    }
}
