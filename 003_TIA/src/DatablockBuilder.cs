using System.Xml;

namespace TIA
{
    public static class DatablockBuilder
    {
        /// <summary>
        /// Builds the instance data block of an FB: named fb.DBname, numbered DBnumber, with the
        /// FB's memory layout and its Input, Output, InOut and Static sections. Its number is not
        /// left registered; the caller saves it.
        /// </summary>
        public static DataBlock CreateInstanceDB(BlockInterface fb, int DBnumber)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement attributes = (XmlElement)doc.AppendChild(doc.CreateElement("Document"))
                .AppendChild(doc.CreateElement("SW.DataBlock"))
                .AppendChild(doc.CreateElement("AttributeList"));
            attributes.AppendChild(doc.CreateElement("DatablockType")).InnerText = "IDBofFB";
            attributes.AppendChild(doc.CreateElement("InstanceOfName")).InnerText = fb.BlockName;
            XmlNode sections = attributes.AppendChild(doc.CreateElement("Interface"))
                .AppendChild(doc.CreateElement("Sections", TIAConstants.InterfaceNameSpace));
            attributes.AppendChild(doc.CreateElement("MemoryLayout")).InnerText = fb.Doc.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/MemoryLayout").InnerText;
            attributes.AppendChild(doc.CreateElement("Name")).InnerText = fb.DBname;
            attributes.AppendChild(doc.CreateElement("Number")).InnerText = DBnumber.ToString();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(fb.Doc.NameTable);
            nsmgr.AddNamespace("Data", TIAConstants.InterfaceNameSpace);
            foreach (XmlNode section in fb.Doc.SelectNodes("/Document/SW.CodeBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr))
            {
                string name = section.Attributes.GetNamedItem("Name").Value;
                if (name == "Input" || name == "Output" || name == "InOut" || name == "Static")
                    sections.AppendChild(doc.ImportNode(section, true));
            }

            // LoadDB registers the number; a refused load still holds the document, which is all
            // the caller saves.
            DataBlock db = new DataBlock();
            if (db.LoadDB(doc, null))
                db.Remove();
            return db;
        }
    }
}
