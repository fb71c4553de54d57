using System;
using System.Collections.Generic;
using System.Reflection;
using S7_1500_Redundancy_Wizard;

namespace WizardRunner
{
    /// <summary>
    /// Runs the wizard's configuration steps in the order its state machines run them, as page 12
    /// of the redundant-IO setup or page 23 of the shared-IO setup does, but without WPF. It must
    /// sit in the wizard's folder, which is then the program's folder the steps read from.
    /// Arguments: "redundant" or "shared", then Field=Value settings of UserInputData as the pages
    /// set them, Untick=name for a head module the user leaves unticked, Until=step to stop
    /// after a step and Answer=name for a second pass after OK on page 23's shared-IO errors, with
    /// name entered in every transfer-name row. It prints each step, then the CPU names and both
    /// error lists.
    /// </summary>
    static class Program
    {
        static bool shared;
        static string until;
        static string answer;

        static int Main(string[] args)
        {
            shared = args[0] == "shared";
            List<string> unticked = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                string[] setting = args[i].Split(new[] { '=' }, 2);
                if (setting[0] == "Untick")
                    unticked.Add(setting[1]);
                else if (setting[0] == "Until")
                    until = setting[1];
                else if (setting[0] == "Answer")
                    answer = setting[1];
                else
                {
                    FieldInfo field = typeof(UserInputData).GetField(setting[0]);
                    field.SetValue(null, Convert.ChangeType(setting[1], field.FieldType));
                }
            }

            bool done = run(unticked, true);
            if (!done && answer != null)
                done = again(unticked);
            Console.WriteLine("done {0}", done);
            Console.WriteLine("cpus {0}", string.Join(",", ConfigureSoftware.GetCPUNames()));
            foreach (Error error in ConfigureSoftware.Errors)
                print("ConfigureSoftware", error);
            foreach (Error error in ConfigureSharedIO.Errors)
                print("ConfigureSharedIO", error);
            return 0;
        }

        /// <summary>
        /// False when a page would stop: after a step that leaves errors, or at Until.
        /// </summary>
        static bool run(List<string> unticked, bool connect)
        {
            if (connect && !step("ConnectProject", ConfigureSoftware.ConnectProject) ||
                !step("VerifyMainControllers", ConfigureSoftware.VerifyMainControllers))
                return false;
            if (shared)
            {
                if (!step("GetHMDevices", ConfigureSharedIO.GetHMDevices))
                    return false;
                foreach (string name in unticked)
                    ConfigureSharedIO.Controllers.Remove(name);
                if (!step("CheckHMData", ConfigureSharedIO.CheckHMData) ||
                    !step("GetControllerNetworkInfo", ConfigureSharedIO.GetControllerNetworkInfo) ||
                    !step("ConfigureHMSoftware", ConfigureSharedIO.ConfigureHMSoftware))
                    return false;
            }
            else if (!step("GetProjectData", ConfigureSoftware.GetProjectData))
            {
                return false;
            }

            foreach (Controller type in new[] { Controller.Master, Controller.Standby })
            {
                string cpu = type == Controller.Master ? UserInputData.MasterCPUName : UserInputData.StandbyCPUName;
                if (!step("Configure", () => ConfigureSoftware.Configure(cpu, type)))
                    return false;
                if (shared && !step("HMControllers", () => ConfigureSharedIO.HMControllers(cpu, type)))
                    return false;
                bool programmed = ConfigureSoftware.status == 1
                    ? step("UpdateDB", ConfigureSoftware.UpdateDB)
                    : step("Program", ConfigureSoftware.Program);
                if (!programmed || !step("Verification", ConfigureSoftware.Verification))
                    return false;
            }

            return (!shared || step("MapHMAddresses", ConfigureSharedIO.MapHMAddresses)) &&
                step("Disconnect", ConfigureSoftware.Disconnect) &&
                step("AlarmExport", ConfigureSoftware.AlarmExport);
        }

        /// <summary>
        /// OK on the shared-IO errors the page shows (printed first), as Ack_Click answers them:
        /// each transfer-name entry gets the answer and goes. With none left the page reads the
        /// network info and goes on from VerifyMainControllers; else it disconnects, prints the
        /// entries kept, and Configure starts again from ConnectProject.
        /// </summary>
        static bool again(List<string> unticked)
        {
            foreach (Error error in ConfigureSharedIO.Errors)
            {
                print("ConfigureSharedIO", error);
                if (error.TypeofError == ErrorType.HMMasterTransferName)
                    HMsections.MasterTransferSections[error.status] = answer;
                if (error.TypeofError == ErrorType.HMStandbyTransferName)
                    HMsections.StandbyTransferSections[error.status] = answer;
            }
            ConfigureSharedIO.Errors.RemoveAll(x => x.TypeofError == ErrorType.HMMasterTransferName || x.TypeofError == ErrorType.HMStandbyTransferName);
            if (ConfigureSharedIO.Errors.Count == 0)
                return step("GetControllerNetworkInfo", ConfigureSharedIO.GetControllerNetworkInfo) && run(unticked, false);
            step("Disconnect", ConfigureSoftware.Disconnect);
            Console.WriteLine("kept {0}", ConfigureSharedIO.Errors.Count);
            return run(unticked, true);
        }

        static bool step(string name, Func<bool> job)
        {
            Console.WriteLine("step {0} {1} status {2}", name, job(), ConfigureSoftware.status);
            // Pages 12 and 23 stop on either list.
            bool errors = ConfigureSoftware.Errors.Count != 0 || ConfigureSharedIO.Errors.Count != 0;
            return !errors && name != until;
        }

        static void print(string list, Error error)
        {
            Console.WriteLine("error {0} {1} {2} {3}", list, error.TypeofError, error.status, (error.device ?? "").Replace("\n", " "));
        }
    }
}
