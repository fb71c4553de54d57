/*
 * Runs the library's jobs end to end through a TempProject, using its API, Dir and ProjectFile and
 * its indexer as file paths in that folder. Every test works on the controller station Station_1
 * and checks device queries, address spaces, subnets, export and import of blocks, system blocks,
 * data types, tags and constants, block generation from SCL sources, and library master copies.
 * Most results are checked by exporting to files and reading them back as XML. Some calls throw
 * NullReferenceException on unknown names or after the project is closed, and the tests pin that
 * behavior.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TIA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library's jobs on a project file, through OpenessFactory and Openess.
    /// </summary>
    public class OpenessTests
    {
        /// <summary>
        /// The controller station every test works on.
        /// </summary>
        const string plc = "Station_1";

        [Fact]
        public void ConnectListsDevicesAndSavesTheProject()
        {
            using (TempProject p = new TempProject())
            {
                Assert.Equal(new[] { "Station_1", "ET200SP_1", "DP_Slave_1" }, p.API.Devices.GetDeviceNames());
                Assert.Equal("PLC_1", p.API.GetControllerName(plc));
                // Devices that are not controllers and unknown names give the same text, not null.
                Assert.Equal("not a controller", p.API.GetControllerName("ET200SP_1"));
                Assert.Equal("not a controller", p.API.GetControllerName("Unknown"));

                // A null folder path is accepted when removing a block.
                p.API.RemoveBlock(plc, "Main", null);
                p.API.Save();
                p.API.CloseProject();
                // After CloseProject the API has no project, so Save throws.
                Assert.Throws<NullReferenceException>(() => p.API.Save());
                p.API.Dispose();

                // A new API opened on the saved file shows that removing Main was kept.
                Openess reopened = new OpenessFactory().NewAPI();
                reopened.ConnectToProject(p.ProjectFile);
                Assert.Equal(new[] { "Calc" }, reopened.GetBlockNames(plc));
            }
        }

        [Fact]
        public void AddressSpacesCoverTheDeviceModulesAndIDeviceAreas()
        {
            using (TempProject p = new TempProject())
            {
                AddressSpace inputs = p.API.Devices.GetAddressSpace("ET200SP_1", AddressType.input);
                // The device's input range spans all its input modules, bytes 4 to 12.
                Assert.Equal(new[] { 4, 12 }, new[] { inputs.StartAdress, inputs.EndAdress });
                AddressSpace outputs = p.API.Devices.GetAddressSpace("ET200SP_1", AddressType.output);
                Assert.Equal(new[] { 20, 22 }, new[] { outputs.StartAdress, outputs.EndAdress });

                AddressSpace module = p.API.Devices.GetAddressSpace("ET200SP_1", "DI 8x24VDC_1", AddressType.input);
                Assert.Equal(new[] { 4, 5 }, new[] { module.StartAdress, module.EndAdress });
                AddressSpace missing = p.API.Devices.GetAddressSpace("ET200SP_1", "DI 8x24VDC_1", AddressType.output);
                // A module without an output area gives -1 for both bounds.
                Assert.Equal(new[] { -1, -1 }, new[] { missing.StartAdress, missing.EndAdress });

                List<AddressSpace> iDevice = p.API.Devices.GetIDeviceSpace(plc);
                // Each IDevice area is listed as name, start-end and type, outputs first.
                Assert.Equal(new[] { "STANDBYQ:1536-2048:2", "STANDBYI:1600-1608:1" },
                    iDevice.Select(x => x.Name + ":" + x.StartAdress + "-" + x.EndAdress + ":" + x.type));
                // A device without IDevice areas gives an empty list, not null.
                Assert.Empty(p.API.Devices.GetIDeviceSpace("ET200SP_1"));

                Assert.Equal(new[] { "DI 16x24VDC_1", "DI 8x24VDC_1", "DQ 16x24VDC_1" }, p.API.Devices.GetModuleNames("ET200SP_1"));
            }
        }

        [Fact]
        public void DeviceNumbersNamesAndTypesComeFromTheInterfaces()
        {
            using (TempProject p = new TempProject())
            {
                Assert.Equal("7", p.API.Devices.GetIDeviceNumber(plc).ToString());
                // A device without an IDevice number gives null.
                Assert.Null(p.API.Devices.GetIDeviceNumber("DP_Slave_1"));
                // A CPU interface takes the Controller item, an IO device its IODevice_PROFINET.
                Assert.Equal("9", p.API.Devices.GetDeviceNumber(plc).ToString());
                Assert.Equal("3", p.API.Devices.GetDeviceNumber("ET200SP_1").ToString());

                // The DP interface is a master system carrier and is passed over.
                Assert.Equal("plc_1", p.API.Devices.GetProfinetName(plc));
                Assert.Equal(@"\IM\IE\Interface", p.API.Devices.GetConfigName("ET200SP_1"));
                Assert.Equal("ET200SP.IM155-6PN.IE", p.API.Devices.GetSubtype("ET200SP_1"));

                Assert.Equal("PLC_1 DP-Mastersystem", p.API.Devices.GetProfibusIOName("DP_Slave_1"));
                // A device not on PROFIBUS gives null for the name and -1 for the address.
                Assert.Null(p.API.Devices.GetProfibusIOName("ET200SP_1"));
                Assert.Equal(5, p.API.Devices.GetProfiAddress("DP_Slave_1"));
                Assert.Equal(-1, p.API.Devices.GetProfiAddress("ET200SP_1"));
            }
        }

        [Fact]
        public void SubnetsListTheirDevicesAndType()
        {
            using (TempProject p = new TempProject())
            {
                // The controller sits on both subnets, the IO device only on PN/IE_1.
                Assert.Equal(new[] { "PN/IE_1", "PROFIBUS_1" }, p.API.Devices.GetSubnet(plc));
                Assert.Equal(new[] { "PN/IE_1" }, p.API.Devices.GetSubnet("ET200SP_1"));

                List<Subnets> subnets = p.API.Network.GetSubNets();
                // Each subnet lists its name, type and attached devices.
                Assert.Equal(new[] { "PN/IE_1:Profinet:Station_1,ET200SP_1", "PROFIBUS_1:Profibus:Station_1,DP_Slave_1" },
                    subnets.Select(x => x.Name + ":" + x.Type + ":" + string.Join(",", x.Devices)));
            }
        }

        [Fact]
        public void BlocksAreExportedImportedIntoNewFoldersAndRemoved()
        {
            using (TempProject p = new TempProject())
            {
                Assert.Equal(new[] { "Calc", "Main" }, p.API.GetBlockNames(plc));

                // An SCL block exports both XML and SCL files, while Main exports XML only.
                p.API.ExportBlock(plc, p["Calc"], "Calc");
                Assert.Equal("Calc", TempProject.Load(p["Calc.xml"]).SelectSingleNode("Document/SW.CodeBlock/AttributeList/Name").InnerText);
                Assert.StartsWith("FUNCTION \"Calc\"", File.ReadAllText(p["Calc.scl"]));
                p.API.ExportBlock(plc, p["Main"], "Main");
                Assert.True(File.Exists(p["Main.xml"]));
                Assert.False(File.Exists(p["Main.scl"]));

                // An unknown block exports nothing, but an old export at that path is deleted.
                p.API.ExportBlock(plc, p["Calc"], "Nothing");
                Assert.False(File.Exists(p["Calc.xml"]));

                // The missing folders New and Deeper are created for the import.
                p.API.ImportBlocks(plc, p["Main.xml"], "/Program blocks/New/Deeper");
                p.API.Compile(plc);
                TIAFolder folder = new TIAFolder();
                p.API.GetFileSystem(plc, ref folder);
                Assert.Equal("/Program blocks/New/Deeper", folder.GetPath("Main"));
                Assert.Equal(new[] { "Calc", "Main" }, p.API.GetBlockNames(plc));

                // RemoveBlock needs the folder that holds the block.
                p.API.RemoveBlock(plc, "Main", "/Program blocks/New/Deeper");
                p.API.RemoveBlock(plc, "Calc", "/Program blocks/Utilities/Math");
                Assert.Empty(p.API.GetBlockNames(plc));
                // A folder path that does not exist makes RemoveBlock throw.
                Assert.Throws<NullReferenceException>(() => p.API.RemoveBlock(plc, "Calc", "/Program blocks/Gone/Math"));
            }
        }

        [Fact]
        public void SystemBlocksAreExportedRemovedAndImported()
        {
            using (TempProject p = new TempProject())
            {
                // Each system block is exported as its name followed by system.xml.
                p.API.ExportSystemBlocks(plc, p.Dir + "/");
                string export = p["Get_Name_DBsystem.xml"];
                Assert.Equal("100", DataBlock.GetDBNumber(TempProject.Load(export)));

                p.API.RemoveSystemBlock(plc, "Get_Name_DB");
                File.Delete(export);
                p.API.ExportSystemBlocks(plc, p.Dir + "/");
                // The removed system block is not exported again.
                Assert.False(File.Exists(export));

                // The imported data block shows up as Valuessystem.xml on the next export.
                p.API.ImportSystemBlocks(plc, TempProject.Data("Values_DB.xml"));
                p.API.ExportSystemBlocks(plc, p.Dir + "/");
                Assert.True(File.Exists(p["Valuessystem.xml"]));
            }
        }

        [Fact]
        public void DataTypesAreListedFromUserFoldersExportedAndImported()
        {
            using (TempProject p = new TempProject())
            {
                // The top-level folder's own types first, then the user folders, deeper ones first.
                Assert.Equal(new[] { "Top_UDT", "Valve", "Motor" }, p.API.GetUDTs(plc));

                p.API.ExportUDTs(plc, p["Valve.xml"], "Valve");
                p.API.ExportUDTs(plc, p["Top.xml"], "Top_UDT");
                Assert.Equal("Top_UDT", TempProject.Load(p["Top.xml"]).SelectSingleNode("Document/SW.ControllerDatatype/AttributeList/Name").InnerText);
                // An unknown data type name makes the export throw.
                Assert.Throws<NullReferenceException>(() => p.API.ExportUDTs(plc, p["None.xml"], "None"));

                XmlDocument udt = TempProject.Load(p["Valve.xml"]);
                // Renaming the exported copy lets it import as a new type, Pump.
                udt.SelectSingleNode("Document/SW.ControllerDatatype/AttributeList/Name").InnerText = "Pump";
                udt.Save(p["Pump.xml"]);
                p.API.ImportUDTs(plc, p["Pump.xml"]);
                Assert.Contains("Pump", p.API.GetUDTs(plc));
                p.API.ExportUDTs(plc, p["Pump2.xml"], "Pump");
                Assert.True(File.Exists(p["Pump2.xml"]));
            }
        }

        [Fact]
        public void TagTablesAndConstantsAreExportedReadAndImported()
        {
            using (TempProject p = new TempProject())
            {
                // Each tag table is exported as a file named after the table.
                p.API.ExportTags(plc, p.Dir + "/");
                TagTable table = new TagTable();
                Assert.True(table.LoadTable(TempProject.Load(p["Default tag table.xml"]), p["Default tag table.xml"]));
                Assert.Equal(new[] { "Start" }, table.GetTagNames());
                Tag start = table.GetTag("Start");
                Assert.Equal(new[] { "Start", "%I0.0", "Bool" }, new[] { start.Name, start.Address, start.Type });
                // An unknown tag gives a Tag whose Name is null.
                Assert.Null(table.GetTag("Stop").Name);
                // A data block document is refused and the table keeps its earlier Path.
                Assert.False(table.LoadTable(TempProject.Load(TempProject.Data("Values_DB.xml")), "db"));
                Assert.Equal(p["Default tag table.xml"], table.Path);

                // Each constant of the named table is exported to its own file, such as MAX.xml.
                p.API.ExportConstants(plc, p.Dir + "/", "Default tag table");
                Assert.Equal("10", TempProject.Load(p["MAX.xml"]).SelectSingleNode("Document/SW.ControllerUserConstant/AttributeList/Value").InnerText);
                // An unknown table name makes the export throw.
                Assert.Throws<NullReferenceException>(() => p.API.ExportConstants(plc, p.Dir + "/", "Missing"));

                XmlDocument doc = TempProject.Load(p["Default tag table.xml"]);
                // Renamed, the exported table imports as a second table.
                doc.SelectSingleNode("Document/SW.ControllerTagTable/AttributeList/Name").InnerText = "Second";
                doc.Save(p["Second.xml"]);
                p.API.ImportTags(plc, p["Second.xml"]);
                Assert.Equal(new[] { "Default tag table", "Second" }, p.API.GetTagTableNames(plc));
            }
        }

        [Fact]
        public void SourcesGenerateOneSclBlockPerHeading()
        {
            using (TempProject p = new TempProject())
            {
                // The source holds two block headings, a function block and a function.
                File.WriteAllText(p["Motor.scl"], "FUNCTION_BLOCK \"Motor_FB\"\nBEGIN\nEND_FUNCTION_BLOCK\nFUNCTION \"Helper\" : Void\nEND_FUNCTION\n");
                p.API.AddSourceFile(plc, "Motor_FB", p["Motor.scl"]);
                // Adding the same source twice still yields one Motor_FB and one Helper.
                p.API.AddSourceFile(plc, "Motor_FB", p["Motor.scl"]);
                p.API.GernerateBlocksFromSource(plc);

                Assert.Equal(new[] { "Calc", "Main", "Motor_FB", "Helper" }, p.API.GetBlockNames(plc));
                p.API.ExportBlock(plc, p["Helper"], "Helper");
                // Helper's SCL is the text from its heading through END_FUNCTION.
                Assert.Equal("FUNCTION \"Helper\" : Void\nEND_FUNCTION\n", File.ReadAllText(p["Helper.scl"]));
                XmlNode attributes = TempProject.Load(p["Helper.xml"]).SelectSingleNode("Document/SW.CodeBlock/AttributeList");
                // FC 4 is taken by Calc, so the first free FC number is 1.
                Assert.Equal("FC1SCL", attributes["Type"].InnerText + attributes["Number"].InnerText + attributes["ProgrammingLanguage"].InnerText);
            }
        }

        [Fact]
        public void MasterCopiesAreListedAndCopiedFromBothLibraries()
        {
            using (TempProject p = new TempProject())
            {
                p.API.Library.ConnectProjectLibrary();
                // With the project library connected, master copies from its folders are listed
                // too.
                Assert.Equal(new[] { "LibBlock", "FolderCopy", "LibTags", "DeepCopy", "LibType" }, p.API.Library.GetMasterCopies());

                // Each deeper segment is a folder inside the one before it.
                p.API.ImportBlocksFromLibrary(plc, "DeepCopy", "/Program blocks/Library/Templates");
                // An empty folder path places the block directly in /Program blocks.
                p.API.ImportBlocksFromLibrary(plc, "LibBlock", "");
                // The data type and the tag table are master copies in library folders.
                p.API.ImportDataTypesFromLibrary(plc, "LibType");
                p.API.ImportTagTableFromLibrary(plc, "LibTags");
                TIAFolder folder = new TIAFolder();
                p.API.GetFileSystem(plc, ref folder);
                Assert.Equal("/Program blocks/Library/Templates", folder.GetPath("Deep_FC"));
                Assert.Equal("/Program blocks", folder.GetPath("Lib_FC"));
                p.API.ExportUDTs(plc, p["Lib_UDT.xml"], "Lib_UDT");
                Assert.True(File.Exists(p["Lib_UDT.xml"]));
                // The imported tag table is listed after the default one.
                Assert.Equal(new[] { "Default tag table", "Lib tags" }, p.API.GetTagTableNames(plc));

                // Connecting the global library replaces the listed master copies with its own.
                p.API.Library.ConnectGlobalLibrary(TempProject.Data("Global.al13"));
                Assert.Equal(new[] { "GlobalCopy" }, p.API.Library.GetMasterCopies());
                p.API.ImportBlocksFromLibrary(plc, "GlobalCopy", "");
                Assert.Contains("Global_FB", p.API.GetBlockNames(plc));
            }
        }
    }
}
