/*
 * Runs the step that connects to the user's TIA project and configures the shared I/O in the
 * background. The user picks a project file, and the button then starts a BackgroundWorker whose
 * work is whatever Func<bool> is passed as its argument. Each completion returns to the UI thread
 * and checks the error lists of ConfigureSoftware and ConfigureSharedIO. It then shows errors,
 * shows the HM controller checklist, moves the wizard on, or hands State to
 * ConfigureSharedIOStateMachine.Run for the next step. State, Worker and Status are shared with
 * that state machine by reference, and the Next button stays disabled until the Done state
 * advances the wizard by program.
 */
using Siemens.Engineering;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs23.xaml
    /// </summary>
    public partial class SharedIOs23 : Page, IDisposable
    {
        /// <summary>
        /// One worker serves every background step, since its argument is the Func&lt;bool&gt; to
        /// execute.
        /// </summary>
        BackgroundWorker Worker;
        /// <summary>
        /// Holds the current step. It is set in this page's completion handler, in Filter_Click,
        /// and through the reference passed to ConfigureSharedIOStateMachine.Run.
        /// </summary>
        SharedIOState State;
        ConfigureationErrorHandle Handler;
        /// <summary>
        /// Stays true while errors are being shown. This makes each error set get reported once,
        /// and lets State return to Connect only after both error lists are empty.
        /// </summary>
        bool error;

        public SharedIOs23()
        {
            InitializeComponent();
            Image.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/OpennessAccess.PNG", UriKind.Relative));
            Worker = new BackgroundWorker();
            Worker.DoWork += Worker_DoWork;
            Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            // The handler receives the status text, panel, worker, button and file box by
            // reference, so it can change them when it reports errors.
            Handler = new ConfigureationErrorHandle(ref Status, ref myPanel, ref Worker, ref ConfigureSoftwareButton, ref File);
            MBytes.Text = UserInputData.LastM;
            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Next_Ready(false);
            File.Text = UserInputData.FilePath;
            // The configure button appears only when a project path is already known from an
            // earlier visit.
            if (File.Text.Length == 0)
                ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            else
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
        }

        public void Dispose()
        {
            // Releases the background worker, the page's only disposable field.
            Worker.Dispose();
        }

        /// <summary>
        /// Opening the file dialog on focus lets the user pick the project. Cancelling leaves the
        /// current text and button state unchanged.
        /// </summary>
        private void File_GotFocus(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                // Set default file extension 
                DefaultExt = ".ap13",
            };

            // Get the selected file name and display in a TextBox 
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                File.Text = dlg.FileName;
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
            }

        }

        private void File_LostFocus(object sender, RoutedEventArgs e)
        {
            // Saving on focus loss keeps UserInputData.FilePath in step with typed paths as well
            // as with dialog picks.
            UserInputData.FilePath = File.Text;
            if (File.Text.Length == 0)
                ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            else
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
        }

        private void File_KeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus to Instruction raises File_LostFocus, so pressing Return also stores
            // the path.
            if (e.Key == Key.Return)
            {
                Instruction.Focus();
            }
        }

        private void File_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The same dialog as on focus, so a double-click reopens it when the box already has
            // focus.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                // Set default file extension 
                DefaultExt = ".ap13",
            };

            // Get the selected file name and display in a TextBox 
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                File.Text = dlg.FileName;
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
            }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument must be a Func<bool>. Its return value becomes e.Result, and any
            // exception it throws arrives as e.Error in the completion handler.
            Func<bool> method = (Func<bool>)e.Argument;
            e.Result = method();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception from the step is recorded as a connection error carrying its message,
            // so the checks below report it like any other software error.
            if (e.Error != null)
            {
                Error failure = new Error();
                failure.TypeofError = ErrorType.Connection;
                failure.device = e.Error.Message;
                ConfigureSoftware.Errors.Add(failure);
            }
            // Leaving the error state needs both lists to be empty; State then restarts at
            // Connect.
            if (error && State == SharedIOState.Error)
            {
                if (ConfigureSharedIO.Errors.Count == 0 && ConfigureSoftware.Errors.Count == 0)
                {
                    State = SharedIOState.Connect;
                    error = false;
                }
            }
            // Shared I/O errors are checked first. Once error is set, software errors found in the
            // same pass are not reported separately.
            if (ConfigureSharedIO.Errors.Count != 0 && !error)
            {
                Handler.SharedIOErrorHandle();
                State = SharedIOState.Error;
                error = true;
            }
            if (ConfigureSoftware.Errors.Count != 0 && !error)
            {
                Handler.MainControllersErrorHandle();
                State = SharedIOState.Error;
                error = true; 
            }
            if (State == SharedIOState.GetHMDevices)
            {
                showHMDevices();
            }
            if (State == SharedIOState.CheckMainControllers)
            {
                Image.Visibility = Visibility.Hidden;
                GeneralInstructions.Visibility = Visibility.Hidden;
            }
            // Done advances the wizard. Every other state, Error included, goes to the state
            // machine, which receives Worker and Status to run the next step.
            if (State == SharedIOState.Done)
            {
                ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Next_ByPgm();
            }
            else
            {
                ConfigureSharedIOStateMachine.Run(ref State, ref Worker, ref Status);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hides the inputs, shows the status line, and disables the Prev button while the
            // background work runs.
            ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            Label.Visibility = Visibility.Hidden;
           Instruction.Visibility = Visibility.Hidden;
            GeneralInstructions.Text = "TIA Openness will need your confirmation that it is allowed to access your project.  It will display a dialog box behind the wizard window. You will see this dialog box in the Windows toolbar. When it appears, click on it in the toolbar, and then press the \"Yes\" button to proceed.";
            File.Visibility = Visibility.Hidden;
            Status.Visibility = Visibility.Visible;
            Status.Text = "Connecting to Project";
            memStackPanel.Visibility = Visibility.Hidden;
            SingleTransferPanel.Visibility = Visibility.Hidden;
            Image2.Visibility = Visibility.Hidden;
            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Prev_Ready(false);
            UserInputData.singleTransfer = Singletransfer.IsChecked.Value;
            Working.working = true;
            // A click while the worker is busy still changes the page but starts no second
            // connection.
            if (!Worker.IsBusy)
            {
                Worker.RunWorkerAsync(new Func<bool>(() =>
                {
                    return ConfigureSoftware.ConnectProject();
                }));
            }
        }
        private void showHMDevices()
        {
            // Each HM controller gets a row holding a name TextBlock followed by a CheckBox.
            // Filter_Click relies on that child order.
            foreach (string hmName in ConfigureSharedIO.Controllers)
            {
                StackPanel myPanel2 = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                };
                TextBlock blk = new TextBlock
                {
                    Text = hmName,
                };
                CheckBox cBox = new CheckBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                };
                myPanel2.Children.Add(blk);
                myPanel2.Children.Add(cBox);
                myPanel.Children.Add(myPanel2);
            }
            Button finish = new Button
            {
                MinHeight = 30,
                MinWidth = 50,
                HorizontalAlignment = HorizontalAlignment.Left,
                Content = "Select",
                FontSize = 16,
            };
            finish.Click += new RoutedEventHandler(Filter_Click);
            myPanel.Children.Add(finish);

        }
        private void Filter_Click(object sender, RoutedEventArgs e)
        {
            // Only the row StackPanels are inspected, so the Select button is skipped. Unchecked
            // names are removed from ConfigureSharedIO.Controllers, leaving CheckHMData only the
            // selected controllers.
            foreach (Object obj in myPanel.Children)
            {
                if (obj is StackPanel panel)
                {
                    if (!(bool)((CheckBox)(panel.Children[1])).IsChecked)
                    {
                        {
                            TextBlock blk = (TextBlock)(panel.Children[0]);
                            ConfigureSharedIO.Controllers.Remove(blk.Text);
                        }
                    }
                }
            }
            myPanel.Visibility = Visibility.Hidden;
            myPanel.Children.Clear();
            Status.Text = "Configuring HM Software";
            Worker.RunWorkerAsync(new Func<bool>(() =>
            {
                return ConfigureSharedIO.CheckHMData();
            }));
            // Setting State after starting the worker still takes effect, because the completion
            // handler runs on the UI thread only after this handler returns.
            State = SharedIOState.FilterHMDone;
        }
        private void MBytes_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the entered value in UserInputData.LastM, which the constructor puts back into
            // MBytes on a later visit.
            UserInputData.LastM = MBytes.Text;
        }

        private void MBytes_KeyDown(object sender, KeyEventArgs e)
        {
            // Return moves focus to Memory, which also stores the value through MBytes_LostFocus.
            if (e.Key == Key.Return)
            {
                Memory.Focus();
            }
        }
    }
}
