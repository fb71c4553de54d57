/*
 * Starts the InstallUsage.exe built next to the test assembly as a separate Mono process and fakes
 * the registry lookup it makes by giving Mono a registry folder under a temporary root. register
 * writes the shell command value the program reads, run passes arguments and returns standard
 * output, and installed is where the usage XML is expected to land under the portal folder named
 * in that command. The tests check that install copies the file there, that remove deletes it, and
 * that a missing key or missing arguments install nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built InstallUsage.exe under Mono with a registry folder of its own.
    /// </summary>
    public class InstallUsageTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "iu_" + Guid.NewGuid().ToString("N"));
        readonly string portal;
        readonly string source;

        public InstallUsageTests()
        {
            // The portal folder is never created by the tests, so its presence afterwards can only
            // come from the program.
            portal = Path.Combine(root, "Portal V13");
            // The space in this folder name lets a test pass the source path split across two
            // arguments.
            source = Path.Combine(root, "setup files");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "SiemensTIAOpennessUsage.xml"), "<usage/>");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The value name is empty, which makes it the key's default value.
        /// </summary>
        void register(string command)
        {
            // Mono keeps each key as a lower-case folder holding values.xml.
            string key = Path.Combine(root, "registry", "ClassesRoot", "tiap13_project_file", "shell", "tiap13", "command");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                "<values><value name=\"\" type=\"string\">" + System.Security.SecurityElement.Escape(command) + "</value></values>");
        }

        string run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallUsage.exe");
            // Arguments are joined with spaces and not quoted, so a path holding a space reaches
            // the program as two arguments.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            // MONO_IOMAP set to all lets the backslash paths taken from the registry command
            // resolve on the local file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before WaitForExit so a full output pipe cannot stall
                // the child process.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        string installed
        {
            get { return Path.Combine(portal, "PublicAPI", "V13 SP1", "SR1500Wiz", "SiemensTIAOpennessUsage.xml"); }
        }

        [Fact]
        public void InstallCopiesFromASplitFolderNameAndRemoveDeletes()
        {
            // The portal folder is taken from the quoted executable path in this command.
            register("\"" + portal + "\\bin\\Siemens.Automation.Portal.exe\" -o \"%1\"");
            // Splitting "…/setup files/" at its one space gives two arguments that install must
            // join back into one path.
            string[] split = (source + "/").Split(' ');

            run("install", split[0], split[1]);
            Assert.Equal("<usage/>", File.ReadAllText(installed));

            run("remove", source + "/");
            Assert.False(File.Exists(installed));
        }

        [Fact]
        public void RefusesWithoutRegistryKeyOrArguments()
        {
            Assert.Contains("Unable to find registry key", run("install", source + "/"));
            Assert.False(Directory.Exists(portal));

            register("\"" + portal + "\\bin\\Siemens.Automation.Portal.exe\"");
            // With a key present but no arguments, the program prints its refusal and copies
            // nothing.
            Assert.Contains("command not executed", run());
            Assert.False(File.Exists(installed));
        }
    }
}
