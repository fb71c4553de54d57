using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A temporary copy of the built wizard (its program folder with the payload) holding the test
    /// runner, and a copy of a project (the stand-in's example) next to it. Run starts the runner
    /// under Mono, so the wizard's folder is the program's folder, as when it runs for real.
    /// </summary>
    public sealed class WizardJob : IDisposable
    {
        public const string Interface = "http://www.siemens.com/automation/Openness/SW/Interface/v1";
        public const string FlgNet = "http://www.siemens.com/automation/Openness/SW/NetworkSource/FlgNet/v1";

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "wizard_" + Guid.NewGuid().ToString("N"));
        public readonly string Program;
        readonly string project;

        public WizardJob(string example = "Example.ap13")
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string configuration = new DirectoryInfo(output).Parent.Name;
            string wizard = Path.Combine(output, "..", "..", "..", "..", "002_S71500RedundancyWizard", "src", "bin", configuration, "net48");
            Program = Path.Combine(Dir, "Wizard");
            copy(wizard, Program);
            File.Copy(Path.Combine(output, "WizardRunner.exe"), Path.Combine(Program, "WizardRunner.exe"));
            project = Path.Combine(Dir, "Project.ap13");
            File.Copy(TempProject.Data(example), project);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string dir in Directory.GetDirectories(from))
                copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        /// <summary>
        /// The project file as it is now, after Disconnect saved it.
        /// </summary>
        public XmlDocument Project
        {
            get { return TempProject.Load(project); }
        }

        public void Edit(Action<XmlDocument> change)
        {
            XmlDocument doc = Project;
            change(doc);
            doc.Save(project);
        }

        public static XmlElement Cpu(XmlDocument doc, string name)
        {
            return (XmlElement)doc.SelectSingleNode("/Project/Device/DeviceItem[@Name='" + name + "']");
        }

        /// <summary>
        /// The AttributeList of a block anywhere in the CPU's program blocks, null when absent.
        /// </summary>
        public static XmlElement Block(XmlDocument doc, string cpu, string name)
        {
            return (XmlElement)Cpu(doc, cpu).SelectSingleNode("ProgramBlocks//Document/*/AttributeList[Name='" + name + "']");
        }

        /// <summary>
        /// Adds a global data block with one Int member (none when empty) to the CPU's root folder.
        /// </summary>
        public static void AddDataBlock(XmlDocument doc, string cpu, int number, string layout = "Standard", bool empty = false)
        {
            XmlDocument db = new XmlDocument();
            db.LoadXml("<Document><SW.DataBlock><AttributeList><DatablockType>GlobalDB</DatablockType><DownloadWithoutReinit>false</DownloadWithoutReinit>" +
                "<Interface><Sections xmlns='" + Interface + "'><Section Name='Static'>" + (empty ? "" : "<Member Name='Value' Datatype='Int' />") +
                "</Section></Sections></Interface><MemoryLayout>" + layout + "</MemoryLayout><MemoryReserve>100</MemoryReserve><Name>Data_" + number +
                "</Name><Number>" + number + "</Number></AttributeList></SW.DataBlock></Document>");
            XmlNode blocks = Cpu(doc, cpu).SelectSingleNode("ProgramBlocks");
            blocks.InsertBefore(doc.ImportNode(db.DocumentElement, true), blocks.FirstChild);
        }

        /// <summary>
        /// Runs the configuration as the named setup's page does, with UserInputData set as the
        /// redundant-IO pages set it and then as settings gives; returns what the runner printed.
        /// </summary>
        public string Run(string job, params string[] settings)
        {
            List<string> args = new List<string> { Path.Combine(Program, "WizardRunner.exe"), job,
                // The file dialog gives a Windows path; AlarmExport cuts it at its last backslash.
                "FilePath=" + Dir + "\\Project.ap13", "MasterCPUName=PLC_Master", "StandbyCPUName=PLC_Standby",
                "SingleIO=False", "singleTransfer=False", "LastM=50" };
            args.AddRange(settings);
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Join(" ", args.Select(x => "\"" + x + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.WorkingDirectory = Dir;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                System.Threading.Tasks.Task<string> error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, error.Result);
                return output;
            }
        }

        /// <summary>
        /// The "error list type status device" lines of a run.
        /// </summary>
        public static string[] Errors(string output)
        {
            return output.Split('\n').Where(x => x.StartsWith("error ")).Select(x => x.Trim()).ToArray();
        }
    }
}
