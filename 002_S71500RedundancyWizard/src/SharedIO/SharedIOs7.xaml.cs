/*
 * Wizard page for entering the transfer start address and length, both stored in UserInputData.
 * Keystrokes are filtered to digits, and every text change or focus loss re-parses the field,
 * writes it back, colours the box, and enables Next only when both values are in range. The
 * constructor fills the boxes from saved values before bInitDone is set, which keeps the handlers
 * from running during that setup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs7.xaml
    /// </summary>
    public partial class SharedIO7 : Page
    {
        /// <summary>
        /// Valid ranges are inclusive: start from 1 to 31000, length from 100 to 2048.
        /// </summary>
        const int MinAddress = 1;
        const int MaxAddress = 31000;
        const int MinLen = 100;
        const int MaxLen = 2048;

        /// <summary>
        /// Written out as "#" plus six hex digits (for example "#0D1E2E") and parsed by
        /// ColorConverter as an RGB colour.
        /// </summary>
        const UInt32 BackColor = 0x0D_1E_2E;
        const UInt32 ErrColor = 0xFF_00_00;
        /// <summary>
        /// Set to true only at the end of the constructor, because assigning Text there raises
        /// TextChanged.
        /// </summary>
        bool bInitDone = false;

        public SharedIO7()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"\HardwareSetupImages\ProcessImageUsage1.PNG", UriKind.Relative));
            MainWindow MW = (MainWindow)Application.Current.MainWindow;
            try
            {
                WorkWindow WW = (WorkWindow)MW.WorkPage.Content;
                //setting the next step availability
                WW.Next_Ready(!(((UserInputData.MSXferStart >= MinAddress) && (UserInputData.MSXferStart <= MaxAddress) && (UserInputData.MSXferLen >= MinLen) && (UserInputData.MSXferLen <= MaxLen))) == false);
                //setting the last input parameters
                if (UserInputData.MSXferStart == 0)
                {
                    MSXferStart.Text = "";
                }
                else
                {
                    MSXferStart.Text = UserInputData.MSXferStart.ToString();
                }
                if (UserInputData.MSXferLen == 0)
                { 
                    MSXferLen.Text = "";
                }
                else
                {
                    MSXferLen.Text = UserInputData.MSXferLen.ToString();
                }             
            }
            catch (Exception)
            {
            }
            bInitDone = true;
        }


        private void MSXferStart_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidateAddress();
        }
       
        private void MSXferStart_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+"); //only numbers allowed

            // Marking the event handled drops any typed chunk that contains a non-digit, such as
            // "-" or ".".
            e.Handled = regex.IsMatch(e.Text);
        }

        private void ValidateAddress()
        {
            if (bInitDone == true)
            {
                int Val = 0;
                // Empty text, or digits too large for Int32, fail to parse and yield 0, which is
                // out of range.
                Int32.TryParse(MSXferStart.Text, out Val);
                UserInputData.MSXferStart = Val;
                WorkWindow WW = (WorkWindow)((MainWindow)(Application.Current.MainWindow)).WorkPage.Content;
                bool Valid = (UserInputData.MSXferStart >= MinAddress) && (UserInputData.MSXferStart <= MaxAddress);
                WW.Next_Ready(Valid);
                if (Valid)
                {
                    MSXferStart.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#" + BackColor.ToString("X6"))));
                }
                else
                {
                    MSXferStart.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#" + ErrColor.ToString("X6"))));
                }
                // The final Next state needs the length to be valid as well. For example, start
                // 500 with length 50 keeps the normal colour on the start box but leaves Next
                // disabled.
                Valid = Valid && (UserInputData.MSXferLen >= MinLen) && (UserInputData.MSXferLen <= MaxLen);
                WW.Next_Ready(Valid);
            }
        }

        private void ValidateLength()
        {
            if (bInitDone == true)
            {
                int Val = 0;
                Int32.TryParse(MSXferLen.Text, out Val);
                UserInputData.MSXferLen = Val;
                WorkWindow WW = (WorkWindow)((MainWindow)(Application.Current.MainWindow)).WorkPage.Content;
                bool Valid = (UserInputData.MSXferLen >= MinLen) && (UserInputData.MSXferLen <= MaxLen);

                if (Valid)
                {
                    MSXferLen.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#" + BackColor.ToString("X6"))));
                }
                else
                {
                    MSXferLen.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#" + ErrColor.ToString("X6"))));
                }
                // The mirror of ValidateAddress: a length of 200 with a saved start of 0 colours
                // the length box normally but keeps Next disabled.
                Valid = Valid && (UserInputData.MSXferStart >= MinAddress) && (UserInputData.MSXferStart <= MaxAddress);
                WW.Next_Ready(Valid);
            }
        }

        private void MSXferStart_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAddress();
        }

        private void MSXferLen_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidateLength();
        }

        private void MSXferLen_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+"); //only numbers allowed

            e.Handled = regex.IsMatch(e.Text);
        }

        private void MSXferLen_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateLength();
        }
    }
}
