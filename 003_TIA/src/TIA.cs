/*
 * Wraps a data block exported as XML so that its name, number, type, memory layout, member start
 * values and array bounds can be read and edited in memory, then saved back to a file. A static
 * registry keyed by block number records which file each loaded block came from, so two different
 * files cannot be loaded with the same number. LoadDB must succeed before calling any method that
 * queries with the "Data:" prefix, because it sets up the namespace manager those queries need.
 * Members are found by their Name attribute, and start values are read or written only in the
 * section named "Static".
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace TIA
{
    /// <summary>
    /// Each instance holds one block's XML document and the file path it was loaded from, while the
    /// number registry is shared by all instances.
    /// </summary>
    public class DataBlock
    {
        /// <summary>
        /// Holds an empty document until LoadDB replaces it with the caller's document, which is
        /// edited in place.
        /// </summary>
        private XmlDocument doc = new XmlDocument();

        /// <summary>
        /// Shared by all instances, so a number stays claimed until ClearBlocks or Remove drops it.
        /// </summary>
        private static Dictionary<string, string> dbNumbers = new Dictionary<string, string>(); // this dictionary contains data block numbers along with their file path. 

        /// <summary>
        /// Maps the "Data" prefix to the interface namespace, and is created only when LoadDB
        /// accepts a document.
        /// </summary>
        private XmlNamespaceManager nsmgr;

        private string path;

        /// <summary>
        /// Reads or writes the text of the Name element in the block's attribute list, so a rename
        /// only reaches disk after Save.
        /// </summary>
        public string Name
        {
            get
            {
                if (doc != null)
                    return doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Name").InnerText;
                else
                    return null;
            }

            set
            {
                if (doc != null)
                    doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Name").InnerText = value;
            }
        }

        public string Path
        {
            get
            {
                return path;
            }
        }

        public XmlDocument Doc
        {
            get
            {
                return doc;
            }
        }

        /// <summary>
        /// Builds a new list from the registry keys, so changing the returned list does not change
        /// the registry.
        /// </summary>
        public static List<string> DBNumbers
        {
            get
            {
                List<string> dB = new List<string>();
                foreach (var item in dbNumbers.Keys)
                {
                    dB.Add(item);
                }
                return dB;
            }
        }

        /// <summary>
        /// Returns the data block type. 
        /// </summary>
        /// <returns>Ether SharedDB, GlobalDB, InstanceDB or Error </returns>
        public DatablockType GetDataBlockType()
        {
            // Error is kept when the document has no attribute list, and is also what getDBType
            // returns for a type it does not know.
            DatablockType DBType = DatablockType.Error;
            if (doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList") != null)
            {
                DBType = getDBType(doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/DatablockType").InnerText);
            }
            return DBType;
        }

        public DatablockMemory GetMemoryType()
        {
            // Works the same way as GetDataBlockType, and yields Error when there is no attribute
            // list or the layout text is not Standard or Optimized.
            DatablockMemory DBMemory = DatablockMemory.Error;
            if (doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList") != null)
            {
                DBMemory = getDBMemeory(doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/MemoryLayout").InnerText);
            }
            return DBMemory;
        }

        /// <summary>
        /// Empties the shared registry so that every number can be loaded again, for example before
        /// a new set of files is read.
        /// </summary>
        public static void ClearBlocks()
        {
            dbNumbers.Clear();
        }

        /// <summary>
        /// Accepts a document only if it has an SW.DataBlock element, and returns true when its
        /// number is new or when the same path is loaded again. For example, if number "5" is
        /// registered from a.xml, loading b.xml with number 5 returns false, while loading a.xml
        /// again returns true.
        /// </summary>
        public bool LoadDB(XmlDocument Doc, string path)
        {
            bool success = false;
            // The path is stored before any checks, so it changes even when the load returns
            // false.
            this.path = path;
            if (Doc.SelectSingleNode("/Document/SW.DataBlock")!=null)
            {
                // The document is assigned before the number check, so a rejected load still
                // leaves this instance holding Doc without a new namespace manager.
                doc = Doc;
                // Reads the Number element's text, which becomes the registry key.
                string DBNumber=Doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Number").InnerText;
                if (!dbNumbers.ContainsKey(DBNumber)) // Check fo conflicting DB numbers
                {
                    dbNumbers.Add(DBNumber, path);
                    success = true;
                    doc = Doc;
                    // set up xmlnamespacemanger

                    nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("Data", TIAConstants.InterfaceNameSpace);
                }
                else // since this block doesn't throw error, it assumes that the data is being overwritten.
                {
                    string FilePath;
                    // Gets the path that first claimed this number; only an exact string match of
                    // the path counts as the same file.
                    dbNumbers.TryGetValue(DBNumber, out FilePath);
                    if (path == FilePath)
                    {
                        success = true;
                        doc = Doc;
                        nsmgr = new XmlNamespaceManager(doc.NameTable);
                        nsmgr.AddNamespace("Data", TIAConstants.InterfaceNameSpace);
                    }
                }
            }
            return success;
        }

        public bool SetPoint(string Attribuite, string value)
        {
            bool success = false;
            // Selects every section of the block interface, and needs the "Data" prefix that
            // LoadDB registered.
            XmlNodeList sections = doc.SelectNodes("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr);
            if (sections == null) return false;

            foreach (XmlNode section in sections)
            {
                // Only the Static section is searched, so members of other sections are never
                // matched.
                if (section.Attributes.GetNamedItem("Name").Value == "Static")
                {
                    XmlNodeList members = section.SelectNodes("Data:Member", nsmgr);

                    foreach (XmlNode member in members)
                    {
                        // The first member whose Name attribute matches is the one changed, and a
                        // name that does not match any member leaves success false.
                        if (member.Attributes.GetNamedItem("Name").Value == Attribuite)
                        {
                            if (member.SelectSingleNode("Data:StartValue", nsmgr) != null)// Node exists so just update it.
                            {
                                member.SelectSingleNode("Data:StartValue", nsmgr).InnerText = value;
                                success = true;
                                return success;
                            }
                            // A missing StartValue is created in the interface namespace so that
                            // it sits in the same namespace as its sibling elements.
                            XmlElement startValue = doc.CreateElement("StartValue", TIAConstants.InterfaceNameSpace);
                            startValue.InnerText = value;
                            member.AppendChild(startValue);
                            success = true;
                            return success;
                        }
                    }
                }
            }
            return success;
        }

        public string GetSetPoint(string Attribuite)
        {
            // Walks the sections the same way SetPoint does, but returns the text instead of
            // changing it.
            XmlNodeList sections = doc.SelectNodes("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr);
            if (sections == null) return null;

            foreach (XmlNode section in sections)
            {
                if (section.Attributes.GetNamedItem("Name").Value == "Static")
                {
                    XmlNodeList members = section.SelectNodes("Data:Member", nsmgr);

                    foreach (XmlNode member in members)
                    {
                        if (member.Attributes.GetNamedItem("Name").Value == Attribuite)
                        {
                            // A member without a StartValue node gives null.
                            return member.SelectSingleNode("Data:StartValue", nsmgr)?.InnerText;
                        }
                    }
                }
            }
            // Null means no member of the Static section has that name.
            return null;
        }

        /// <summary>
        /// Finds the array member, then the first section nested inside it, then the element member
        /// named memberName inside that section. Per-element values there are StartValue nodes
        /// whose Path attribute holds the index text, such as "3".
        /// </summary>
        public string GetArraySetPoint(string ArrayName, string index, string memberName)
        {
            XmlNodeList sections = doc.SelectNodes("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr);
            if (sections == null) return null;

            foreach (XmlNode section in sections)
            {
                if (section.Attributes.GetNamedItem("Name").Value == "Static")
                {
                    XmlNodeList members = section.SelectNodes("Data:Member", nsmgr);
                    XmlNode Array = getXMLMember(ArrayName, members);
                    // Moves from the array member down to its nested section, whose children are
                    // the members of the element type.
                    Array = Array.SelectSingleNode("Data:Sections/Data:Section", nsmgr);
                    Array = getXMLMember(memberName, Array.ChildNodes);
                    // The StartValue whose Path is the index is returned; with none, null.
                    foreach (XmlNode item in Array.SelectNodes("Data:StartValue", nsmgr))
                    {
                        if (item.Attributes.GetNamedItem("Path") != null)
                        {
                            if (item.Attributes.GetNamedItem("Path").Value == index)
                            {
                                return item.InnerText;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the start value of one element member of an array of structures, using the same
        /// path of nodes as GetArraySetPoint.
        /// </summary>
        public void ArraySetPoint(string ArrayName, string index, string memberName, string value)
        {
            XmlNodeList sections = doc.SelectNodes("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr);
            if (sections == null) return;

            foreach (XmlNode section in sections)
            {
                if (section.Attributes.GetNamedItem("Name").Value == "Static")
                {
                    XmlNodeList members = section.SelectNodes("Data:Member", nsmgr);
                    XmlNode Array = getXMLMember(ArrayName, members);
                    Array = Array.SelectSingleNode("Data:Sections/Data:Section", nsmgr);
                    Array = getXMLMember(memberName, Array.ChildNodes);
                    foreach (XmlNode item in Array.SelectNodes("Data:StartValue", nsmgr))
                    {
                        if (item.Attributes.GetNamedItem("Path") != null)
                        {
                            if (item.Attributes.GetNamedItem("Path").Value == index)
                            {
                                // An existing StartValue with the same Path is overwritten, so
                                // each index keeps a single value.
                                item.InnerText = value;
                                return;
                            }
                        }
                    }
                    // When no StartValue has this index, a new one is made with a Path attribute
                    // holding the index and is added to the element member.
                    XmlNode startValue = doc.CreateElement("StartValue", TIAConstants.InterfaceNameSpace);
                    XmlAttribute attr = doc.CreateAttribute("Path");
                    attr.Value = index;
                    startValue.Attributes.Append(attr);
                    startValue.InnerText = value;
                    Array.AppendChild(startValue);
                }
            }
        }

        /// <summary>
        /// For arrays of plain types, the StartValue nodes sit directly under the array member and
        /// carry a Path attribute for each index.
        /// </summary>
        public void ArraySetPoint(string ArrayName, string index, string value)
        {
            XmlNodeList sections = doc.SelectNodes("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr);
            if (sections == null) return;

            foreach (XmlNode section in sections)
            {
                if (section.Attributes.GetNamedItem("Name").Value == "Static")
                {
                    XmlNodeList members = section.SelectNodes("Data:Member", nsmgr);
                    XmlNode Array = getXMLMember(ArrayName, members);
                    if (Array.SelectNodes("Data:StartValue", nsmgr) != null)
                    {
                        foreach (XmlNode item in Array.SelectNodes("Data:StartValue", nsmgr))
                        {
                            if (item.Attributes.GetNamedItem("Path") != null)
                            {
                                if (item.Attributes.GetNamedItem("Path").Value == index)
                                {
                                    item.InnerText = value;
                                    return;
                                }
                            }
                        }
                    }
                    // Added as the last child of the array member, with its Path attribute set to
                    // the index text, so a later call with the same index finds and overwrites it.
                    XmlNode startValue = doc.CreateElement("StartValue", TIAConstants.InterfaceNameSpace);
                    XmlAttribute attr = doc.CreateAttribute("Path");
                    attr.Value = index;
                    startValue.Attributes.Append(attr);
                    startValue.InnerText = value;
                    Array.AppendChild(startValue);
                }
            }
        }

        /// <summary>
        /// Rewrites the upper bound in the member's Datatype text, keeping the lower bound and
        /// element type. For example, "Array[0..9] of Int" with length "19" becomes "Array[0..19]
        /// of Int".
        /// </summary>
        public void SetArrayLength(string Array, string length)
        {
            XmlNodeList sections = doc.SelectNodes("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections/Data:Section", nsmgr);
            if (sections == null) return;

            foreach (XmlNode section in sections)
            {
                if (section.Attributes.GetNamedItem("Name").Value == "Static")
                {
                    XmlNodeList members = section.SelectNodes("Data:Member", nsmgr);
                    XmlNode Member = getXMLMember(Array, members);
                    string ArrayType = Member.Attributes.GetNamedItem("Datatype").Value;
                    if (ArrayType != null)
                    {
                        // The new bound replaces the text between the ".." and the first "]", so a
                        // Datatype needs both markers.
                        int startindex = ArrayType.IndexOf("..");
                        int endIndex = ArrayType.IndexOf("]");
                        ArrayType = ArrayType.Remove(startindex + 2, endIndex - (startindex + 2));
                        ArrayType = ArrayType.Insert(startindex + 2, length);
                        Member.Attributes.GetNamedItem("Datatype").Value = ArrayType;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the memory layout to Standard and removes three elements that the code drops only
        /// for this change. It returns false when any of those three elements is absent, but it
        /// still sets the layout and removes the others that are present.
        /// </summary>
        public bool MakeNonOptimized()
        {
            bool success = true;
            doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/MemoryLayout").InnerText = "Standard";
            XmlNode node = doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/DownloadWithoutReinit");
            if (node != null)
            {
                doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList").RemoveChild(node);
            }
            else
            {
                success = false;
            }

            node = doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/MemoryReserve");
            if (node != null)
            {
                doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList").RemoveChild(node);
            }
            else
            {
                success = false;
            }

            node = doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/IsRetainMemResEnabled");
            if (node != null)
            {
                doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList").RemoveChild(node);
            }
            else
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Reads the number from this instance's document, which matches the registry key only
        /// after a successful LoadDB.
        /// </summary>
        public string GetDBNumber()
        {
            return doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Number").InnerText;
        }

        /// <summary>
        /// Reads the number from any exported document without loading it or touching the registry.
        /// </summary>
        public static string GetDBNumber(XmlDocument Doc)
        {
            return Doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Number").InnerText;
        }

        /// <summary>
        /// Changes only the XML text, so the registry still holds the old number for this file.
        /// </summary>
        public void SetDBNumber(string number)
        {
            doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Number").InnerText = number;
        }

        /// <summary>
        /// Reloads a registered block from its file into a new instance. Because the stored path is
        /// passed back to LoadDB, that load is accepted as the same file, and an unknown key gives
        /// null.
        /// </summary>
        public static DataBlock GetDBFromKey(string key)
        {
            string filepath;
            DataBlock db = new DataBlock();
            XmlDocument Doc = new XmlDocument();
            if (dbNumbers.ContainsKey(key))
            {
                dbNumbers.TryGetValue(key, out filepath);
                Doc.Load(filepath);
                db.LoadDB(Doc, filepath);
            }
            else
            {
                db = null;
            }
            return db;
        }

        /// <summary>
        /// Offsets and padded sizes in the XML are in bits, and BITS converts them to bytes. Each
        /// section's last member sets size, so the result comes from the last section that has any
        /// member.
        /// </summary>
        public int GetSize() // returns the memory size of an Data block by byte
        {
            int size = 0;

            decimal offeset = 0;
            decimal typesize = 0;
            decimal BITS = 8;

            XmlNode sections = doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections", nsmgr);
            foreach (XmlNode item in sections.ChildNodes)
            {
                // Only the last member of each section is used, since its offset plus its own size
                // gives the extent of the section.
                XmlNode Section = item.LastChild;
                if (Section != null)
                {
                    XmlNodeList member = Section.SelectNodes("Data:AttributeList/Data:IntegerAttribute", nsmgr); // list of member properties.
                    if (member != null)
                    {
                        foreach (XmlNode node in member)
                        {
                            // Offset is the member's start in bits and PaddedSize is the size of
                            // one element in bits.
                            if (node.Attributes.GetNamedItem("Name").Value == "Offset") offeset = int.Parse(node.InnerText);
                            if (node.Attributes.GetNamedItem("Name").Value == "PaddedSize") typesize = int.Parse(node.InnerText);
                        }
                        // The bounds are the text between "[" and ".." and between ".." and "]",
                        // so "Array[0..9] of Int" gives 10 elements, which multiply the padded
                        // element size. With Offset 16, PaddedSize 16 and 10 elements, size is
                        // (16 + 160) / 8 = 22 bytes.
                        if(Section.Attributes.GetNamedItem("Datatype").Value.Contains("Array"))
                        {
                            int loc1 = Section.Attributes.GetNamedItem("Datatype").Value.IndexOf(']');
                            int loc2 = Section.Attributes.GetNamedItem("Datatype").Value.IndexOf("..");
                            string upperBound = Section.Attributes.GetNamedItem("Datatype").Value;
                            upperBound = upperBound.Remove(loc1);
                            upperBound = upperBound.Remove(0, loc2 + 2);
                            int loc0 = Section.Attributes.GetNamedItem("Datatype").Value.IndexOf('[');
                            int lower = int.Parse(Section.Attributes.GetNamedItem("Datatype").Value.Substring(loc0 + 1, loc2 - loc0 - 1));
                            typesize = typesize * (int.Parse(upperBound) - lower + 1);
                            size = (int)Math.Ceiling((offeset + typesize) / BITS);
                        }
                        else
                        {
                            // For a plain type the start is rounded up to a whole byte and the
                            // type's byte size is added. For example, Offset 32 with Datatype Int
                            // gives 32/8 = 4 plus 2, so 6 bytes.
                            int ts = variblesize(Section.Attributes.GetNamedItem("Datatype").Value);
                            if (ts != -1)
                            {
                                size = (int)Math.Ceiling(offeset / BITS) + ts;
                            }
                            else
                            {
                                // A type that variblesize does not list counts as 4 bytes after
                                // the rounded offset.
                                size = (int)Math.Ceiling(offeset / BITS) + 4; // Assuming that the type of is a Struct or a UDT
                            }
                        }                        
                    }
                }
            }
            
            
            return size;
        }

        public string InstanceOf()
        {
            // Reads the InstanceOfName element, which names the block this data block is an
            // instance of.
            return doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/InstanceOfName").InnerText;
        }

        /// <summary>
        /// Removes this block's number from the shared registry, so another file may load with that
        /// number afterwards.
        /// </summary>
        public void Remove()
        {
            dbNumbers.Remove(this.GetDBNumber());
        }

        /// <summary>
        /// Searches the direct children of every section for a node whose Name matches, and fills a
        /// new Member with its name, datatype, offset and HMI flags. When more than one node
        /// matches, the later one wins, and when none matches the Member comes back as created.
        /// </summary>
        public Member GetMemberInfo(string memberName)
        {
            XmlNode sections = doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections", nsmgr);
            Member member = new Member();
            foreach (XmlNode section in sections.ChildNodes)
            {
                foreach (XmlNode node in section.ChildNodes)
                {
                    if (node.Attributes.GetNamedItem("Name") != null)
                    {
                        if (node.Attributes.GetNamedItem("Name").Value == memberName)
                        {
                            member.Name = memberName;
                            member.Type = node.Attributes.GetNamedItem("Datatype").Value;
                            XmlNode attributeList = node.SelectSingleNode("Data:AttributeList", nsmgr);
                            if (attributeList != null)
                            {
                                foreach (XmlNode memberSettings in attributeList.ChildNodes)
                                {
                                    if (memberSettings.Attributes.GetNamedItem("Name") != null)
                                    {
                                        if (memberSettings.Attributes.GetNamedItem("Name").Value == "Offset")
                                        {
                                            // The bit offset becomes a byte.bit value. For
                                            // example, bit offset 19 gives 19/8 = 2 and 19%8 = 3,
                                            // so the offset is 2.3.
                                            int wholenumber = int.Parse(memberSettings.InnerText) / 8;
                                            int remander = int.Parse(memberSettings.InnerText) % 8;
                                            decimal offset = wholenumber + (decimal)remander / 10;
                                            member.Offset = offset;
                                        }
                                        if (memberSettings.Attributes.GetNamedItem("Name").Value == "HmiAccessible")
                                        {
                                            // Only the exact texts "true" and "false" set the
                                            // flag, and any other text leaves it unchanged.
                                            if (memberSettings.InnerText == "true")
                                            {
                                                member.HMIAccess = true;
                                            }
                                            else if (memberSettings.InnerText == "false")
                                            {
                                                member.HMIAccess = false;
                                            }
                                        }
                                        if (memberSettings.Attributes.GetNamedItem("Name").Value == "HmiVisible")
                                        {
                                            if (memberSettings.InnerText == "true")
                                            {
                                                member.HMIVis = true;
                                            }
                                            else if (memberSettings.InnerText == "false")
                                            {
                                                member.HMIVis = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return member;
        }

        /// <summary>
        /// Collects the Name of each direct child of every section, in document order, and skips
        /// children that have no Name attribute.
        /// </summary>
        public List<string> GetMemberNames() // list data block member names.
        {
            XmlNode sections = doc.SelectSingleNode("/Document/SW.DataBlock/AttributeList/Interface/Data:Sections", nsmgr);
            List<string> members = new List<string>();
            foreach (XmlNode section in sections.ChildNodes)
            {
                foreach (XmlNode node in section.ChildNodes)
                {
                    if (node.Attributes.GetNamedItem("Name") != null)
                        members.Add(node.Attributes.GetNamedItem("Name").Value);
                }
            }
            return members;
        }

        /// <summary>
        /// Writes the current document, with all edits, to the given path, which need not be the
        /// path it was loaded from.
        /// </summary>
        public void Save(string path)
        {
            doc.Save(path);
        }

        #region private methods


        /// <summary>
        /// "IDBofFB" is the text that maps to InstanceDB, and any text not listed gives Error.
        /// </summary>
        private DatablockType getDBType(string type) // used to convert output from XML file to Enum. 
        {
            DatablockType returnvalue;
            switch (type)
            {
                case "SharedDB":
                    returnvalue = DatablockType.SharedDB;
                    break;
                case "GlobalDB":
                    returnvalue = DatablockType.GlobalDB;
                    break;
                case "IDBofFB":
                    returnvalue = DatablockType.InstanceDB;
                    break;
                default: returnvalue = DatablockType.Error;
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// Matching ignores case, so "Int" and "INT" give the same size.
        /// </summary>
        private int variblesize(string type) // return the size of a variable in the number of bytes. since min is 1 it will return a -1 if not found.
        {
            int ts = -1; // type size
            switch (type.ToLower())
            {
                case "bool":
                    ts = 2;
                    break;
                case "int":
                    ts = 2;
                    break;
                case "byte":
                    ts = 2;
                    break;
                case "lint":
                    ts = 8;
                    break;
                case "dint":
                    ts = 4;
                    break;
                case "word":
                    ts = 2;
                    break;
                case "real":
                    ts = 4;
                    break;
                case "lreal":
                    ts = 8;
                    break;
                case "string":
                    ts = 256;
                    break;
                case "dword":
                    ts = 4;
                    break;
                case "date":
                    ts = 2;
                    break;
                default: ts = -1;
                    break;
            }
            return ts;
        }

        /// <summary>
        /// Converts the MemoryLayout text to the enum with an exact, case-sensitive match, and any
        /// other text gives Error.
        /// </summary>
        private DatablockMemory getDBMemeory(string memory)
        {
            DatablockMemory returnvalue;
            switch (memory)
            {
                case "Standard":
                    returnvalue = DatablockMemory.Standard;
                    break;
                case "Optimized":
                    returnvalue = DatablockMemory.Optimized;
                    break;
                default: returnvalue = DatablockMemory.Error;
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the first node whose Name attribute equals memberName, or null when none does.
        /// Each node checked must have a Name attribute.
        /// </summary>
        private XmlNode getXMLMember(string memberName, XmlNodeList memberNodes)
        {
            foreach (XmlNode item in memberNodes)
            {
                if (item.Attributes.GetNamedItem("Name").Value == memberName)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion
    }
}
