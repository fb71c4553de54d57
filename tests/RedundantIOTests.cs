/*
 * Runs the redundant-IO configuration of WizardJob from start to finish on a two-CPU project and
 * checks the result. Each test makes a new job, may change the project XML through Edit, and then
 * calls Run with "redundant" and optional settings. It checks the text output through Errors and
 * the step and done lines, then reads the saved project back through Project. Edit must come
 * before the Run it should affect, and Project is read after that Run. The shared cpus array and
 * the ns prefixes are what every per-CPU loop and XPath query here depend on.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The redundant-IO configuration (page 12, or the existing-project page with Shared IO
    /// unticked) on the stand-in's example project.
    /// </summary>
    public class RedundantIOTests
    {
        /// <summary>
        /// The CPU names are compared against "PLC_Master" in several ternaries, so any other entry
        /// counts as the standby in those checks.
        /// </summary>
        static readonly string[] cpus = { "PLC_Master", "PLC_Standby" };

        /// <summary>
        /// xUnit builds a fresh instance for each test, so the constructor has registered both
        /// prefixes before any Fact runs.
        /// </summary>
        readonly XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());

        public RedundantIOTests()
        {
            // Queries that use the i: prefix (Member, StartValue) or the f: prefix (Part, Wire,
            // CallRef) throw an XPathException if they run against a manager where that prefix is
            // missing.
            ns.AddNamespace("i", WizardJob.Interface);
            ns.AddNamespace("f", WizardJob.FlgNet);
        }

        /// <summary>
        /// The user's own data blocks in the user range 31 and 32 (USER_PROGRAM_DB is 30), and a
        /// mark in each Main to tell them apart.
        /// </summary>
        static void userProject(XmlDocument doc)
        {
            // Each CPU gets both user data blocks, and its Main is tagged. SelectSingleNode sets
            // the Mark on the first compile unit under Main's ObjectList, which lets a later check
            // find where that network went.
            foreach (string cpu in cpus)
            {
                WizardJob.AddDataBlock(doc, cpu, 31);
                WizardJob.AddDataBlock(doc, cpu, 32);
                ((XmlElement)WizardJob.Block(doc, cpu, "Main").SelectSingleNode("../ObjectList/SW.CompileUnit")).SetAttribute("Mark", cpu);
            }
        }

        /// <summary>
        /// Reads the StartValue text of a member with the given name that sits directly under a
        /// Section of db's Interface child. Nested members are not matched, and a missing member
        /// throws a NullReferenceException.
        /// </summary>
        string startValue(XmlElement db, string member)
        {
            return db.SelectSingleNode("Interface/i:Sections/i:Section/i:Member[@Name='" + member + "']/i:StartValue", ns).InnerText;
        }

        [Fact]
        public void ConfiguresBothCpusAndExportsTheAlarms()
        {
            using (WizardJob job = new WizardJob())
            {
                // The run needs the user data blocks and the Main marks, so userProject is applied
                // first.
                job.Edit(userProject);
                string output = job.Run("redundant");
                Assert.Empty(WizardJob.Errors(output));
                Assert.Contains("done True", output);

                XmlDocument saved = job.Project;
                foreach (string cpu in cpus)
                {
                    // Each CPU's IO_DEVICE_NUMBER points at its partner: the master gets "2" and
                    // the standby gets "1".
                    string partner = cpu == "PLC_Master" ? "2" : "1";
                    XmlElement program = WizardJob.Block(saved, cpu, "USER_PROGRAM");
                    Assert.Equal("FB", program["Type"].InnerText);
                    // The Mark that userProject put on Main now sits on USER_PROGRAM of the same
                    // CPU, which shows that Main's network was moved into the new FB.
                    Assert.Equal(cpu, program.SelectSingleNode("../ObjectList/SW.CompileUnit/@Mark").Value);
                    Assert.Equal("USER_PROGRAM", WizardJob.Block(saved, cpu, "USER_PROGRAM_DB")["InstanceOfName"].InnerText);

                    XmlNode templates = WizardJob.Cpu(saved, cpu).SelectSingleNode("ProgramBlocks/Folder[@Name='Redundancy_Blocks']");
                    Assert.Equal(20, templates.SelectNodes("Document").Count);

                    XmlElement config = WizardJob.Block(saved, cpu, "GLOBAL_CONFIG_DB");
                    // DefaultMaster is true only on PLC_Master.
                    Assert.Equal(cpu == "PLC_Master" ? "true" : "false", startValue(config, "DefaultMaster"));
                    Assert.Equal(partner, startValue(config, "IO_DEVICE_NUMBER"));
                    // Pre_Q_DB stores the block number that PRE_Q_CACHE ended up with, so the test
                    // compares against that block's Number instead of a fixed value.
                    Assert.Equal(WizardJob.Block(saved, cpu, "PRE_Q_CACHE")["Number"].InnerText, startValue(config, "Pre_Q_DB"));

                    // Picks the compile unit in the new Main that calls USER_PROGRAM.
                    XmlNode network = WizardJob.Block(saved, cpu, "Main").SelectSingleNode("../ObjectList/SW.CompileUnit[.//f:CallInfo/@Name='USER_PROGRAM']", ns);
                    XmlNode contact = network.SelectSingleNode(".//f:Part[@Gate='Contact']", ns);
                    // The contact before the call is negated only on the standby, so the two CPUs
                    // enable USER_PROGRAM on opposite states of the same contact.
                    Assert.Equal(cpu == "PLC_Standby", contact.SelectSingleNode("f:Negated", ns) != null);
                    string call = network.SelectSingleNode(".//f:CallRef/@UId", ns).Value;
                    // A wire must run from the contact's first connection to the en input of the
                    // call, so the contact gates the user program.
                    Assert.NotNull(network.SelectSingleNode(".//f:Wire[f:NameCon[1]/@UId='" + contact.Attributes["UId"].Value + "' and f:NameCon[2]/@Name='en' and f:NameCon[2]/@UId='" + call + "']", ns));
                }

                // Both alarm spreadsheets are written into the job directory.
                Assert.True(File.Exists(Path.Combine(job.Dir, "Alarms.xlsx")));
                Assert.True(File.Exists(Path.Combine(job.Dir, "HMAlarms.xlsx")));
            }
        }
    
        [Fact]
        public void StopsWhenACpuOrTransferAreaIsMissing()
        {
            using (WizardJob job = new WizardJob())
            {
                // Until stops the run after VerifyMainControllers. The unknown standby name is
                // reported, and the output still lists the CPUs that were found.
                string output = job.Run("redundant", "StandbyCPUName=PLC_Missing", "Until=VerifyMainControllers");
                Assert.Equal(new[] { "error ConfigureSoftware CantFindStandby 0 PLC_Missing" }, WizardJob.Errors(output));
                Assert.Contains("cpus PLC_Master,PLC_Standby", output);

                // Removing the first MASTERI transfer area leaves PLC_Standby without a complete
                // set of transfer areas.
                job.Edit(doc => doc.SelectSingleNode("//InternalDeviceItem[@Name='MASTERI']").ParentNode
                    .RemoveChild(doc.SelectSingleNode("//InternalDeviceItem[@Name='MASTERI']")));
                output = job.Run("redundant", "Until=VerifyMainControllers");
                Assert.Equal(new[] { "error ConfigureSoftware CantFindStandbyTransfer 2 PLC_Standby" }, WizardJob.Errors(output));
                // The missing transfer area stops the run before GetProjectData.
                Assert.DoesNotContain("step GetProjectData", output);

                // With a single transfer one CPU may lack areas while the other has all of them.
                output = job.Run("redundant", "singleTransfer=True", "Until=VerifyMainControllers");
                // The same project, with one transfer area gone, passes once singleTransfer is
                // set.
                Assert.Empty(WizardJob.Errors(output));
            }
            using (WizardJob job = new WizardJob())
            {
                // A failed export of Main stops Configure with the export's error.
                Directory.CreateDirectory(Path.Combine(job.Program, "XML", "MasterMain.xml"));
                // A directory placed at the export path of MasterMain.xml makes that export fail.
                string output = job.Run("redundant");
                Assert.Contains("step Configure False", output);
                // Single demands exactly one error, and only its first three words are compared.
                Assert.Equal("error ConfigureSoftware ImportExportFail", string.Join(" ", WizardJob.Errors(output).Single().Split(' ').Take(3)));
            }
        }

        [Fact]
        public void SecondRunUpdatesTheDataBlocks()
        {
            using (WizardJob job = new WizardJob())
            {
                job.Edit(userProject);
                Assert.Empty(WizardJob.Errors(job.Run("redundant")));

                // LastM=60 changes only the memory size. Configure reports status 1, UpdateDB
                // runs, and the Program step is skipped.
                string output = job.Run("redundant", "LastM=60");
                Assert.Empty(WizardJob.Errors(output));
                Assert.Contains("step Configure True status 1", output);
                Assert.Contains("step UpdateDB True", output);
                Assert.DoesNotContain("step Program", output);
                Assert.Contains("done True", output);

                XmlDocument saved = job.Project;
                foreach (string cpu in cpus)
                {
                    // The new LastM value reaches Total_Memory_Bytes on both CPUs.
                    Assert.Equal("60", startValue(WizardJob.Block(saved, cpu, "GLOBAL_CONFIG_DB"), "Total_Memory_Bytes"));
                    // Exactly one USER_PROGRAM exists after the second run, so that run did not
                    // create another copy.
                    Assert.Equal(1, WizardJob.Cpu(saved, cpu).SelectNodes("ProgramBlocks//AttributeList[Name='USER_PROGRAM']").Count);
                }
            }
        }

        [Fact]
        public void ProfibusSlavesOnBothCpusAreHandled()
        {
            using (WizardJob job = new WizardJob())
            {
                job.Edit(doc =>
                {
                    userProject(doc);
                    XmlDocument profibus = new XmlDocument();
                    // A PROFIBUS subnet with two DP slave devices, one named after each CPU, at
                    // node addresses 5 and 6.
                    profibus.LoadXml("<Project><Subnet Name='PROFIBUS_1' ConfigObjectTypeName='Subnet.PB' />" +
                        "<Device Name='DP_1'><DeviceItem Name='PLC_Master DP slave' DeviceItemType='ProfibusMastersystem'><Node Subnet='PROFIBUS_1'><Attribute Name='NodePBMpiAddress' Value='5' /></Node></DeviceItem></Device>" +
                        "<Device Name='DP_2'><DeviceItem Name='PLC_Standby DP slave' DeviceItemType='ProfibusMastersystem'><Node Subnet='PROFIBUS_1'><Attribute Name='NodePBMpiAddress' Value='6' /></Node></DeviceItem></Device></Project>");
                    // ImportNode with deep set to true copies each element and its children into
                    // doc before they are appended.
                    foreach (XmlNode node in profibus.DocumentElement.ChildNodes)
                        doc.DocumentElement.AppendChild(doc.ImportNode(node, true));
                    // Each CPU gets a DP interface on PROFIBUS_1, so both CPUs have their own
                    // slave to handle.
                    foreach (string cpu in cpus)
                    {
                        XmlElement dp = doc.CreateElement("DeviceItem");
                        dp.SetAttribute("Name", "DP interface_1");
                        dp.SetAttribute("DeviceItemType", "InterfaceMastersystemCarrier");
                        // Creates the Node child and its Subnet attribute in one expression.
                        dp.AppendChild(doc.CreateElement("Node")).Attributes.Append(doc.CreateAttribute("Subnet")).Value = "PROFIBUS_1";
                        WizardJob.Cpu(doc, cpu).AppendChild(dp);
                    }
                });
                string output = job.Run("redundant");
                Assert.Empty(WizardJob.Errors(output));

                XmlDocument saved = job.Project;
                foreach (string cpu in cpus)
                {
                    // The first network of Main must now call ProfibusHandling and have four
                    // wires.
                    XmlNode first = WizardJob.Block(saved, cpu, "Main").SelectSingleNode("../ObjectList/SW.CompileUnit[1]");
                    Assert.Equal("ProfibusHandling", first.SelectSingleNode(".//f:CallRef/f:CallInfo/@Name", ns).Value);
                    Assert.Equal(4, first.SelectNodes(".//f:Wire", ns).Count);

                    string address = cpu == "PLC_Master" ? "5" : "6";
                    XmlNode slave = WizardJob.Block(saved, cpu, "Profibus").SelectSingleNode(".//i:Member[@Name='NodeAddresses']/i:StartValue", ns);
                    // The Path attribute holds the node address and the text holds the name, so on
                    // the master this reads "5:PLC_Master DP slave~DPSlave".
                    Assert.Equal(address + ":" + cpu + " DP slave~DPSlave", slave.Attributes["Path"].Value + ":" + slave.InnerText);
                    // BEST_EFFORT_DB must hold a start value at path 1 naming the local DP master
                    // system.
                    Assert.NotNull(WizardJob.Block(saved, cpu, "BEST_EFFORT_DB").SelectSingleNode(".//i:StartValue[@Path='1' and .='Local~DP-Mastersystem']", ns));
                }
            }
        }

        [Fact]
        public void OptimizedDataBlockInTheUserRangeIsConverted()
        {
            using (WizardJob job = new WizardJob())
            {
                job.Edit(doc =>
                {
                    userProject(doc);
                    XmlElement db = WizardJob.Block(doc, "PLC_Master", "Data_31");
                    // Data_31 on the master is made optimized and given a retain-reserve flag, so
                    // the run has something to convert.
                    db["MemoryLayout"].InnerText = "Optimized";
                    db.AppendChild(doc.CreateElement("IsRetainMemResEnabled")).InnerText = "false";
                });
                Assert.Empty(WizardJob.Errors(job.Run("redundant")));

                XmlElement converted = WizardJob.Block(job.Project, "PLC_Master", "Data_31");
                // The block is switched back to Standard, and both memory-reserve elements are
                // removed.
                Assert.Equal("Standard", converted["MemoryLayout"].InnerText);
                Assert.Null(converted["MemoryReserve"]);
                Assert.Null(converted["IsRetainMemResEnabled"]);
            }
        }

        [Fact]
        public void VerificationReportsAnEmptyDataBlockAndAnOverloadedTransfer()
        {
            using (WizardJob job = new WizardJob())
            {
                job.Edit(doc =>
                {
                    WizardJob.AddDataBlock(doc, "PLC_Master", 31);
                    // Only the master gets user blocks here, and block 32 is created empty.
                    WizardJob.AddDataBlock(doc, "PLC_Master", 32, empty: true);
                });
                string output = job.Run("redundant");
                // The empty block 32 is reported as the only error.
                Assert.Equal(new[] { "error ConfigureSoftware DB0Size 32" }, WizardJob.Errors(output));
                // The last step line is still Verification with result True and status 0, so the
                // empty block is reported without failing the step.
                Assert.EndsWith("step Verification True status 0", output.Split('\n').Last(x => x.StartsWith("step")).Trim());
            }
            using (WizardJob job = new WizardJob())
            {
                job.Edit(userProject);
                // The DB cache (at least 50 bytes), 2 output bytes and 1000 memory bytes pass 1024.
                string output = job.Run("redundant", "LastM=1000");
                // 1052 is 1000 memory bytes plus 2 output bytes plus 50 cache bytes, so the cache
                // counts exactly its minimum here.
                Assert.Equal(new[] { "error ConfigureSoftware OverLoadTransfer 1052" }, WizardJob.Errors(output));
            }
            using (WizardJob job = new WizardJob())
            {
                // USER_PROGRAM_DB (30) above the range is moved into it; where the range is full
                // it ends above it, and status is -1.
                string output = job.Run("redundant", "DBRangeBegin=29", "DBRangeEnd=29");
                // With the one-block range 29..29 still free, the move succeeds without errors.
                Assert.Empty(WizardJob.Errors(output));
                // Block 29 is now taken by a user block, so USER_PROGRAM_DB has nowhere to go
                // inside the range.
                job.Edit(doc => WizardJob.AddDataBlock(doc, "PLC_Master", 29));
                output = job.Run("redundant", "DBRangeBegin=29", "DBRangeEnd=29");
                Assert.Contains("step Verification True status -1", output);
            }
        }
    }
}
