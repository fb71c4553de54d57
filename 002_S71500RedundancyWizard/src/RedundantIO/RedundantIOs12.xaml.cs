using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for RedundantIOs12.xaml
    /// </summary>
    public partial class RedundantIOs12 : Page, IDisposable
    {
        /// <summary>
        /// Starts at the enum's default value. Only the completion handler and the state machine
        /// change it.
        /// </summary>
        private RedundantIOState state; // state of the state machine
        public System.ComponentModel.BackgroundWorker Worker;  //TIA project access is very slow.  So we use the background worker to perform the task.
        private ConfigureationErrorHandle Handler;  //log or print out TIA errors
        /// <summary>
        /// Set when errors are first reported, and cleared once the error list is empty again.
        /// </summary>
        private Boolean error;  //true if there are errors
        
        public RedundantIOs12()
        {
            InitializeComponent();
            //Show an image
            Image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/HardwareSetupImages/OpennessAccess.PNG", UriKind.Relative));
            
            // The worker must exist before the error handler is built, because it is passed to it.
            Worker = new System.ComponentModel.BackgroundWorker();
            Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Worker_DoWork);
            Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);

            //Initialize the Error Handler and working Pgm state variable
            Handler = new ConfigureationErrorHandle(ref Status, ref myPanel, ref Worker, ref ConfigureSoftwareButton, ref File);
            
            //Restore last M text
            MBytes.Text = UserInputData.LastM;
            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Next_Ready(false);
            //If a file path has been enter, then show configure software button
            File.Text = UserInputData.FilePath;
            if (File.Text.Length == 0)
            {
                ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            }
            else
            {
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
            }
        }
        //Implement IDisposable.
        public void Dispose()
        {
            Worker.Dispose();
        }
        /// <summary>
        ///  Give user the project file name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void File_GotFocus(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".ap13"; // Default file extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();
            // Process open file dialog box results
            if (result == true)
            {
                // The path reaches UserInputData only when the box loses focus.
                File.Text = dlg.FileName;
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
            }
        }

        private void File_LostFocus(object sender, RoutedEventArgs e)
        {
            // Stored so the path is restored when the page is built again.
            UserInputData.FilePath = File.Text;
            if (File.Text.Length == 0)
            {
                ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            }
            else
            {
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
            }
        }

        private void File_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving focus away fires File_LostFocus, which stores the path.
                Instruction.Focus();
            }

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //hide the configure software button, and the file or project name textbox
            ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            Label.Visibility = Visibility.Hidden;
            Instruction.Visibility = Visibility.Hidden;

            GeneralInstructions.Text = "TIA Openness will need your confirmation that it is allowed to access your project.  " +
                "It will display a dialog box behind the wizard window. You will see this dialog box in the Windows toolbar." +
                " When it appears, click on it in the toolbar, and then press the \"Yes\" button to proceed.";

            //Hide the checkbox
            SingleTransferPanel.Visibility = Visibility.Hidden;
            //hide the project name text box
            File.Visibility = Visibility.Hidden;
            //show the text box in lieu of the file/project name box
            Status.Visibility = Visibility.Visible;
            //Turn on the connecting to project label
            Status.Text = "Connecting to Project";
            //hide the M Bytes Entry
            memStackPanel.Visibility = Visibility.Hidden;
            //hide the image 2
            Image2.Visibility = Visibility.Hidden;
            //Disable the prev button

            ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Prev_Ready(false);

            //Setup for configureing Software
            //Set SingleTransfer flag
            UserInputData.singleTransfer = Singletransfer.IsChecked.Value;
            //Set working flag for the work window
            Working.working = true;

            //Run the Configure Redundant State Machine in the Background
            if (!Worker.IsBusy)
            {
                // The IsBusy check avoids the exception RunWorkerAsync throws while a run is still
                // in progress. The project connection then runs on the worker thread.
                Worker.RunWorkerAsync(new Func<Boolean>(() => { return ConfigureSoftware.ConnectProject(); }));
            }
        }

        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The delegate passed as the argument runs here, off the UI thread, so it must not
            // touch controls.
            e.Result = ((Func<Boolean>)e.Argument)();
        }

        /// <summary>
        /// Each background step ends here. This handler picks the next state and hands control back
        /// to the state machine until Done is reached.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            //Surface any exception raised by the background task as an error of the step
            Boolean taskResult = e.Error == null && (Boolean)e.Result;
            if (e.Error != null)
            {
                Error failure = new Error();
                failure.TypeofError = ErrorType.Connection;
                failure.device = e.Error.Message;
                ConfigureSoftware.Errors.Add(failure);
            }
            //Handle Errors in the Error State
            if (error && state == RedundantIOState.Error && ConfigureSoftware.Errors.Count == 0 && ConfigureSharedIO.Errors.Count == 0)
            {
                // Errors were reported earlier and both lists are now empty, so restart from the
                // Connect step.
                state = RedundantIOState.Connect;
                error = false;
            }
            //Handle new Errors
            if (ConfigureSharedIO.Errors.Count != 0 && !error)
            {
                // GetProjectData records transfer overlaps and misconfigurations here; they are
                // reported first.
                Handler.SharedIOErrorHandle();
                state = RedundantIOState.Error;
                error = true;
            }
            if (ConfigureSoftware.Errors.Count != 0 && !error)
            {
                // Errors are reported only on the first completion that sees them. The error flag
                // stops the same list from being handled again on later completions.
                Handler.MainControllersErrorHandle();
                state = RedundantIOState.Error;
                error = true;
            }

            if (state == RedundantIOState.VerifyData)
            {
                Image.Visibility = Visibility.Hidden;
                GeneralInstructions.Visibility = Visibility.Hidden;
            }
            // Done ends the loop. The state machine is not run again and the wizard moves on by
            // itself.
            if (state == RedundantIOState.Done)
            {
                ((WorkWindow)((MainWindow)Application.Current.MainWindow).WorkPage.Content).Next_ByPgm();
            }
            else
            {
                // The state, worker and status box are passed by reference, so the state machine
                // can change the state the next completion sees.
                ConfigureRedundantIOStateMachine.Run(ref state, ref Worker, ref Status);
            }
        }

        private void File_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Let the user pick the project file
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".ap13";

            if (dialog.ShowDialog() == true)
            {
                File.Text = dialog.FileName;
                ConfigureSoftwareButton.Visibility = Visibility.Visible;
            }
        }

        private void MBytes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving focus to the Memory text block fires MBytes_LostFocus, which stores the
                // value.
                Memory.Focus();
            }

        }

        private void MBytes_LostFocus(object sender, RoutedEventArgs e)
        {
            UserInputData.LastM = MBytes.Text;
        }
    }
}
