/*
 * Runs the shared-IO configuration of WizardJob against SharedIO.ap13, with the SingleIO setup
 * always placed ahead of each test's own settings. Tests edit the head module's devices, proxies
 * or subnets through Edit and run the job. They then check the error lines and the last step, and
 * read back HM_CONFIG offsets, cache array sizes, each CPU's address blocks and the network text
 * files. The helpers startValue, startValues and datatype read member values and types from saved
 * blocks through the i prefix. removeArea deletes one of HM_1's transfer areas.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shared-IO configuration (page 23, or the existing-project page with Shared IO ticked)
    /// on tests/data/SharedIO.ap13: head module HM_1 (CPU PLCHM, PROFINET name hm1) with 4 input
    /// and 8 output bytes of local IO, and its GSD proxies on the master's and the standby's subnet.
    /// </summary>
    public class SharedIOTests
    {
        /// <summary>
        /// These settings go before every test's own settings through run, so each test runs in
        /// single-IO mode with these CPU names.
        /// </summary>
        static readonly string[] setup = { "SingleIO=True", "MasterCPUName=PLCMaster", "StandbyCPUName=PLCStandby" };

        /// <summary>
        /// Only the i prefix is registered, because no query in this class uses network elements.
        /// </summary>
        readonly XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());

        public SharedIOTests()
        {
            ns.AddNamespace("i", WizardJob.Interface);
        }

        /// <summary>
        /// Concat keeps the order, so the fixed setup comes first and the test's settings follow
        /// it.
        /// </summary>
        static string run(WizardJob job, params string[] settings)
        {
            return job.Run("shared", setup.Concat(settings).ToArray());
        }

        /// <summary>
        /// Unlike the redundant tests' helper, this one searches at any depth with .// and returns
        /// the first matching member's value.
        /// </summary>
        string startValue(XmlDocument doc, string cpu, string db, string member)
        {
            return WizardJob.Block(doc, cpu, db).SelectSingleNode(".//i:Member[@Name='" + member + "']/i:StartValue", ns).InnerText;
        }

        /// <summary>
        /// Datatype is an unprefixed attribute, so it is matched with no namespace even though the
        /// member itself needs the i prefix.
        /// </summary>
        string datatype(XmlDocument doc, string cpu, string db, string member)
        {
            return WizardJob.Block(doc, cpu, db).SelectSingleNode(".//i:Member[@Name='" + member + "']/@Datatype", ns).Value;
        }

        /// <summary>
        /// Takes the first transfer area with that name anywhere under HM_1; a missing name throws
        /// a NullReferenceException.
        /// </summary>
        static void removeArea(XmlDocument doc, string name)
        {
            XmlNode area = doc.SelectSingleNode("//Device[@Name='HM_1']//InternalDeviceItem[@Name='" + name + "']");
            area.ParentNode.RemoveChild(area);
        }

        [Fact]
        public void ConfiguresTheHeadModuleAndBothCpus()
        {
            using (WizardJob job = new WizardJob("SharedIO.ap13"))
            {
                string output = run(job);
                Assert.Empty(WizardJob.Errors(output));
                Assert.Contains("done True", output);

                XmlDocument saved = job.Project;
                // HM_CONFIG comes first so that Skip(1) below leaves only the cache blocks.
                string[] hmBlocks = { "HM_CONFIG", "MSControl_M_Cache", "MSControl_S_Cache", "Master_Q_Cache", "Standby_Q_Cache", "Local_Q_Cache", "Master_I_Cache", "Standby_I_Cache" };
                XmlNode folder = WizardJob.Cpu(saved, "PLCHM").SelectSingleNode("ProgramBlocks/Folder[@Name='Redundancy_Head_Module_Blocks']");
                // Both lists are sorted before comparing, so the folder must hold exactly these
                // block names in any order.
                Assert.Equal(hmBlocks.OrderBy(x => x), folder.SelectNodes("Document/*/AttributeList/Name").Cast<XmlNode>().Select(x => x.InnerText).OrderBy(x => x));

                string[] config = { "TOTAL_I_BYTES=4", "TOTAL_Q_BYTES=8", "LOCAL_I_OFFSET=0", "LOCAL_Q_OFFSET=0",
                    "IDEVICE_MASTER_Q_OFFSET=10", "IDEVICE_MASTER_I_OFFSET=10", "IDEVICE_STANDBY_Q_OFFSET=30", "IDEVICE_STANDBY_I_OFFSET=30",
                    "IDEVICE_MASTER_SYNC_OFFSET=20", "IDEVICE_STANDBY_SYNC_OFFSET=40", "MASTER_ALARM=20", "STANDBY_ALARM=40" };
                // Each key is paired with its saved value, so a mismatch shows which member
                // differs. The master's areas start at 10, the standby's at 30, and each alarm
                // offset equals its sync offset.
                Assert.Equal(config, config.Select(x => x.Split('=')[0]).Select(x => x + "=" + startValue(saved, "PLCHM", "HM_CONFIG", x)));
                // HM_CONFIG has one member per cache, named after it, that holds that cache's
                // block number.
                foreach (string cache in hmBlocks.Skip(1))
                    Assert.Equal(WizardJob.Block(saved, "PLCHM", cache)["Number"].InnerText, startValue(saved, "PLCHM", "HM_CONFIG", cache));
                foreach (string cache in new[] { "Master_Q_Cache", "Standby_Q_Cache", "Local_Q_Cache" })
                    Assert.Equal("Array[0..7] of Byte", datatype(saved, "PLCHM", cache, "ByteArray"));
                foreach (string cache in new[] { "Master_I_Cache", "Standby_I_Cache" })
                    Assert.Equal("Array[0..3] of Byte", datatype(saved, "PLCHM", cache, "ByteArray"));

                // Each CPU reads its own sections of the head module's proxy on its subnet.
                foreach (string cpu in new[] { "PLCMaster", "PLCStandby" })
                {
                    // The leading digit differs by CPU, so the master expects 110 and 120 while
                    // the standby expects 210 and 220.
                    string offset = cpu == "PLCMaster" ? "1" : "2";
                    Assert.Equal(offset + "10", startValue(saved, cpu, "IO_ADDRESSES", "IntArray"));
                    Assert.Equal(offset + "20", startValue(saved, cpu, "ALARM_AREAS", "I_ADDRESS"));
                    Assert.Equal("5", startValue(saved, cpu, "ALARM_AREAS", "DEVICE_NUMBER"));
                    Assert.Equal("2", startValue(saved, cpu, "ALARM_AREAS", "LENGTH"));
                    string network = cpu == "PLCMaster" ? "PNIE_M" : "PNIE_S";
                    // One text file is written per CPU and network. Carriage returns are stripped
                    // so the comparison does not depend on line endings, and the master's ranges
                    // read 100 to 108.
                    Assert.Equal("Name: hm1\nInput Start Address " + offset + "00 Input End Address " + offset + "08\nOutput Start Address " + offset + "00 Output End Address " + offset + "08",
                        File.ReadAllText(Path.Combine(job.Program, cpu + "_" + network + ".txt")).Replace("\r", "").Trim());
                }
                Assert.True(File.Exists(Path.Combine(job.Dir, "HMAlarms.xlsx")));
            }
        }

        [Fact]
        public void HeadModulesOnTwoSubnetsOfACpuGetAnEntryEach()
        {
            using (WizardJob job = new WizardJob("SharedIO.ap13"))
            {
                // A second head module, hm2, whose master proxy is on a second subnet of PLCMaster.
                job.Edit(doc =>
                {
                    // HM_2 is a deep copy of HM_1, and its CPU is renamed to PLCHM2 so the two
                    // head modules can be told apart.
                    XmlElement hm2 = (XmlElement)doc.DocumentElement.AppendChild(doc.SelectSingleNode("//Device[@Name='HM_1']").CloneNode(true));
                    hm2.SetAttribute("Name", "HM_2");
                    ((XmlElement)hm2.SelectSingleNode("DeviceItem[@Name='PLCHM']")).SetAttribute("Name", "PLCHM2");
                    foreach (string proxy in new[] { "HM_GSD_M", "HM_GSD_S" })
                    {
                        // Each proxy copy has every address start raised by 200. The XPath starts
                        // at the document root and finds the copy because its new name has already
                        // been set.
                        XmlElement copy = (XmlElement)doc.DocumentElement.AppendChild(doc.SelectSingleNode("//Device[@Name='" + proxy + "']").CloneNode(true));
                        copy.SetAttribute("Name", proxy + "2");
                        foreach (XmlAttribute start in copy.SelectNodes("//Device[@Name='" + proxy + "2']//Address/@StartAddress"))
                            start.Value = (int.Parse(start.Value) + 200).ToString();
                    }
                    // All PROFINET device names in the three copies become hm2, so the copied
                    // proxies are linked to HM_2.
                    foreach (XmlAttribute name in doc.SelectNodes("//Device[@Name='HM_2' or @Name='HM_GSD_M2' or @Name='HM_GSD_S2']//Attribute[@Name='_PUBLIC_ProfinetDeviceName']/@Value"))
                        name.Value = "hm2";
                    // Only the master proxy moves to the new subnet, while the standby proxy copy
                    // stays on the original subnet.
                    doc.SelectSingleNode("//Device[@Name='HM_GSD_M2']//Node/@Subnet").Value = "PN/IE_M2";
                    // The new subnet is cloned from the first Subnet element and placed right
                    // after PN/IE_HM.
                    XmlElement subnet = (XmlElement)doc.DocumentElement.InsertAfter(doc.SelectSingleNode("/Project/Subnet").CloneNode(true), doc.SelectSingleNode("/Project/Subnet[@Name='PN/IE_HM']"));
                    subnet.SetAttribute("Name", "PN/IE_M2");
                    // PLCMaster gets a second Node on PN/IE_M2, so it reaches hm2's proxy through
                    // a different subnet than hm1's.
                    XmlElement node = (XmlElement)doc.SelectSingleNode("//DeviceItem[@Name='PLCMaster']//Node");
                    ((XmlElement)node.ParentNode.InsertAfter(node.CloneNode(true), node)).SetAttribute("Subnet", "PN/IE_M2");
                });
                string output = run(job);
                Assert.Empty(WizardJob.Errors(output));
                Assert.Contains("done True", output);

                // One entry a head module, whichever of the CPU's subnets holds its proxy.
                foreach (string cpu in new[] { "PLCMaster", "PLCStandby" })
                {
                    string offset = cpu == "PLCMaster" ? "1" : "2";
                    // The +200 shift moves the prefix up by 2, so the master expects 0=110 and
                    // 1=310, and the standby expects 0=210 and 1=410.
                    Assert.Equal(new[] { "0=" + offset + "10", "1=" + (int.Parse(offset) + 2) + "10" }, startValues(job.Project, cpu, "IO_ADDRESSES", "IntArray"));
                    Assert.Equal(new[] { "0=" + offset + "20", "1=" + (int.Parse(offset) + 2) + "20" }, startValues(job.Project, cpu, "ALARM_AREAS", "I_ADDRESS"));
                }
            }
        }

        /// <summary>
        /// Returns every StartValue of an array member as "Path=value", in document order.
        /// </summary>
        string[] startValues(XmlDocument doc, string cpu, string db, string member)
        {
            return WizardJob.Block(doc, cpu, db).SelectNodes(".//i:Member[@Name='" + member + "']/i:StartValue", ns).Cast<XmlElement>().Select(x => x.GetAttribute("Path") + "=" + x.InnerText).ToArray();
        }

        [Fact]
        public void CheckHMDataReportsMissingAreasAndProxies()
        {
            using (WizardJob job = new WizardJob("SharedIO.ap13"))
            {
                job.Edit(doc =>
                {
                    // Two of HM_1's transfer areas are removed, and CheckHMData reports three
                    // errors against PLCHM.
                    removeArea(doc, "MASTER_SYNC_BLOCK");
                    removeArea(doc, "STANDBY_ALARM");
                });
                Assert.Equal(new[] { "error ConfigureSharedIO WrongTransferCount 6 PLCHM", "error ConfigureSharedIO HMMasterTransferName 2 PLCHM", "error ConfigureSharedIO HMStandbyTransferName 3 PLCHM" },
                    WizardJob.Errors(run(job)));

                // Once HM_1 is renamed hm2, no proxy carries its PROFINET name, so neither CPU
                // finds it. The run ends at CheckHMData.
                job.Edit(doc => doc.SelectSingleNode("//Device[@Name='HM_1']//Attribute[@Name='_PUBLIC_ProfinetDeviceName']/@Value").Value = "hm2");
                string output = run(job);
                Assert.Contains("error ConfigureSharedIO HMGSDNotInMaster -1 PLCHM", WizardJob.Errors(output));
                Assert.Contains("error ConfigureSharedIO HMGSDNotInStandby -1 PLCHM", WizardJob.Errors(output));
                Assert.Contains("step CheckHMData", output.Split('\n').Last(x => x.StartsWith("step")));

                // A head module the user leaves unticked is not checked.
                Assert.Empty(WizardJob.Errors(run(job, "Untick=PLCHM", "Until=CheckHMData")));
            }
        }

        [Fact]
        public void ASecondPassAfterOkStartsAfresh()
        {
            using (WizardJob job = new WizardJob("SharedIO.ap13"))
            {
                // The head module's MASTER_Q_IO area is named MQ_IO; the user enters that name and
                // presses OK, and the page goes on from VerifyMainControllers in the same session.
                job.Edit(doc =>
                {
                    XmlElement area = (XmlElement)doc.SelectSingleNode("//Device[@Name='HM_1']//InternalDeviceItem[@Name='MASTER_Q_IO']");
                    area.SetAttribute("Name", "MQ_IO");
                    ((XmlElement)area["Address"]).SetAttribute("StartAddress", "50");
                });
                // Answer supplies the renamed area, so the name error is reported once and the run
                // still completes.
                string output = run(job, "Answer=MQ_IO");
                Assert.Equal(new[] { "error ConfigureSharedIO HMMasterTransferName 0 PLCHM" }, WizardJob.Errors(output));
                Assert.Contains("done True", output);
                // The master Q offset now follows the renamed area's start address of 50.
                Assert.Equal("50", startValue(job.Project, "PLCHM", "HM_CONFIG", "IDEVICE_MASTER_Q_OFFSET"));

                // Entries no row answers are kept after the Disconnect; Configure starts again from
                // ConnectProject, which empties the list, so CheckHMData reports each once more.
                job.Edit(doc => doc.SelectSingleNode("//Device[@Name='HM_1']//Attribute[@Name='_PUBLIC_ProfinetDeviceName']/@Value").Value = "hm2");
                output = run(job, "Answer=MQ_IO");
                // The output reports "kept 2" for the two unanswered entries, and each is reported
                // again by CheckHMData, so HMGSDNotInMaster appears twice.
                Assert.Contains("kept 2", output);
                Assert.Contains("step CheckHMData", output.Split('\n').Last(x => x.StartsWith("step")));
                Assert.Equal(2, WizardJob.Errors(output).Count(x => x.Contains("HMGSDNotInMaster")));
            }
        }

        [Fact]
        public void TransferAreasAndModulesAreCheckedAgainstTheTransferStart()
        {
            using (WizardJob job = new WizardJob("SharedIO.ap13"))
            {
                // With the transfer start moved to 2048, every error is an MSXferMisconfig.
                // STANDBYQ sits 512 above the start, so it is expected at 2560, while the project
                // still has 1536, which is 1024 plus 512.
                string[] errors = WizardJob.Errors(run(job, "MSXferStart=2048", "Until=GetControllerNetworkInfo"));
                Assert.NotEmpty(errors);
                Assert.All(errors, x => Assert.StartsWith("error ConfigureSharedIO MSXferMisconfig", x));
                Assert.Contains(errors, x => x.Contains("STANDBYQ not configured as instructed by wizard.  Should be at offset 2560 in both CPUs, project configured for 1536 in PLCMaster"));

                job.Edit(doc =>
                {
                    // Moving MASTER_Q_IO to 1020 makes its 8 output bytes end at 1027, past the
                    // default transfer start of 1024.
                    doc.SelectSingleNode("//Device[@Name='HM_GSD_M']//DeviceItem[@Name='MASTER_Q_IO']/Address/@StartAddress").Value = "1020";
                    // A GSD configuration name without '_' names no CPU.
                    doc.SelectSingleNode("//Device[@Name='HM_GSD_M']//DeviceItem/@ConfigObjectTypeName").Value = "GSDML-HM-iDevice.xml";
                });
                // Only the overlap is reported; the renamed configuration, which has no '_', names
                // no CPU.
                Assert.Equal(new[] { "error ConfigureSharedIO IOXferOverlap 0 Module hm1.MASTER_Q_IO address Q1027 overlapping M/S transfer start at 1024" },
                    WizardJob.Errors(run(job, "Until=GetControllerNetworkInfo")));
            }
        }

        [Fact]
        public void HeadModuleHoldingItsBlocksIsRebuiltFromItsOwnExport()
        {
            using (WizardJob job = new WizardJob("SharedIO.ap13"))
            {
                Assert.Empty(WizardJob.Errors(run(job)));
                job.Edit(doc => doc.SelectSingleNode("//DeviceItem[@Name='DI module_1']/Address/@Length").Value = "48");

                string output = run(job);
                Assert.Empty(WizardJob.Errors(output));
                Assert.Contains("step UpdateDB True", output);
                Assert.Contains("done True", output);

                XmlDocument saved = job.Project;
                Assert.Equal("6", startValue(saved, "PLCHM", "HM_CONFIG", "TOTAL_I_BYTES"));
                Assert.Equal("Array[0..5] of Byte", datatype(saved, "PLCHM", "Master_I_Cache", "ByteArray"));
                // The rebuild leaves exactly one HM_CONFIG and keeps the HM tags tag table.
                Assert.Equal(1, WizardJob.Cpu(saved, "PLCHM").SelectNodes("ProgramBlocks//AttributeList[Name='HM_CONFIG']").Count);
                Assert.NotNull(WizardJob.Cpu(saved, "PLCHM").SelectSingleNode("TagTables/Document/*/AttributeList[Name='HM tags']"));
                // The export went to HeadModule\\User, which is emptied again.
                string hm = Path.Combine(job.Program, "HeadModule");
                // Both the User folder and any User* files beside it must be gone after the run.
                Assert.Empty(Directory.GetFiles(Path.Combine(hm, "User")));
                Assert.Empty(Directory.GetFiles(hm, "User*"));
            }
        }
    }
}
