/*
 * Exercises DataBlock, Block, BlockInterface and DatablockBuilder against copies of exported block
 * documents from tests/data, each test in a temporary folder of its own. DataBlock and Block keep
 * static registries keyed by block number, so a later load of the same number from another path is
 * refused until the first holder is removed or deleted. The constructor clears both registries so
 * no number carries over from an earlier test. copy and values give each test its own files, so
 * saving never touches the shared data, and the tests then read, write and save attributes, start
 * values and member layouts.
 */
using System;
using System.IO;
using System.Xml;
using TIA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DataBlock, Block, BlockInterface and DatablockBuilder on exported block documents.
    /// </summary>
    public class BlockTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a folder with a fresh
        /// name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "blocks_" + Guid.NewGuid().ToString("N"));

        public BlockTests()
        {
            Directory.CreateDirectory(dir);
            // Without these two calls, block numbers registered by an earlier test would make the
            // first load here fail as a clash.
            DataBlock.ClearBlocks();
            Block.ClearBlocks();
        }

        public void Dispose()
        {
            // The recursive delete also removes every file a test saved into the folder.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A copy of a tests/data file under a name of its own, and its document.
        /// </summary>
        XmlDocument copy(string data, string name, out string path)
        {
            // The path goes back through out so the caller can pass the same path to LoadDB or
            // Load, which the registry keeps as the block's location; overwrite is on so a name
            // can be reused.
            path = Path.Combine(dir, name);
            File.Copy(TempProject.Data(data), path, true);
            return TempProject.Load(path);
        }

        /// <summary>
        /// Each call registers DB number 5, so a test can call it only once unless the earlier
        /// block is removed first.
        /// </summary>
        DataBlock values()
        {
            string path;
            DataBlock db = new DataBlock();
            Assert.True(db.LoadDB(copy("Values_DB.xml", "Values.xml", out path), path));
            return db;
        }

        [Fact]
        public void DataBlockNumbersBelongToOneFile()
        {
            string first, second;
            DataBlock db = new DataBlock();
            // The first load registers number 5 with the path of first.
            Assert.True(db.LoadDB(copy("Values_DB.xml", "first.xml", out first), first));
            // A second file with the same number is refused because it sits at another path.
            Assert.False(new DataBlock().LoadDB(copy("Values_DB.xml", "second.xml", out second), second));
            // Loading the file at the path already registered for number 5 is accepted, and the
            // next asserts show it adds no second entry.
            Assert.True(new DataBlock().LoadDB(TempProject.Load(first), first));
            // A code block document is not taken as a data block.
            Assert.False(new DataBlock().LoadDB(TempProject.Load(TempProject.Data("Calls_FB.xml")), "fb"));
            Assert.Equal(new[] { "5" }, DataBlock.DBNumbers);
            Assert.Equal(first, DataBlock.GetDBFromKey("5").Path);
            Assert.Null(DataBlock.GetDBFromKey("6"));

            // Remove frees number 5, so the copy refused earlier now loads.
            db.Remove();
            Assert.True(new DataBlock().LoadDB(TempProject.Load(second), second));
        }

        [Fact]
        public void DataBlockTypeMemoryAndConversion()
        {
            DataBlock db = values();
            Assert.Equal(DatablockType.GlobalDB, db.GetDataBlockType());
            Assert.Equal(DatablockMemory.Optimized, db.GetMemoryType());

            // IsRetainMemResEnabled is missing, so the conversion reports false but is made.
            Assert.False(db.MakeNonOptimized());
            Assert.Equal(DatablockMemory.Standard, db.GetMemoryType());
            // Changing to Standard memory also drops the MemoryReserve attribute.
            Assert.Null(db.Doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/MemoryReserve"));

            // Unknown attribute values give Error from both getters instead of throwing.
            db.Doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/DatablockType").InnerText = "ArrayDB";
            db.Doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/MemoryLayout").InnerText = "Packed";
            Assert.Equal(DatablockType.Error, db.GetDataBlockType());
            Assert.Equal(DatablockMemory.Error, db.GetMemoryType());
        }

        [Fact]
        public void DataBlockSetPointsAreReadAndWritten()
        {
            DataBlock db = values();
            Assert.Equal("5", db.GetSetPoint("Count"));
            Assert.True(db.SetPoint("Count", "8"));
            Assert.True(db.SetPoint("Flag", "true"));
            Assert.False(db.SetPoint("Missing", "1"));
            // Saving to db.Path writes the changed start values to the copied file.
            db.Save(db.Path);

            DataBlock reloaded = DataBlock.GetDBFromKey("5");
            Assert.Equal("8", reloaded.GetSetPoint("Count"));
            Assert.Equal("true", reloaded.GetSetPoint("Flag"));
            Assert.Null(reloaded.GetSetPoint("Missing"));
            // Areas is an array member, so GetSetPoint gives null for it; its values are read with
            // GetArraySetPoint.
            Assert.Null(reloaded.GetSetPoint("Areas"));
        }

        [Fact]
        public void DataBlockArraySetPointsAndLengths()
        {
            DataBlock db = values();
            Assert.Equal("40", db.GetArraySetPoint("Areas", "1", "ADDRESS"));
            // Element 0 has no start value for either field yet, so both read as null.
            Assert.Null(db.GetArraySetPoint("Areas", "0", "ADDRESS"));
            Assert.Null(db.GetArraySetPoint("Areas", "0", "LENGTH"));

            db.ArraySetPoint("Areas", "1", "ADDRESS", "44");
            // Writing a field that had no start value adds one, as the read two lines down shows.
            db.ArraySetPoint("Areas", "0", "LENGTH", "2");
            Assert.Equal("44", db.GetArraySetPoint("Areas", "1", "ADDRESS"));
            Assert.Equal("2", db.GetArraySetPoint("Areas", "0", "LENGTH"));
            // A start value after the member's first is found by its index.
            db.ArraySetPoint("Areas", "2", "ADDRESS", "48");
            Assert.Equal("48", db.GetArraySetPoint("Areas", "2", "ADDRESS"));

            // For an array of scalars the three-argument overload is used, and each value is
            // stored as a StartValue whose Path attribute holds the index.
            db.ArraySetPoint("Bytes", "2", "9");
            db.ArraySetPoint("Bytes", "3", "1");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(db.Doc.NameTable);
            nsmgr.AddNamespace("Data", TIAConstants.InterfaceNameSpace);
            XmlNodeList bytes = db.Doc.SelectNodes("//Data:Member[@Name='Bytes']/Data:StartValue", nsmgr);
            Assert.Equal(new[] { "2=9", "3=1" }, new[] { bytes[0].Attributes["Path"].Value + "=" + bytes[0].InnerText, bytes[1].Attributes["Path"].Value + "=" + bytes[1].InnerText });

            // The length argument is the upper bound: "20" gives Array[0..20], which is 21
            // elements.
            db.SetArrayLength("Bytes", "20");
            Assert.Equal("Array[0..20] of Byte", db.GetMemberInfo("Bytes").Type);
        }

        [Fact]
        public void DataBlockSizeAndMembers()
        {
            DataBlock db = values();
            // The last member, Array[0..9] of Byte at bit 32 with 8 bits each: (32 + 10 * 8) / 8.
            Assert.Equal(14, db.GetSize());
            db.SetArrayLength("Bytes", "19");
            // An upper bound of 19 gives 20 bytes: (32 + 20 * 8) / 8 = 24.
            Assert.Equal(24, db.GetSize());

            Assert.Equal(new[] { "Count", "Flag", "Areas", "Bytes" }, db.GetMemberNames());
            Member count = db.GetMemberInfo("Count");
            Assert.Equal("Count", count.Name);
            Assert.Equal("Int", count.Type);
            Assert.Equal(2.3m, count.Offset);
            Assert.False(count.HMIAccess);
            Assert.True(count.HMIVis);
            // An unknown member gives a Member whose Name is null, not a null Member.
            Assert.Null(db.GetMemberInfo("Missing").Name);
        }

        [Fact]
        public void CodeBlocksRegisterByTypeAndNumber()
        {
            string path, other;
            Block fb = new Block();
            Assert.True(fb.Load(copy("Calls_FB.xml", "Calls.xml", out path), path));
            Assert.Equal(path, fb.GetPath());

            XmlDocument second = copy("Calls_FB.xml", "Other.xml", out other);
            Block clash = new Block();
            // The copy keeps FB number 3, which Calls already holds at another path.
            Assert.False(clash.Load(second, other));
            // The document is kept after a refusal, so it can be renumbered until it fits.
            while (!clash.Load(second, other))
                clash.SetBlockNumber((int.Parse(clash.BlockInterface.Number) + 1).ToString());
            // The loop stops at 4, the first number after 3 that is free for an FB, and Save
            // writes it to the file.
            clash.Save(clash.GetPath());
            Assert.Equal("4", TempProject.Load(other).SelectSingleNode("/Document/SW.CodeBlock/AttributeList/Number").InnerText);

            // As an FC with number 3 the document loads, so numbers clash only within one block
            // type.
            second.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/Type").InnerText = "FC";
            second.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/Number").InnerText = "3";
            Assert.True(new Block().Load(second, other));

            Assert.Equal("Calls", Block.GetBlockByNumber("3", BlockType.FB).BlockInterface.BlockName);
            Assert.Null(Block.GetBlockByNumber("3", BlockType.OB));
            // Delete takes the FB out of the registry, so the lookup by number and type fails.
            fb.Delete();
            Assert.Null(Block.GetBlockByNumber("3", BlockType.FB));

            Block none = new Block();
            // A data block document is refused by Block.Load and leaves BlockInterface null.
            Assert.False(none.Load(TempProject.Load(TempProject.Data("Values_DB.xml")), "db"));
            Assert.Null(none.BlockInterface);
        }

        [Fact]
        public void BlockInterfaceReadsInputsAndUidsAreReserved()
        {
            string path;
            Block fb = new Block();
            fb.Load(copy("Calls_FB.xml", "Calls.xml", out path), path);
            BlockInterface called = fb.BlockInterface;
            // Name, number and type come from the block's AttributeList.
            Assert.Equal(new[] { "Calls", "3", "FB" }, new[] { called.BlockName, called.Number, called.BlockType.ToString() });
            Assert.Equal(2, called.InCount);
            Assert.Equal("Enable:Bool,Setpoint:Int", called.Inputs[0].Name + ":" + called.Inputs[0].Type + "," + called.Inputs[1].Name + ":" + called.Inputs[1].Type);

            // UID 25 is already used in the document; 26 is free the first time and taken after it
            // is added.
            Assert.False(fb.TryAddUID(25));
            Assert.True(fb.TryAddUID(26));
            Assert.False(fb.TryAddUID(26));
            // 21 to 26 and 30 are taken: the call gets 27, an FB's instance 28.
            fb.AssignConnectedBlockID(21, ref called);
            // The ref parameter lets AssignConnectedBlockID write both UIDs into the interface the
            // caller holds.
            Assert.Equal(new[] { "27", "28" }, new[] { called.Uid, called.DBUId });

            // MakeStandard on the interface taken from fb changes the MemoryLayout that fb.Save
            // writes.
            called.MakeStandard();
            fb.Save(path);
            Assert.Equal("Standard", TempProject.Load(path).SelectSingleNode("/Document/SW.CodeBlock/AttributeList/MemoryLayout").InnerText);
        }

        [Fact]
        public void InstanceDataBlockIsBuiltFromAnFB()
        {
            string path;
            Block fb = new Block();
            fb.Load(copy("Calls_FB.xml", "Calls.xml", out path), path);
            // DBname becomes the name of the instance block built next.
            fb.BlockInterface.DBname = "Calls_DB";

            // 40 becomes the new block's number; building it does not register it.
            DataBlock db = DatablockBuilder.CreateInstanceDB(fb.BlockInterface, 40);
            Assert.Empty(DataBlock.DBNumbers);
            db.Save(Path.Combine(dir, "Calls_DB.xml"));

            DataBlock saved = new DataBlock();
            // Loaded back from disk, the block now registers as number 40.
            Assert.True(saved.LoadDB(TempProject.Load(Path.Combine(dir, "Calls_DB.xml")), "Calls_DB.xml"));
            Assert.Equal(new[] { "Calls_DB", "40", "Calls" }, new[] { saved.Name, saved.GetDBNumber(), saved.InstanceOf() });
            Assert.Equal(DatablockType.InstanceDB, saved.GetDataBlockType());
            Assert.Equal(DatablockMemory.Optimized, saved.GetMemoryType());
            // The FB's two inputs come first, followed by Done and State.
            Assert.Equal(new[] { "Enable", "Setpoint", "Done", "State" }, saved.GetMemberNames());
        }
    }
}
