/*
 * Drives the redundant IO configuration one step per call. Each call to Run starts the background
 * job for the step after the one recorded in state, writes a progress label into Done, and
 * advances state to name the job just launched. The sequence verifies the main controllers and
 * reads project data. It then configures, programs and verifies the master, repeats these for the
 * standby, disconnects and finally exports alarms. Every job is handed to Worker as a Func<bool>
 * argument, and passing state by ref lets the caller's variable carry progress between calls.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace S7_1500_Redundancy_Wizard
{
   public static class ConfigureRedundantIOStateMachine
    {
        /// <summary>
        /// BackgroundWorker.RunWorkerAsync throws InvalidOperationException while the worker is
        /// busy, so each call must follow the completion of the job started by the previous one.
        /// After a call, state names the step whose job is now running: a call in VerifyData starts
        /// GetProjectData and leaves state at GetData.
        /// </summary>
        public static void Run(ref RedundantIOState state, ref BackgroundWorker Worker, ref TextBlock Done)
        {
            switch (state)
            {
                case RedundantIOState.Connect:
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.VerifyMainControllers()));
                    state = RedundantIOState.VerifyData;
                    break;
                case RedundantIOState.VerifyData:
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.GetProjectData()));

                    state = RedundantIOState.GetData;
                    break;
                case RedundantIOState.GetData:
                    Done.Text = "Configuring Master Software";
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Configure(UserInputData.MasterCPUName, Controller.Master)));
                    state = RedundantIOState.ConfigureMaster;
                    break;
                case RedundantIOState.ConfigureMaster:
                    Done.Text = "Programming Master in Portal";
                    // ConfigureSoftware.status picks the job for this step: a status of 1 starts
                    // UpdateDB, any other value starts Program. Either way state moves on to
                    // ProgramMaster.
                    if (ConfigureSoftware.status != 1)
                    {
                        Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Program()));
                    }
                    if (ConfigureSoftware.status == 1)
                    {
                        Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.UpdateDB()));
                    }
                    state = RedundantIOState.ProgramMaster;
                    break;
                case RedundantIOState.ProgramMaster:
                    Done.Text = "Verifying Master";
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Verification()));
                    state = RedundantIOState.MasterValidate;
                    break;
                case RedundantIOState.MasterValidate:
                    Done.Text = "Configuring Standby Software";
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Configure(UserInputData.StandbyCPUName, Controller.Standby)));
                    state = RedundantIOState.ConfigureStandby;
                    break;
                case RedundantIOState.ConfigureStandby:
                    Done.Text = "Programming Standby in portal";
                    // Same choice as in the master step, made here for the standby project.
                    if (ConfigureSoftware.status != 1)
                    {
                        Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Program()));
                    }
                    if (ConfigureSoftware.status == 1)
                    {
                        Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.UpdateDB()));
                    }
                    state = RedundantIOState.ProgramStandby;
                    break;
                case RedundantIOState.ProgramStandby:
                    Done.Text = "Verifying Standby";
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Verification()));
                    state = RedundantIOState.StandbyValidate;
                    break;
                case RedundantIOState.StandbyValidate:
                    Done.Text = "Disconnecting";
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.Disconnect()));
                    state = RedundantIOState.Disconnect;
                    break;
                case RedundantIOState.Disconnect:
                    Done.Text = "Done";
                    // The working flag is cleared when the final label is shown, while the alarm
                    // export is still handed to the worker.
                    Working.working = false;
                    Worker.RunWorkerAsync(new Func<bool>(() => ConfigureSoftware.AlarmExport()));
                    state = RedundantIOState.Done;
                    break;
                // Done is terminal: further calls start no job and leave state unchanged.
                case RedundantIOState.Done:
                    break;
            }
        }
    }
}
