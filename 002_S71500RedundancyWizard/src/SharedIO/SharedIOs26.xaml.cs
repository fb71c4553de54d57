/*
 * Wizard page that shows the StartMaster screenshot and enables the host WorkWindow's Prev button
 * from its constructor. It leaves Next unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs26.xaml
    /// </summary>
    public partial class SharedIOs26 : Page
    {
        public SharedIOs26()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/StartMaster.PNG", UriKind.Relative));
            MainWindow MW = (MainWindow)Application.Current.MainWindow;
            WorkWindow WW = (WorkWindow)MW.WorkPage.Content;
            WW.Prev_Ready(true);
        }
    }
}
