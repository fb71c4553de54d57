/*
 * Wraps an exported controller tag table XML document and reads tag names, addresses and data
 * types from it. LoadTable must succeed before GetTagNames or GetTag is called, because both query
 * the stored document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TIA
{
    public class TagTable
    {
        private string path;
        private XmlDocument doc;

        public TagTable()
        {
        }

        public string Path
        {
            get
            {
                return this.path;
            }
        }

        /// <summary>
        /// Accepts the document only if it has a Document/SW.ControllerTagTable element. Otherwise
        /// it returns false and keeps any previously loaded document and path.
        /// </summary>
        public bool LoadTable(XmlDocument doc, string path)
        {
            if (doc.SelectSingleNode("Document/SW.ControllerTagTable") != null)
            {
                this.doc = doc;
                this.path = path;
                return true;
            }
            else
            {
                return false;
            }
        }

        public List<string> GetTagNames()
        {
            List<string> tagNames = new List<string>();
            XmlNodeList tags = doc.SelectNodes("Document/SW.ControllerTagTable/ObjectList/SW.ControllerTag");

            foreach (XmlNode tag in tags)
            {
                // Tags without a Name element are skipped.
                if (tag.SelectSingleNode("AttributeList/Name") != null)
                {
                    tagNames.Add(tag.SelectSingleNode("AttributeList/Name").InnerText);
                }
            }
            return tagNames;
        }

        /// <summary>
        /// Returns a new Tag filled from the tag whose name matches. With no match, a default Tag
        /// comes back; with duplicate names, the last one wins. Address and Type stay unset when
        /// their elements are missing.
        /// </summary>
        public Tag GetTag(string tagName)
        {
            Tag ret = new Tag();
            XmlNodeList tags = doc.SelectNodes("Document/SW.ControllerTagTable/ObjectList/SW.ControllerTag");
            foreach (XmlNode tag in tags)
            {
                if (tag.SelectSingleNode("AttributeList/Name") != null)
                {
                    if (tag.SelectSingleNode("AttributeList/Name").InnerText == tagName)
                    {
                        ret.Name = tagName;
                        if (tag.SelectSingleNode("AttributeList/LogicalAddress") != null)
                        {
                            ret.Address = tag.SelectSingleNode("AttributeList/LogicalAddress").InnerText;
                        }
                        if (tag.SelectSingleNode("LinkList/DataType/Name") != null)
                        {
                            ret.Type = tag.SelectSingleNode("LinkList/DataType/Name").InnerText;
                        }
                    }
                }
            }
            return ret;
        }
    }
}
