/*
 * Main shell of the wizard. It starts on a front page. When the user picks an entry in the
 * selection list, it replaces the WorkPage content with a WorkWindow that steps through that
 * setup's pages, and it lights one of three selection images. The page counts passed to WorkWindow
 * decide where its Next button stops. The Working flag blocks switching while it is set. A button
 * toggles the width of the first grid column, and a text block shows the assembly version.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // number of steps in the setups

        private BitmapImage Off;
        private BitmapImage On;
        
        /// <summary>
        /// Pages per setup; WorkWindow hides Next once the number in the current page's name
        /// reaches this count.
        /// </summary>
        const int SharedIO_pages = 26;
        const int RedundIO_pages = 14;
        const int Existing_pages = 1;

        public MainWindow()
        {
            InitializeComponent();

         
            WorkPage.Content = new FrontPage();

            // get the images
            Off = new BitmapImage(new Uri(@"/HardwareSetupImages/Off.png", UriKind.Relative));
            On = new BitmapImage(new Uri(@"/HardwareSetupImages/On.png", UriKind.Relative));
            SelectImage1.Source = Off;
            SelectImage2.Source = Off;
            SelectImage3.Source = Off;
            // Button_Click compares against Auto to tell which of its two widths is active, so the
            // column must start at Auto.
            Column0.Width = GridLength.Auto;
        }

        private void SelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox LB = (ListBox)sender;
            if (LB.SelectedItem != null)
            {
                int pages = 0;
                ListBoxItem LBI = (ListBoxItem)LB.SelectedItem;
                // While Working.working is true a selection change is ignored and the current
                // WorkWindow stays in place.
                if (Working.working == false)
                {
                    // The item's Name picks the setup and also builds the first page path, e.g.
                    // SharedIO gives /SharedIO/SharedIOs1.xaml; any other name opens the single
                    // ExistingProject page.
                    switch (LBI.Name)
                    {
                        case "SharedIO":
                            pages = SharedIO_pages;
                            // Stored as the text "True" or "False" for later pages to read.
                            UserInputData.SingleIO = "True";
                            WorkWindow WW2 = new WorkWindow("/" + LBI.Name + "/" + LBI.Name + "s1.xaml", pages);
                            WorkPage.Content = WW2;
                            SelectImage1.Source = Off;
                            SelectImage2.Source = On;
                            SelectImage3.Source = Off;
                            break;
                        case "RedundantIO":
                            UserInputData.SingleIO = "False";
                            pages = RedundIO_pages;
                            WorkWindow WW1 = new WorkWindow("/" + LBI.Name + "/" + LBI.Name + "s1.xaml", pages);
                            WorkPage.Content = WW1;
                            SelectImage1.Source = On;
                            SelectImage2.Source = Off;
                            SelectImage3.Source = Off;
                            break;
                        default:
                            pages = Existing_pages;
                            WorkWindow WW3 = new WorkWindow("/ExistingProject.xaml", pages);
                            WorkPage.Content = WW3;
                            SelectImage1.Source = Off;
                            SelectImage2.Source = Off;
                            SelectImage3.Source = On;
                            break;

                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the column between fitting its content and a fixed width of 30.
            if (Column0.Width == GridLength.Auto)
            {
                Column0.Width = new GridLength(30);
            }
            else
            {
                Column0.Width = GridLength.Auto;
            }

        }

        public string version
        {
            get
            {
                // Version.ToString() gives the full four-part form.
                Version V = Assembly.GetExecutingAssembly().GetName().Version;
                return V.ToString();
            }
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock Version = (TextBlock)sender;
            // Fills the version text once the block has loaded.
            Version.Text = "Version " + version;
        }
    }
}
