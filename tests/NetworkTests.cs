/*
 * Tests the Network object that a Block exposes after loading Calls_FB.xml, checking the effect of
 * each call directly in the block's XML document. xUnit builds a new instance per test, so each
 * test gets a fresh document, and the constructor clears the static registry so that loading block
 * number 3 is not refused. parts selects the Parts element of one compile unit through the network
 * namespace, and every Network call here names its network by a string such as "1".
 */
using System.Linq;
using System.Xml;
using TIA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Network on the networks of a code block, reached through Block as its callers do.
    /// </summary>
    public class NetworkTests
    {
        readonly Block block = new Block();
        readonly XmlDocument doc = TempProject.Load(TempProject.Data("Calls_FB.xml"));
        readonly XmlNamespaceManager nsmgr;

        public NetworkTests()
        {
            // Another test class may have left number 3 registered, which would make Load refuse
            // this block.
            Block.ClearBlocks();
            block.Load(doc, "Calls_FB.xml");
            nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Without the F prefix bound to the network namespace, XPath into FlgNet would match
            // nothing.
            nsmgr.AddNamespace("F", TIAConstants.NetworkNameSpace);
        }

        XmlNode parts(string network)
        {
            // The index is an XPath position, so "1" is the first compile unit.
            return doc.SelectSingleNode("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[" + network + "]/AttributeList/NetworkSource/F:FlgNet/F:Parts", nsmgr);
        }

        [Fact]
        public void ReferencesAreFoundByNameAndPath()
        {
            // The call to Helper in network 1 has reference ID 25; another name or network gives
            // null.
            Assert.Equal("25", block.Network.GetFunctionReferenceID("Helper", "1"));
            Assert.Null(block.Network.GetFunctionReferenceID("Other", "1"));
            Assert.Null(block.Network.GetFunctionReferenceID("Helper", "2"));

            // Dotted names are matched component by component against the symbol's components.
            Assert.Equal("22", block.Network.GetVariableReferenceID("Motor_DB.Run", "1"));
            Assert.Equal("21", block.Network.GetVariableReferenceID("Enable", "1"));
            // Only a symbol whose last component ends the match counts.
            Assert.Null(block.Network.GetVariableReferenceID("Motor_DB", "1"));
            Assert.Null(block.Network.GetVariableReferenceID("Missing", "1"));
            // An earlier symbol that holds only the first components of the name, or another
            // component between them, is passed over.
            block.Network.AddTagReference(block, "Line_DB", "Int", "GlobalVariable", "1");
            block.Network.AddTagReference(block, "Line_DB.Axis.Speed", "Int", "GlobalVariable", "1");
            int speed = block.Network.AddTagReference(block, "Line_DB.Speed", "Int", "GlobalVariable", "1");
            Assert.Equal(speed.ToString(), block.Network.GetVariableReferenceID("Line_DB.Speed", "1"));
        }

        [Fact]
        public void InsertedNetworkShiftsTheOthersAndTakesNewParts()
        {
            // The inserted network takes ID 3 and comes first, the existing one moves to 4, and
            // the new one has empty Parts.
            block.Network.InsertNetwork(3);
            XmlNodeList units = doc.SelectNodes("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit");
            Assert.Equal(new[] { "3", "4" }, units.Cast<XmlNode>().Select(x => x.Attributes["ID"].Value));
            Assert.Null(units[0].SelectSingleNode("AttributeList/NetworkSource/F:FlgNet/F:Parts/*", nsmgr));

            // New parts take the first UIDs from 26 up that the block does not use.
            Assert.Equal(26, block.Network.InsertContact(Contact.NO, block, "1"));
            Assert.Equal(27, block.Network.InsertContact(Contact.NC, block, "1"));
            Assert.Equal(28, block.Network.InsertCoil(block, "1"));
            Assert.Equal(29, block.Network.AddConstant(block, "Bool", "true", "1"));
            // UID 30 is already used, so after 29 the tag reference gets 31.
            Assert.Equal(31, block.Network.AddTagReference(block, "GLOBAL_CONFIG_DB.DefaultMaster", "Bool", "GlobalVariable", "1"));

            XmlNodeList added = parts("1").ChildNodes;
            Assert.Equal("Contact,Contact,Coil", string.Join(",", added.Cast<XmlNode>().Take(3).Select(x => x.Attributes["Gate"].Value)));
            // A normally open contact has no Negated child; a normally closed one negates its
            // operand.
            Assert.Null(added[0].SelectSingleNode("F:Negated", nsmgr));
            Assert.Equal("operand", added[1].SelectSingleNode("F:Negated/@Name", nsmgr).Value);
            Assert.Equal("LiteralConstant:true", added[3].Attributes["Scope"].Value + ":" + added[3].SelectSingleNode("F:Constant/F:ConstantValue", nsmgr).InnerText);
            Assert.Equal("31", block.Network.GetVariableReferenceID("GLOBAL_CONFIG_DB.DefaultMaster", "1"));
        }

        [Fact]
        public void CallsAndWiresAreAdded()
        {
            BlockInterface fb = block.BlockInterface;
            fb.DBname = "Calls_DB";
            // The call gets UID 40 and the instance 41.
            block.AssignConnectedBlockID(40, ref fb);
            block.Network.AddPartToBlock(fb, "1");
            Assert.Equal("40", block.Network.GetFunctionReferenceID("Calls", "1"));
            XmlNode call = parts("1").LastChild;
            Assert.Equal("GlobalCall:FB:Calls_DB:41", call.Attributes["CallType"].Value + ":" + call.SelectSingleNode("F:CallInfo/@BlockType", nsmgr).Value
                + ":" + call.SelectSingleNode("F:CallInfo/F:Instance/F:Component/@Name", nsmgr).Value + ":" + call.SelectSingleNode("F:CallInfo/F:Instance/@UId", nsmgr).Value);

            // For an OB type AddPartToBlock adds no part, so the last part is still the FB call.
            fb.BlockType = BlockType.OB;
            block.Network.AddPartToBlock(fb, "1");
            Assert.Same(call, parts("1").LastChild);

            // ClearWires removes the whole Wires element.
            block.Network.ClearWires("1");
            Assert.Null(doc.SelectSingleNode("//F:Wires", nsmgr));
            // A Powerrail source takes no attributes, which is why the next assert counts zero.
            block.Network.AddWire("Powerrail", null, "en", "40", "1");
            // This wire starts at output out of part 24 and ends at input en of part 40.
            block.Network.AddWire("NameCon", "out", "24", "en", "40", "1");
            XmlNodeList wires = doc.SelectNodes("//F:Wires/F:Wire", nsmgr);
            Assert.Equal("Powerrail:0:en:40", wires[0].FirstChild.Name + ":" + wires[0].FirstChild.Attributes.Count + ":" + wires[0].LastChild.Attributes["Name"].Value + ":" + wires[0].LastChild.Attributes["UId"].Value);
            Assert.Equal("NameCon:24:out", wires[1].FirstChild.Name + ":" + wires[1].FirstChild.Attributes["UId"].Value + ":" + wires[1].FirstChild.Attributes["Name"].Value);
        }

        [Fact]
        public void PartsVariablesAndReferencesAreRemoved()
        {
            block.Network.RemoveParts("1");
            Assert.Null(parts("1").SelectSingleNode("F:Part", nsmgr));

            // Only accesses to the block's own inputs stay; constants go too.
            block.Network.RemoveVariables("1");
            Assert.Equal(new[] { "21" }, parts("1").SelectNodes("F:Access", nsmgr).Cast<XmlNode>().Select(x => x.Attributes["UId"].Value));

            // Removing the Helper reference drops its call, leaving only access 21.
            block.Network.RemoveReference("Helper", "1");
            Assert.Null(block.Network.GetFunctionReferenceID("Helper", "1"));
            Assert.Equal(1, parts("1").ChildNodes.Count);

            string path = System.IO.Path.GetTempFileName();
            // Save writes the block's document, so the file holds the single Access left.
            block.Network.Save(path);
            Assert.Equal(1, TempProject.Load(path).GetElementsByTagName("Access").Count);
            System.IO.File.Delete(path);
        }
    }
}
