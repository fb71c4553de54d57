using System;
using System.Collections.Generic;
using System.Xml;

namespace TIA
{
    /// <summary>
    /// The name, number, type and inputs of a code block, read from its exported document. DBname,
    /// DBUId and Uid describe a call of the block and are set by the caller.
    /// </summary>
    public class BlockInterface
    {
        internal readonly XmlDocument Doc;

        public string Number;
        public string BlockName;
        public BlockType BlockType;
        public string DBname;
        public string DBUId;
        public string Uid;
        /// <summary>
        /// One entry per member of the Input section, keyed 0 to InCount - 1 in document order.
        /// </summary>
        public Dictionary<int, IO> Inputs = new Dictionary<int, IO>();
        public int InCount;

        public BlockInterface(XmlDocument doc)
        {
            Doc = doc;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("Data", TIAConstants.InterfaceNameSpace);

            Number = getAttribute("Number");
            BlockName = getAttribute("Name");
            Enum.TryParse(getAttribute("Type"), out BlockType);

            foreach (XmlNode member in doc.SelectNodes("/Document/SW.CodeBlock/AttributeList/Interface/Data:Sections/Data:Section[@Name='Input']/Data:Member", nsmgr))
            {
                IO input = new IO();
                input.Name = member.Attributes.GetNamedItem("Name").Value;
                input.Type = member.Attributes.GetNamedItem("Datatype").Value;
                Inputs.Add(InCount, input);
                InCount++;
            }
        }

        /// <summary>
        /// Sets the block's memory layout to Standard in its document.
        /// </summary>
        public void MakeStandard()
        {
            Doc.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/MemoryLayout").InnerText = "Standard";
        }

        private string getAttribute(string name)
        {
            XmlNode node = Doc.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/" + name);
            return node == null ? null : node.InnerText;
        }
    }
}
