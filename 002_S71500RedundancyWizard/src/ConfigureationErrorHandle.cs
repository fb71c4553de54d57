/*
 * Turns the error lists collected by ConfigureSharedIO and ConfigureSoftware into rows inside
 * myPanel, lets the user correct names in them, and restarts the work from an OK button. Each row
 * is a horizontal StackPanel whose hidden TextBlocks carry the data the click handler needs. The
 * handlers tell row kinds apart only by child count and read children by position.
 * SharedIOErrorHandle pairs with Ack_Click, which writes typed transfer names into HMsections.
 * MainControllersErrorHandle pairs with Error_Click, which writes combo choices into UserInputData
 * and MainSections, and both handlers start their next job on the shared Worker.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace S7_1500_Redundancy_Wizard
{

    public class ConfigureationErrorHandle
    {
        TextBlock Status;
        StackPanel myPanel;
        SharedIOState State;
        RedundantIOState state;
        BackgroundWorker Worker;
        Button ConfigureSoftwareButton;
        TextBox File;
        /// <summary>
        /// The ref parameters are copied into fields once, so the handlers work on the objects
        /// passed here; reassigning the caller's variables afterwards does not reach this instance.
        /// </summary>
        public ConfigureationErrorHandle(ref TextBlock Status, ref StackPanel myPanel, ref BackgroundWorker Worker, ref Button ConfigureSoftwareButton, ref TextBox File)
        {
            this.Status = Status;
            this.myPanel = myPanel;
            this.Worker = Worker;
            this.ConfigureSoftwareButton = ConfigureSoftwareButton;
            this.File = File;
        }
        /// <summary>
        /// Every entry in ConfigureSharedIO.Errors is reported. The two GSD cases add a
        /// message-only row, the two transfer-name cases add an editable row, and the remaining
        /// three append the entry's device text to Status; any other error type is ignored. The
        /// single OK button is added last, below all rows, and hands the answers to Ack_Click.
        /// </summary>
        public void SharedIOErrorHandle()
        {
            foreach (var x in ConfigureSharedIO.Errors)
            {
                switch (x.TypeofError)
                {
                    case ErrorType.HMGSDNotInMaster:
                        HMGSDNotInNetwork(UserInputData.MasterCPUName, x);
                        break;
                    case ErrorType.HMGSDNotInStandby:
                        HMGSDNotInNetwork(UserInputData.StandbyCPUName, x);
                        break;
                    case ErrorType.HMMasterTransferName:
                        HMTransferName(Controller.Master, x);
                        break;
                    case ErrorType.HMStandbyTransferName:
                        HMTransferName(Controller.Standby, x);
                        break;
                    case ErrorType.ImportExportFail:
                        Status.Text += Environment.NewLine + x.device;
                        break;
                    case ErrorType.IOXferOverlap:
                        Status.Text += Environment.NewLine + x.device;
                        break;
                    case ErrorType.MSXferMisconfig:
                        Status.Text += Environment.NewLine + x.device;
                        break;
                }
            }
            Button okButton = new Button();
            okButton.Content = "OK";
            okButton.Width = 50;
            okButton.Height = 50;
            okButton.HorizontalAlignment = HorizontalAlignment.Left;
            okButton.Click += Ack_Click;
            myPanel.Visibility = Visibility.Visible;
            myPanel.Children.Add(okButton);
        }
        /// <summary>
        /// Builds correction rows for the main controller errors and appends the text-only errors
        /// to Status. It then starts Disconnect on the Worker at once, before the user answers.
        /// Error_Click later starts ConnectProject on the same Worker, which BackgroundWorker
        /// allows only after the Disconnect job has completed.
        /// </summary>
        public void MainControllersErrorHandle()
        {
            foreach (var x in ConfigureSoftware.Errors)
            {
                switch (x.TypeofError)
                {
                    case ErrorType.CantFindMaster:
                        wrongCPUName(Controller.Master, x);
                        break;
                    case ErrorType.CantFindStandby:
                        wrongCPUName(Controller.Standby, x);
                        break;
                    case ErrorType.CantFindMasterTransfer:
                        missingTransfer(Controller.Master, x);
                        break;
                    case ErrorType.CantFindStandbyTransfer:
                        missingTransfer(Controller.Standby, x);
                        break;
                    case ErrorType.DB0Size:
                        // For this error x.status carries the data block number, so a status of 5
                        // shows " DB5 has 0 length".
                        Status.Text += Environment.NewLine + " DB" + x.status + " has 0 length";
                        break;
                    case ErrorType.OverLoadTransfer:
                        Status.Text += Environment.NewLine + " Too much data for transfer area";
                        break;
                    case ErrorType.Connection:
                        Status.Text += Environment.NewLine + x.device;
                        break;
                    case ErrorType.ImportExportFail:
                        Status.Text += Environment.NewLine + x.device;
                        break;
                }
            }
            Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Disconnect()));
            Button okButton = new Button();
            okButton.Click += Error_Click;
            okButton.HorizontalAlignment = HorizontalAlignment.Left;
            okButton.MinHeight = 20;
            okButton.Width = 50;
            okButton.Content = "OK";
            okButton.FontSize = 16;
            myPanel.Visibility = Visibility.Visible;
            myPanel.Children.Add(okButton);
        }
        /// <summary>
        /// Only rows built by HMTransferName have more than two children: the text box at index 1,
        /// the hidden section index at 2 and the hidden "Master" or "Standby" tag at 3. GSD rows
        /// have one child and the OK button is not a StackPanel, so both are skipped.
        /// </summary>
        void Ack_Click(object sender, RoutedEventArgs e)
        {
            foreach (var x in myPanel.Children)
            {
                var Pan = x as StackPanel;
                if (Pan != null)
                {
                    if (Pan.Children.Count > 2)
                    {
                        // Stat.Text was written from error.status.ToString(), so int.Parse gets
                        // the same section index back for both the array write and the removal.
                        TextBlock type = (TextBlock)Pan.Children[3];
                        TextBlock Stat = (TextBlock)Pan.Children[2];
                        TextBox textBox = (TextBox)Pan.Children[1];
                        if (type.Text == "Master")
                        {
                            // The section index is used as is, zero-based: a Master row with index
                            // 2 and typed text "X" sets MasterTransferSections[2] to "X". The text
                            // is stored even when the box is left empty.
                            HMsections.MasterTransferSections[int.Parse(Stat.Text)] = textBox.Text;
                        }
                        else
                        {
                            HMsections.StandbyTransferSections[int.Parse(Stat.Text)] = textBox.Text;
                        }
                        // The entry this row answered: one per type and section index.
                        ConfigureSharedIO.Errors.RemoveAll(y => y.status == int.Parse(Stat.Text) &&
                            y.TypeofError == (type.Text == "Master" ? ErrorType.HMMasterTransferName : ErrorType.HMStandbyTransferName));
                    }
                }
            }
            // Once every transfer name is resolved, shared IO restarts from reading network info.
            // Otherwise the entries left stay until ConnectProject empties them: the project is
            // disconnected and the user corrects the Profinet name and starts again from the
            // Configure button.
            if (ConfigureSharedIO.Errors.Count == 0)
            {
                Working.working = true;
                Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSharedIO.GetControllerNetworkInfo()));
                State = SharedIOState.GetUserData;
                Status.Text = "Configuring HM Software";
                myPanel.Children.Clear();
                myPanel.Visibility = Visibility.Collapsed;
                return;
            }
            // GSD entries and the text-only entries are never removed by this handler, so any one
            // of them keeps Errors non-empty and sends the click down this disconnect path.
            Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Disconnect()));
            State = SharedIOState.Disconnect;
            Status.Text = "Please Correct Profinet Name";
            myPanel.Children.Clear();
            myPanel.Visibility = Visibility.Collapsed;
            ConfigureSoftwareButton.Visibility = Visibility.Visible;
            File.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The row holds only a message, so Ack_Click reads nothing from it; controller is the CPU
        /// name shown in the text.
        /// </summary>
        void HMGSDNotInNetwork(string controller, Error error)
        {
            StackPanel myStackPanel = new StackPanel();
            TextBlock block = new TextBlock();
            block.Text = "Can't find GSD device of shared IO rack in the " + controller + "'s network.\nCheck if all GSD shared IO have the same profiname as the original\n Device missing " + error.device;
            myStackPanel.Children.Add(block);
            myPanel.Children.Add(myStackPanel);
            myPanel.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The order of the four children is what Ack_Click relies on: message, TextBox for the new
        /// name, hidden section index, hidden controller tag. error.status indexes the HMsections
        /// array of the chosen controller to show the area name currently expected.
        /// </summary>
        void HMTransferName(Controller type, Error error)
        {
            StackPanel myStackPanel = new StackPanel();
            TextBlock block = new TextBlock();
            TextBox CPUName = new TextBox();
            TextBlock signature = new TextBlock();
            TextBlock typeMC = new TextBlock();
            signature.Visibility = Visibility.Collapsed;
            typeMC.Visibility = Visibility.Collapsed;
            myStackPanel.Orientation = Orientation.Horizontal;
            CPUName.MinWidth = 20;
            CPUName.MinHeight = 20;
            string M_S = "Master";
            if (type == Controller.Standby)
            {
                M_S = "Standby";
            }
            string transferArea = HMsections.MasterTransferSections[error.status];
            if (type == Controller.Standby)
            {
                transferArea = HMsections.StandbyTransferSections[error.status];
            }
            typeMC.Text = M_S;
            signature.Text = error.status.ToString();
            block.Text = "Can't find a transfer Area for the " + M_S + " for the Shared IO rack " + error.device + "\nMissing transfer area " + transferArea + "\nIf it exists but is a different name please enter it here";
            myStackPanel.Children.Add(block);
            myStackPanel.Children.Add(CPUName);
            myStackPanel.Children.Add(signature);
            myStackPanel.Children.Add(typeMC);
            myPanel.Children.Add(myStackPanel);
            myPanel.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Three children mark a row from wrongCPUName and four a row from missingTransfer; the OK
        /// button is not a StackPanel and is skipped. An empty combo text leaves the stored value
        /// unchanged.
        /// </summary>
        void Error_Click(object sender, RoutedEventArgs e)
        {
            foreach (var x in myPanel.Children)
            {
                var Pan = x as StackPanel;
                if (Pan != null && Pan.Children.Count == 3)
                {
                    var combo = (ComboBox)Pan.Children[1];
                    string value = combo.Text;
                    TextBlock CPUType = (TextBlock)Pan.Children[2];
                    if (value.Length > 0)
                    {
                        // The hidden block holds error.device. If it equals the current master
                        // name, the master name is replaced; any other value replaces the standby
                        // name.
                        if (CPUType.Text == UserInputData.MasterCPUName)
                        {
                            UserInputData.MasterCPUName = value;
                        }
                        else
                        {
                            UserInputData.StandbyCPUName = value;
                        }
                    }

                }
                if (Pan != null && Pan.Children.Count == 4)
                {
                    TextBlock CPUType = (TextBlock)Pan.Children[2];
                    ComboBox Transfer = (ComboBox)Pan.Children[1];
                    TextBlock Signature = (TextBlock)Pan.Children[3];
                    if (Transfer.Text.Length > 0)
                    {
                        // Here child 2 is the hidden device block and child 3 the section number,
                        // which is one-based: a signature of 3 writes index 2. A device that
                        // matches neither CPU name updates nothing.
                        if (CPUType.Text == UserInputData.MasterCPUName)
                        {
                            MainSections.MasterTransferSections[int.Parse(Signature.Text) - 1] = Transfer.Text;
                        }
                        if (CPUType.Text == UserInputData.StandbyCPUName)
                        {
                            MainSections.StandbyTransferSections[int.Parse(Signature.Text) - 1] = Transfer.Text;
                        }
                    }
                }
            }
            // All entries are dropped whether or not their row was answered, and the project is
            // connected again with the updated names.
            ConfigureSoftware.Errors.Clear();
            myPanel.Children.Clear();
            Working.working = true;
            Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.ConnectProject()));
        }
        /// <summary>
        /// error.status is a one-based section number here, unlike the zero-based index used for
        /// shared IO: a status of 1 shows MainSections entry 0. The combo is filled from
        /// ConfigureSoftware.GetTransferNames for the device. The child order of message, combo,
        /// device and number is what Error_Click reads.
        /// </summary>
        void missingTransfer(Controller type, Error error)
        {
            string[] transferArea = MainSections.MasterTransferSections;
            if (type == Controller.Standby)
            {
                transferArea = MainSections.StandbyTransferSections;
            }
            TextBlock block = new TextBlock();
            TextBlock cpu = new TextBlock();
            TextBlock signature = new TextBlock();
            ComboBox combo = new ComboBox();
            foreach (var x in ConfigureSoftware.GetTransferNames(error.device))
            {
                combo.Items.Add(x);
            }
            combo.MinHeight = 20;
            combo.MinWidth = 60;
            block.Text = "Can't find transfer area " + transferArea[error.status - 1] + " in Controller " + error.device;
            cpu.Text = error.device;
            cpu.Visibility = Visibility.Collapsed;
            signature.Text = error.status.ToString();
            signature.Visibility = Visibility.Collapsed;
            StackPanel myStackPanel = new StackPanel();

            myStackPanel.Orientation = Orientation.Horizontal;
            myStackPanel.Children.Add(block);
            myStackPanel.Children.Add(combo);
            myStackPanel.Children.Add(cpu);
            myStackPanel.Children.Add(signature);
            myPanel.Children.Add(myStackPanel);

        }
        /// <summary>
        /// Offers the names returned by ConfigureSoftware.GetCPUNames in a combo. The hidden third
        /// child keeps error.device so Error_Click can tell which stored CPU name to replace.
        /// </summary>
        void wrongCPUName(Controller type, Error error)
        {
            TextBlock title = new TextBlock();
            title.Text = "Can't find controller named " + error.device;
            ComboBox combo = new ComboBox();
            foreach (var x in ConfigureSoftware.GetCPUNames())
            {
                combo.Items.Add(x);
            }
            TextBlock cpu = new TextBlock();
            cpu.Text = error.device;
            cpu.Visibility = Visibility.Collapsed;
            combo.MinWidth = 60;
            combo.MinHeight = 20;
            StackPanel myStackPanel = new StackPanel();
            myStackPanel.Orientation = Orientation.Horizontal;
            myStackPanel.Children.Add(title);
            myStackPanel.Children.Add(combo);
            myStackPanel.Children.Add(cpu);
            myPanel.Children.Add(myStackPanel);
        }
    }
}
