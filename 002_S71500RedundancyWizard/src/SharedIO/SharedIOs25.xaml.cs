/*
 * Wizard page that shows two further alarm-import screenshots and enables Prev while it is being
 * built. It leaves Next in whatever state the previous page set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs25.xaml
    /// </summary>
    public partial class SharedIOs25 : Page
    {
        public SharedIOs25()
        {

            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ImportAlarms3.PNG", UriKind.Relative));
            Image2.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/ImportAlarms4.PNG", UriKind.Relative));

            MainWindow MW = (MainWindow)Application.Current.MainWindow;
            WorkWindow WW = (WorkWindow)MW.WorkPage.Content;
            WW.Prev_Ready(true);
        }
    }
}
