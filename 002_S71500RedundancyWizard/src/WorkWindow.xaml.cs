/*
 * Hosts one wizard setup in a frame and moves through its pages by number. Each page source ends
 * in a one- or two-digit number before ".xaml", and Next builds the next source by incrementing
 * that number. The digit field records how many characters the number has and must be kept in step
 * when crossing between 9 and 10 in either direction. After each navigation, the Navigated handler
 * sets Previous and Next from the number and the step count and shows the page name. Pages call
 * Next_Ready, Prev_Ready or Next_ByPgm to control the buttons or to advance themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for WorkWindow.xaml
    /// </summary>
    public partial class WorkWindow : Page
    {
        NavigationService navigatesrv;
        String CurrentURI;
        /// <summary>
        /// Total pages in this setup; 1 means a single page with no Next.
        /// </summary>
        int steps;
        /// <summary>
        /// Width of the page number in the current source: 1 for pages 1 to 9, 2 from page 10 on.
        /// </summary>
        int digit = 1;

        public WorkWindow(string URI, int Steps)
        {
            InitializeComponent();
            steps = Steps;
            navigatesrv = WorkingPage.NavigationService;
            // Attached before the first Navigate so the first page also gets its button state and
            // name.
            navigatesrv.Navigated += new NavigatedEventHandler(Navigatesrv_Navigated);
            navigatesrv.Navigate(new Uri(URI, UriKind.RelativeOrAbsolute));
            Previous.Visibility = Visibility.Hidden;
            if (steps == 1)
            {
                Next.Visibility = Visibility.Hidden;
            }

        }

        private void Navigatesrv_Navigated(object sender, NavigationEventArgs e)
        {
            int Digits;
            CurrentURI = navigatesrv.CurrentSource.ToString();

            // Reads the last digit characters before ".xaml"; if parsing fails Digits is 0, which
            // hides Previous below.
            if (int.TryParse((CurrentURI.Substring(CurrentURI.IndexOf(".xaml") - digit, digit)), out Digits))
            {

            }
            if (steps == 1)
            {
                Next.Visibility = Visibility.Hidden;
            }
            else
            {
                if (Digits > 1)
                {
                    Previous.Visibility = Visibility.Visible;
                }
                else
                {
                    Previous.Visibility = Visibility.Hidden;
                }
                // Next is only hidden here, never shown; Next_Ready and Previous_Click make it
                // visible again.
                if (Digits >= steps)
                {
                    Next.Visibility = Visibility.Hidden;
                }
            }
            if (String.Equals(CurrentURI.Substring(0, 8), "SharedIO", StringComparison.CurrentCultureIgnoreCase))
            {
                // Strips the folder prefix and ".xaml": "SharedIO/SharedIOs12.xaml" (25 chars)
                // starts at 9 with length 25-14=11, giving "SharedIOs12".
                PageName.Text = CurrentURI.Substring(CurrentURI.IndexOf("SharedIO") + 9, CurrentURI.Length - 14);
            }
            else
            {
                if (String.Equals(CurrentURI.Substring(0, 11), "RedundantIO", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Same idea with the 11-character folder name: skip 12 characters and drop
                    // 12+5=17 in total.
                    PageName.Text = CurrentURI.Substring(CurrentURI.IndexOf("RedundantIO") + 12, CurrentURI.Length - 17);
                }
                else
                {
                    // Other pages only lose ".xaml".
                    PageName.Text = CurrentURI.Substring(0, CurrentURI.Length - 5);
                }
            }
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            if (navigatesrv.CanGoBack)
            {
                int Digits;
                if (int.TryParse((CurrentURI.Substring(CurrentURI.IndexOf(".xaml") - digit, digit)), out Digits))
                {
                    if (Digits == 10)
                    {
                        // Going back from page 10 lands on page 9, whose number has one digit.
                        digit = 1;  // back down from 10 step
                    }
                    if (Digits > 1)
                    {
                        Next.Visibility = Visibility.Visible;
                    }
                    
                }

                navigatesrv.GoBack();
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            int Digits;
            if (int.TryParse((CurrentURI.Substring(CurrentURI.IndexOf(".xaml") - digit, digit)), out Digits))
            {
            }
            Digits += 1;
            // E.g. "...s9.xaml" with digit 1 gives 9+1=10 and source "...s10.xaml", and digit
            // becomes 2 so later parses read both characters.
            string sURI = CurrentURI.Remove(CurrentURI.IndexOf(".xaml") - digit);
            sURI = sURI + Digits.ToString() + ".xaml";
            if (Digits >= 10)
            {
                digit = 2;
            }
            navigatesrv.Navigate(new Uri(sURI, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Called by pages to report whether their input is complete; Next shows only when ready
        /// and the page number is below steps.
        /// </summary>
        public void Next_Ready(bool bReady)
        {
            int Digits = 0;
            CurrentURI = navigatesrv.CurrentSource.ToString();
            int.TryParse((CurrentURI.Substring(CurrentURI.IndexOf(".xaml") - digit, digit)), out Digits);


            if (steps == 1)
            {
                Next.Visibility = Visibility.Hidden;
            }
            else
            {
                if (Digits >= steps)
                {
                    Next.Visibility = Visibility.Hidden;   // end of steps
                }
                else
                {
                    if (bReady)
                    {
                        Next.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Next.Visibility = Visibility.Hidden;
                    }

                }
            }
        }

        /// <summary>
        /// Lets a page advance itself; Next_Click uses neither sender nor arguments, so passing
        /// nulls works.
        /// </summary>
        public void Next_ByPgm()
        {
            Next_Click(null, null);
        }


        /// <summary>
        /// Lets a page show or hide Previous directly, overriding what the Navigated handler set.
        /// </summary>
        public void Prev_Ready(Boolean bReady)
        { if (bReady)
            {
                Previous.Visibility = Visibility.Visible;
            } else
            {
                Previous.Visibility = Visibility.Hidden;
            }
        }

    }
}
