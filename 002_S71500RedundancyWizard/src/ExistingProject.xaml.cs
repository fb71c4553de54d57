/*
 * Collects project settings and drives the configuration run on one BackgroundWorker. Text boxes
 * copy their values into UserInputData when they lose focus, and Return moves focus to the next
 * field. The configure button starts the project connection. After that, every worker completion
 * records exceptions, raises the error handler, and hands the next step to the shared-IO or
 * redundant-IO state machine, chosen by the SharedIO checkbox. For shared IO, the run pauses so
 * the user can tick head-module devices, and the Select click resumes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using Microsoft.Win32; 

namespace S7_1500_Redundancy_Wizard
{
    public partial class ExistingProject : Page , IDisposable
    {
        /// <summary>
        /// This is the shared-IO machine's position. The redundant-IO machine's position is kept
        /// separately in state, and the completion handler moves both on errors.
        /// </summary>
        SharedIOState State;
        RedundantIOState state;
        public BackgroundWorker Worker;
        ConfigureationErrorHandle Handler;
        /// <summary>
        /// Set while an error is being handled, so the error handler runs only once per failure and
        /// recovery is checked instead.
        /// </summary>
        bool error = false;

        public ExistingProject()
        {
            InitializeComponent();
            Worker = new BackgroundWorker();
            Image.Source = new BitmapImage(new Uri("/HardwareSetupImages/TIADone.PNG", UriKind.Relative));
            Worker.DoWork += Worker_DoWork;
            Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            DBLow.Text = UserInputData.DBRangeBegin;
            DBHigh.Text = UserInputData.DBRangeEnd;
            MBytes.Text = UserInputData.LastM;
            // The handler gets references to the status text, device panel, worker, button and
            // file box so it can change them when reporting errors.
            Handler = new ConfigureationErrorHandle(ref Status, ref myPanel, ref Worker, ref ConfigureSoftwareButton, ref File);
        }
        public void Dispose()
        {
            Worker.Dispose();
        }
        private void MasterCPU_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                SlaveCPU.Focus();   
            } 
        }

        private void MasterCPU_LostFocus(object sender, RoutedEventArgs e)
        {
            // This is the only place the CPU name is stored. Pressing Return moves focus away,
            // which raises this event and saves the value.
            UserInputData.MasterCPUName = MasterCPU.Text;
        }

        private void SlaveCPU_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                MBytes.Focus(); 
            }
        }

        private void SlaveCPU_LostFocus(object sender, RoutedEventArgs e)
        {
            UserInputData.StandbyCPUName = SlaveCPU.Text;
        }


    

        private void MBytes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return){
                 Memory.Focus();
            }
        }

        private void MBytes_LostFocus(object sender, RoutedEventArgs e)
        {
            UserInputData.LastM = MBytes.Text;
        }

        /// <summary>
        /// Focusing clears the box. Leaving it empty puts the stored range begin back.
        /// </summary>
        private void DBLow_GotFocus(object sender, RoutedEventArgs e)
        {
            // The stored value in UserInputData is left unchanged here, so LostFocus can restore
            // it.
            DBLow.Text = "";
        }

        private void DBLow_LostFocus(object sender, RoutedEventArgs e)
        {
            if (DBLow.Text == "") DBLow.Text = UserInputData.DBRangeBegin;
            UserInputData.DBRangeBegin =DBLow.Text;
        }

        private void DBLow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return){
                DBHigh.Focus();
            }
        }

        /// <summary>
        /// Focusing clears the box. Leaving it empty puts the stored range end back.
        /// </summary>
        private void DBHigh_GotFocus(object sender, RoutedEventArgs e)
        {
            DBHigh.Text = "";
        }

        private void DBHigh_LostFocus(object sender, RoutedEventArgs e)
        {
            if (DBHigh.Text == "") DBHigh.Text = UserInputData.DBRangeEnd;
            UserInputData.DBRangeEnd = DBHigh.Text;
        }

        private void DBHigh_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return){
                 DBInstruction.Focus() ;
            }
        }

        /// <summary>
        /// The dialog opens on every focus. Cancelling it keeps the box, and with no filter set
        /// all files are listed.
        /// </summary>
        private void File_GotFocus(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".ap13";
            if (dialog.ShowDialog() == true)
                File.Text = dialog.FileName;
        }

        private void File_LostFocus(object sender, RoutedEventArgs e)
        {
            UserInputData.FilePath = File.Text;
        }

        private void File_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Instruction.Focus(); 
            }
        }

        /// <summary>
        /// The same file dialog as on focus, so the dialog can be reopened without leaving the box.
        /// </summary>
        private void File_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".ap13";
            if (dialog.ShowDialog() == true)
                File.Text = dialog.FileName;
        }

        private void ConfigureSoftwareButton_Click(object sender, RoutedEventArgs e)
        {
            // The input controls are hidden so settings cannot be changed while the run is in
            // progress.
            ConfigureSoftwareButton.Visibility = Visibility.Hidden;
            CheckBoxes.Visibility = Visibility.Hidden;
            Instruction.Visibility = Visibility.Hidden;
            SingleTransferPanel.Visibility = Visibility.Hidden;
            Status.Visibility = Visibility.Visible;
            Status.Text = "Connecting to Project";
            // SingleIO is stored as the text "True" or "False", not as a bool.
            if (SharedIO.IsChecked.Value)
            {
                UserInputData.SingleIO = "True"; 
            }
            else { 
                UserInputData.SingleIO = "False" ;
            }

            UserInputData.singleTransfer = Singletransfer.IsChecked.Value;
            Working.working = true;
            // The connect step starts only when the worker is idle. Its completion enters
            // Worker_RunWorkerCompleted, which then picks the state machine.
            if (!Worker.IsBusy)
            {
                Worker.RunWorkerAsync(new Func<Boolean>(() =>
                {
                    return ConfigureSoftware.ConnectProject();
                }));
            }
        }

        /// <summary>
        /// Each row is a StackPanel with the device name at child 0 and its CheckBox at child 1.
        /// Filter_Click relies on that layout. The Select button is added straight to myPanel, not
        /// inside a row.
        /// </summary>
        private void showHMDevices() { 
             
            foreach (string device in ConfigureSharedIO.Controllers){
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;
                TextBlock Name = new TextBlock();
                Name.Text = device;
                CheckBox CB = new CheckBox();
                CB.VerticalAlignment = VerticalAlignment.Center;
                panel.Children.Add(Name);
                panel.Children.Add(CB);
                myPanel.Children.Add(panel);
            }
            Button SelectButton = new Button();
            SelectButton.Click += Filter_Click;
            SelectButton.MinHeight = 30;
            SelectButton.MinWidth = 50;
            SelectButton.HorizontalAlignment = HorizontalAlignment.Left;
            SelectButton.Content = "Select";
            SelectButton.FontSize = 16;
            myPanel.Children.Add(SelectButton);
        }

        private void Filter_Click(object sender, RoutedEventArgs e)
        {
            // Non-StackPanel children such as the Select button fail the as-cast and are skipped.
            foreach (object child in myPanel.Children){
                StackPanel panel = child as StackPanel;
                
                if (panel != null){
                    if (!((CheckBox)panel.Children[1]).IsChecked.Value){
                        TextBlock Name = (TextBlock)panel.Children[0];
                        // Devices left unticked are removed from ConfigureSharedIO.Controllers, so
                        // later steps see only the ticked ones. For example, with three devices
                        // and one ticked, two are removed.
                        ConfigureSharedIO.Controllers.Remove(Name.Text);
                    }
                }
            }
            myPanel.Visibility = Visibility.Hidden;
            myPanel.Children.Clear();
            Status.Text = "Configuring HM Software";
            Working.working = true;
            // No IsBusy check is needed here: the state machine started no worker at GetHMDevices,
            // so the worker is idle.
            Worker.RunWorkerAsync(new Func<Boolean>(() =>
            {
                return ConfigureSharedIO.CheckHMData();
            }));
            State = SharedIOState.FilterHMDone;

        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is always a Func<bool>. Its result goes to e.Result but is never read;
            // failures, and an exception the step throws, are detected through the Errors lists.
            e.Result = ((Func<bool>)e.Argument)();
        }

        /// <summary>
        /// The steps run in order: record a worker exception, try recovery from Error, raise a new
        /// error once, then advance the chosen state machine. The state machine runs even in Error
        /// state, where its default case clears the working flag.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // A step that throws is logged as a Connection error, with the exception message
                // in device.
                Error failure = new Error();
                failure.TypeofError = ErrorType.Connection;
                failure.device = e.Error.Message;
                ConfigureSoftware.Errors.Add(failure);
            }
            if (error)
            {
                if (state == RedundantIOState.Error || State== SharedIOState .Error)
                {
                    // Recovery restarts both machines at Connect once both error lists are empty.
                    // The Run call at the end of this handler then starts the controller check in
                    // the same completion.
                    if (ConfigureSharedIO.Errors.Count==0&&
                        ConfigureSoftware.Errors.Count==0){ 
                        state =RedundantIOState .Connect ;
                        State = SharedIOState.Connect;
                        error = false;
                    }
                }
            }
            // Shared-IO errors are checked first. Setting error blocks the main-controller check
            // below, so only one handler runs per failure.
            if (ConfigureSharedIO.Errors.Count != 0 && !error){
                Handler.SharedIOErrorHandle();
                State = SharedIOState.Error;
                error = true;
            }
            if (ConfigureSoftware.Errors.Count != 0 && !error){
                Handler.MainControllersErrorHandle();
                State = SharedIOState.Error;
                state = RedundantIOState.Error; 
                error = true;
            }
            // The checkbox is read at every completion, so it picks the machine for each step.
            if (SharedIO.IsChecked.Value)
            {
                // GetHMDevices means the device list has just been fetched, so the selection rows
                // are built before Run moves the state to FilterHM.
                if (State == SharedIOState.GetHMDevices)
                {
                    showHMDevices();
                }
                ConfigureSharedIOStateMachine.Run(ref State, ref Worker, ref Status);
            }
            else
            {
                ConfigureRedundantIOStateMachine.Run(ref state, ref Worker, ref Status);
            }
        }
    }
}
