using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Device setup images for master and standby
    /// </summary>
    public partial class RedundantIOs3 : Page
    {
        /// <summary>
        /// Constructor: Set up images
        /// </summary>
        public RedundantIOs3()
        {
            InitializeComponent();
            // The master picture goes in the right-hand column and the standby picture in the
            // left, as the page markup places them.
            MasterImage.Source = new BitmapImage(new Uri(@"/HardWareSetupImages/SetUpIDevice2.PNG", UriKind.Relative));
            StandbyImage.Source = new BitmapImage(new Uri(@"/HardWareSetupImages/SetUpIDevice.PNG", UriKind.Relative));
        }
    }
}
