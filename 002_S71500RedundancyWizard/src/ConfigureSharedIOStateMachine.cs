/*
 * Runs a fixed sequence of configuration steps, one step per call. Each call reads State, queues
 * the matching step on the worker as a Func<bool>, updates the status text, and moves State on to
 * the step it just started. The page's worker-completion handler calls Run again after each step
 * finishes, so the chain goes: main controllers, head-module devices, the user's selection,
 * network data, then configure, program and verify for the master and again for the standby, then
 * the address map, disconnect and alarm export. BackgroundWorker.RunWorkerAsync throws when the
 * worker is busy, so each call must come only after the previous step has completed.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace S7_1500_Redundancy_Wizard
{
    public static class ConfigureSharedIOStateMachine
    {
        /// <summary>
        /// State is passed by reference so the caller's field keeps the advanced value for the next
        /// completion. Its value names the step now running, not the one still to do.
        /// </summary>
        public static void Run(ref SharedIOState State, ref BackgroundWorker Worker,ref TextBlock Status)
        {
            switch (State)
            {
                // This case is reached after the project connection completes. It checks the main
                // controllers and keeps the status text shown by the page.
                case SharedIOState.Connect:
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.VerifyMainControllers(); 
                    }));

                    State = SharedIOState.CheckMainControllers;
                    break;

                case SharedIOState.CheckMainControllers:
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSharedIO.GetHMDevices();
                    }));
                    Status.Text = "Getting Possible Shared IO devices";
                    State = SharedIOState.GetHMDevices;
                    break;

                // No worker is started here, so the chain pauses. The page has already built the
                // device checkboxes. The Select click starts the next step itself and sets State
                // to FilterHMDone, so the FilterHM value set here only falls through to default if
                // Run is called while it is still set.
                case SharedIOState.GetHMDevices:
                    Status.Text = "Please Select the modules that are Shared IO";
                    State = SharedIOState.FilterHM;
                    break;

                case SharedIOState.FilterHMDone:
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSharedIO.GetControllerNetworkInfo();
                    }));
                    State = SharedIOState.GetUserData; 
                    break;

                case SharedIOState.GetUserData: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSharedIO.ConfigureHMSoftware();
                    }));
                    State = SharedIOState.ConfigureHMSoftware; 
                    break;

                // The master controller is set up first, named by UserInputData.MasterCPUName. The
                // standby follows the same configure, shared IO, program and verify steps under
                // its own name.
                case SharedIOState.ConfigureHMSoftware: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.Configure(UserInputData.MasterCPUName, Controller.Master);
                    }));
                    Status.Text = "Configuring Master Controller Software";
                    State = SharedIOState.ConfigureMaster;
                    break;

                case SharedIOState.ConfigureMaster: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSharedIO.HMControllers(UserInputData.MasterCPUName, Controller.Master);
                    }));
                    Status.Text = "Configuring Master Shared IO Blocks";
                    State = SharedIOState.ConfigureMasterHM;
                    break;

                // ConfigureSoftware.status chooses the step. When it is not 1 a full Program runs,
                // and when it is 1, UpdateDB runs instead.
                case SharedIOState.ConfigureMasterHM: 
                    if (ConfigureSoftware.status != 1)
                    {
                        Worker.RunWorkerAsync(new Func<bool>(() =>
                        {
                            return ConfigureSoftware.Program();
                        }));
                    }
                        if (ConfigureSoftware.status == 1)
                        {
                            Worker.RunWorkerAsync(new Func<bool>(() =>
                            {
                                return ConfigureSoftware.UpdateDB();
                            }));
                        }
                    State = SharedIOState.ProgramMaster; 
                    Status.Text = "Programming Master";
                    break;

                case SharedIOState.ProgramMaster: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.Verification();
                    })); 
                    Status.Text = "Verifying Master";
                    State = SharedIOState.VerifyMaster;
                    break;

                case SharedIOState.VerifyMaster: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.Configure(UserInputData.StandbyCPUName, Controller.Standby);
                    }));
                    State = SharedIOState.ConfigureStandby;
                    Status.Text = "Configuring Standby Software";
                    break;

                case SharedIOState.ConfigureStandby: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSharedIO.HMControllers(UserInputData.StandbyCPUName, Controller.Standby);
                    }));
                    State = SharedIOState.ConfigureStandbyHM;
                    Status.Text = "Configuring Shared IO Standby Software";
                    break;

                // This uses the same status test as the master branch: Program when status is not
                // 1, otherwise UpdateDB.
                case SharedIOState.ConfigureStandbyHM: 
                    if (ConfigureSoftware.status != 1)
                    {
                        Worker.RunWorkerAsync(new Func<bool>(() =>
                        {
                            return ConfigureSoftware.Program();
                        }));
                    }
                        if (ConfigureSoftware.status == 1)
                        {
                            Worker.RunWorkerAsync(new Func<bool>(() =>
                            {
                                return ConfigureSoftware.UpdateDB();
                            }));
                        }
                    State = SharedIOState.ProgramStandby; 
                    Status.Text = "Programming the Standby";
                    break;

                case SharedIOState.ProgramStandby: 
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.Verification() ;
                    })); 
                    Status.Text = "Verifying Standby";
                    State = SharedIOState.VerifyStandby;
                    break;

                case SharedIOState.VerifyStandby:
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSharedIO.MapHMAddresses();
                    }));
                    State = SharedIOState.Map;
                    Status.Text = "Generating Address Map for Shared IO";
                    break;

                // "Done" is shown and Working.working is cleared here, while the disconnect and
                // then the alarm export still run on the next two completions.
                case SharedIOState.Map:
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.Disconnect();
                    }));
                    State = SharedIOState.Disconnect; 
                    Status.Text = "Done";
                    Working.working = false ; 
                    break;

                case SharedIOState.Disconnect:
                    Worker.RunWorkerAsync(new Func<bool>(() =>
                    {
                        return ConfigureSoftware.AlarmExport();
                    }));
                    State = SharedIOState.Done;
                    break;

                // This catches Done, Error, FilterHM and any other value. It starts no worker and
                // clears the working flag, so the chain stops until something resets State.
                default:
                    Working.working = false; 
                    break;
            }
        }
    }
}
