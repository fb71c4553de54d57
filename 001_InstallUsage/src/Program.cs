using System;
using Microsoft.Win32;
using System.Security.Principal;
using System.IO;
using System.Threading;

namespace InstallUsage
{
    class Program
    {
        private const string sKEY_AP13_OPENCMD = @"HKEY_CLASSES_ROOT\TIAP13_project_file\shell\TIAP13\command";
        private const string sBinDir = @"\bin\Siemens.Automation.Portal.exe";
        private const string sUsageDest = @"PublicAPI\V13 SP1\SR1500Wiz\";
        private const string sUsageFile = @"SiemensTIAOpennessUsage.xml";

        static void Main(string[] args)
        {
            string sDir = "";
            string sCmdLine = "";

            Console.WriteLine("InstallUsage (C) Copyright 2017 Example Corp, all rights reserved.");
            Console.WriteLine("Part of SR1500WizardSetup, copies SiemensTIAOpennessUsage.xml file from cwd to subdirectory of TIA Portal installation directory.");

            // Without arguments sCmdLine stays empty, so no install or remove happens; with the
            // command alone the file is taken from the current directory.
            if ((args != null) && (args.Length >= 1))
            {
                sCmdLine = args[0].ToLower();
                // for now, concatenate remaining command line args that could be paths
                for (int i = 1; i < args.Length; i++)
                {
                    // Arguments are rejoined with single spaces, so a source path that the shell
                    // split at spaces is rebuilt.
                    if (sDir.Length > 0)
                        sDir += " ";
                    sDir += args[i];
                }
            }

            // normally passed as the full path to the file from the installer
            // if done with ends with "\", function call will accept for both src or dst
            if (sDir.Equals(""))
                sDir = sUsageFile;
            else
                sDir += sUsageFile;


            // tell .Net to get the Windows principal for the current thread
            AppDomain.CurrentDomain.SetPrincipalPolicy(
                    PrincipalPolicy.WindowsPrincipal);

            // Get a WindowsPrincipal for the current thread
            WindowsPrincipal wprincipal = (WindowsPrincipal)
                                 Thread.CurrentPrincipal;
            //Determine if the current thread is running with administrator privileges
            if (wprincipal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                string sUsageDir = "";
                string sRegCmdLine;

                // get current command line to launch TIAPortal related to tia project files
                sRegCmdLine = (string)Registry.GetValue(sKEY_AP13_OPENCMD, "", "");
                // GetValue returns null when the key is missing and "" when the default value is
                // missing; both are treated as not installed.
                if (string.IsNullOrEmpty(sRegCmdLine))
                {
                    Console.WriteLine("Unable to find registry key {0} giving destination directory", sKEY_AP13_OPENCMD);
                }
                else
                {
                    // parse command line to remove any built in arguments and arguments
                    if (sRegCmdLine.Substring(0, 1).Equals("\""))
                    {
                        int iPos;
                        // Case-insensitive search for the executable path, so it matches however
                        // the install folder is cased in the registry.
                        iPos = sRegCmdLine.IndexOf(sBinDir, StringComparison.CurrentCultureIgnoreCase);
                        if (iPos >= 0)
                            sUsageDir = sRegCmdLine.Substring(1, iPos) + sUsageDest;
                    }
                }

                // sCmdLine was lowercased, so "Install" and "INSTALL" match too.
                if (sCmdLine.Equals("install") && !sUsageDir.Equals(""))
                {
                    try
                    {
                        // This does nothing if the folder already exists.
                        Directory.CreateDirectory(Path.GetFullPath(sUsageDir));
                        // Overwriting lets a reinstall replace an existing file.
                        File.Copy(sDir, Path.GetFullPath(sUsageDir) + sUsageFile, true);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(@"error copying");
                        Console.WriteLine(sDir);
                        Console.WriteLine(e.Message);
                    }
                }
                else if (sCmdLine.Equals("remove") && !sUsageDir.Equals(""))
                {
                    try
                    {
                        // A file that is already gone does not raise an error here.
                        File.Delete(Path.GetFullPath(sUsageDir) + sUsageFile);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(@"error deleting {0}, {1}", sUsageDir + sUsageFile, e.Message);
                    }
                }
                else
                {
                    Console.WriteLine(@"command not executed: cmd = {0}, dest = {1}", sCmdLine, sUsageDir + sUsageFile);
                }
            }
            else
            {
                Console.WriteLine("This program requires administrator privileges to run");
            }
        }
    }
}
