/*
 * Collects the start address and length of the master-standby transfer area and keeps both in
 * UserInputData. Each edit or focus loss parses a box into its field and recolours that box. Next
 * is enabled only when the start lies in 1..31000 and the length lies in 100..2048. Non-digit
 * keystrokes are dropped before they reach either box, and the constructor restores saved values.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs4.xaml
    /// </summary>
    public partial class RedundantIOs4 : Page
    {
        /// <summary>
        /// These are inclusive bounds, tested in the same way by the constructor and by both
        /// validators.
        /// </summary>
        private const int     MinAddress = 1;
        private const int     MaxAddress = 31000;
        private const int     MinLen = 100;
        private const int     MaxLen = 2048;
        /// <summary>
        /// Colours are given as 0xRRGGBB values and turned into "#RRGGBB" strings by ToString("X6")
        /// for ColorConverter; the first marks a valid box and the second an invalid one.
        /// </summary>
        private const UInt32  BackColor = 0x0D1E2E;
        private const UInt32  ErrColor = 0xFF0000;
        /// <summary>
        /// Stays false until the constructor has filled the boxes, because setting Text there
        /// raises TextChanged and the validators must not write back while it is false.
        /// </summary>
        private Boolean       bInitDone;

        public RedundantIOs4()
        {
            InitializeComponent();
            //Show an image
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/ProcessImageUsage2.PNG", UriKind.Relative));
            MainWindow main = (MainWindow)Application.Current.MainWindow;
            try
            {
                ((WorkWindow)main.WorkPage.Content).Next_Ready((UserInputData.MSXferStart >= MinAddress) && (UserInputData.MSXferStart <= MaxAddress) && (UserInputData.MSXferLen >= MinLen) && (UserInputData.MSXferLen <= MaxLen));
                // A stored 0 means nothing has been entered yet, so the box is left empty instead
                // of showing 0.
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


        private void ValidateAddress()
        {
            if (bInitDone)
            {
                Int32 val = 0;
                // TryParse leaves val at 0 for empty or non-numeric text or a value beyond Int32,
                // so such input is stored as 0 and fails the MinAddress check.
                Int32.TryParse(MSXferStart.Text, out val);
                UserInputData.MSXferStart = val;
                WorkWindow myWork = (WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content;
                Boolean bAddressOK = ((UserInputData.MSXferStart >= MinAddress) && (UserInputData.MSXferStart <= MaxAddress));
                myWork.Next_Ready(bAddressOK);
                // For example, text 31001 is above MaxAddress, so the box gets the error colour
                // and Next is disabled.
                if (bAddressOK)
                {
                    MSXferStart.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + BackColor.ToString("X6")));
                }
                else
                {
                    MSXferStart.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + ErrColor.ToString("X6")));
                }
                // Next_Ready is called again with the length check folded in, so the final state
                // of Next needs both fields valid even though only the address changed.
                bAddressOK = bAddressOK && ((UserInputData.MSXferLen >= MinLen) && (UserInputData.MSXferLen <= MaxLen));
                myWork.Next_Ready(bAddressOK);
            }
        }

        private void ValidateLength()
        {
            if (bInitDone)
            {
                Int32 val = 0;
                Int32.TryParse(MSXferLen.Text, out val);
                UserInputData.MSXferLen = val;
                WorkWindow myWork = (WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content;
                Boolean bLengthOK = ((UserInputData.MSXferLen >= MinLen) && (UserInputData.MSXferLen <= MaxLen));
                if (bLengthOK)
                {
                    MSXferLen.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + BackColor.ToString("X6")));
                }
                else
                {
                    MSXferLen.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + ErrColor.ToString("X6")));
                }
                // This is the same combination as in ValidateAddress, so whichever box changes,
                // Next reflects both fields.
                bLengthOK = bLengthOK && ((UserInputData.MSXferStart >= MinAddress) && (UserInputData.MSXferStart <= MaxAddress));
                myWork.Next_Ready(bLengthOK);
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

        private void MSXferStart_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any non-digit in the typed text marks the event handled, so WPF does not insert it;
            // typing "a" or "-" is ignored.
            Regex r = new Regex("[^0-9]+");
            e.Handled = r.IsMatch(e.Text);
        }

        private void MSXferLen_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateLength();
        }

        private void MSXferLen_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex r = new Regex("[^0-9]+");
            e.Handled = r.IsMatch(e.Text);
        }
    }
}
