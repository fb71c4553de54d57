// Stand-in for the engineering system's API, not the product: a controller's program blocks,
// data types, tag tables and external sources, each block held as the document that was imported.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Siemens.Engineering.Compiler;

namespace Siemens.Engineering.SW
{
    public enum ProgrammingLanguage
    {
        Undef,
        LAD,
        FBD,
        STL,
        SCL,
        DB
    }

    public interface IBlock
    {
        string Name { get; }
        ProgrammingLanguage ProgrammingLanguage { get; }
        void Export(string path, ExportOptions options);
    }

    public interface IBlockAggregation : IEnumerable<IBlock>
    {
        IBlock Find(string name);
        void Delete(IBlock block);
        IList<IBlock> Import(string path, ImportOptions options);
    }

    public class ProgramBlock : HeldDocument, IBlock
    {
        internal ProgramBlock(XmlElement element)
            : base(element)
        {
        }

        public ProgrammingLanguage ProgrammingLanguage
        {
            get
            {
                ProgrammingLanguage language;
                XmlNode node = Element.SelectSingleNode("*[1]/AttributeList/ProgrammingLanguage");
                System.Enum.TryParse(node == null ? "" : node.InnerText, out language);
                return language;
            }
        }
    }

    public class BlockAggregation : DocumentAggregation<IBlock>, IBlockAggregation
    {
        internal BlockAggregation(XmlElement container, XmlElement scope)
            : base(container, scope, x => new ProgramBlock(x))
        {
        }
    }

    public class ProgramblockUserFolderAggregation : HeldAggregation<ProgramblockUserFolder>
    {
        readonly XmlElement scope;

        internal ProgramblockUserFolderAggregation(XmlElement container, XmlElement scope)
            : base(container, "Folder", x => new ProgramblockUserFolder(x, scope))
        {
            this.scope = scope;
        }

        public ProgramblockUserFolder Create(string name)
        {
            XmlElement folder = Container.OwnerDocument.CreateElement("Folder");
            folder.SetAttribute("Name", name);
            return Wrap((XmlElement)Container.AppendChild(folder));
        }
    }

    public class ProgramblockUserFolder : Held, ICopyTarget
    {
        readonly XmlElement scope;

        internal ProgramblockUserFolder(XmlElement element, XmlElement scope)
            : base(element)
        {
            this.scope = scope;
        }

        public ProgramblockUserFolderAggregation Folders
        {
            get { return new ProgramblockUserFolderAggregation(Element, scope); }
        }

        public IBlockAggregation Blocks
        {
            get { return new BlockAggregation(Element, scope); }
        }

        IEngineeringObject ICopyTarget.Add(XmlElement document)
        {
            return (IEngineeringObject)new BlockAggregation(Element, scope).Add(document);
        }
    }

    /// <summary>
    /// The controller's ProgramBlocks element.
    /// </summary>
    public class ProgramblockSystemFolder : IEngineeringObject, ICopyTarget
    {
        readonly XmlElement element;

        internal ProgramblockSystemFolder(XmlElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return "Program blocks"; }
        }

        public ProgramblockUserFolderAggregation Folders
        {
            get { return new ProgramblockUserFolderAggregation(element, element); }
        }

        public IBlockAggregation Blocks
        {
            get { return new BlockAggregation(element, element); }
        }

        public SystemblockSystemFolder SystemFolder
        {
            get { return new SystemblockSystemFolder(Held.Child(element, "SystemBlocks"), element); }
        }

        /// <summary>
        /// Writes the source kept with each block, or a heading and end line made from its type and
        /// name.
        /// </summary>
        public void GenerateSourceFromBlocks(IEnumerable<IBlock> blocks, string path)
        {
            // The engineering system writes each block's full source generated from its code; this
            // stub only copies back source kept from an external source, and for any other block
            // writes just a heading and end line with no body.
            StringBuilder text = new StringBuilder();
            foreach (ProgramBlock block in blocks)
            {
                XmlNode source = block.Element.SelectSingleNode("Source");
                if (source != null)
                {
                    text.Append(source.InnerText);
                }
                else
                {
                    XmlNode type = block.Element.SelectSingleNode("*[1]/AttributeList/Type");
                    string heading = ExternalSource.Headings.First(x => x.Value == (type == null ? "" : type.InnerText)).Key;
                    text.AppendFormat("{0} \"{1}\"\r\nEND_{0}\r\n", heading, block.Name);
                }
            }
            File.WriteAllText(path, text.ToString());
        }

        /// <summary>
        /// Compiles nothing and returns an empty result, unlike the engineering system, which
        /// compiles the blocks and reports their errors and warnings.
        /// </summary>
        public CompilerResult Compile(BuildOptions options)
        {
            return new CompilerResult();
        }

        IEngineeringObject ICopyTarget.Add(XmlElement document)
        {
            return (IEngineeringObject)new BlockAggregation(element, element).Add(document);
        }
    }

    public class SystemblockSystemFolder
    {
        readonly XmlElement element;
        readonly XmlElement scope;

        internal SystemblockSystemFolder(XmlElement element, XmlElement scope)
        {
            this.element = element;
            this.scope = scope;
        }

        public IList<SystemblockComponentFolder> Folders
        {
            get { return Held.Children(element, "Folder").Select(x => new SystemblockComponentFolder(x, scope)).ToList(); }
        }
    }

    public class SystemblockComponentFolder
    {
        readonly XmlElement element;
        readonly XmlElement scope;

        internal SystemblockComponentFolder(XmlElement element, XmlElement scope)
        {
            this.element = element;
            this.scope = scope;
        }

        public IBlockAggregation Blocks
        {
            get { return new BlockAggregation(element, scope); }
        }
    }

    /// <summary>
    /// The controller's DataTypes element.
    /// </summary>
    public class ControllerDatatypeSystemFolder : IEngineeringObject, ICopyTarget
    {
        readonly XmlElement element;

        internal ControllerDatatypeSystemFolder(XmlElement element)
        {
            this.element = element;
        }

        public DocumentAggregation<ControllerDatatype> Datatypes
        {
            get { return new DocumentAggregation<ControllerDatatype>(element, element, x => new ControllerDatatype(x)); }
        }

        public ControllerDatatypeUserFolderAggregation Folders
        {
            get { return new ControllerDatatypeUserFolderAggregation(element, element); }
        }

        IEngineeringObject ICopyTarget.Add(XmlElement document)
        {
            return Datatypes.Add(document);
        }
    }

    public class ControllerDatatypeUserFolderAggregation : HeldAggregation<ControllerDatatypeUserFolder>
    {
        internal ControllerDatatypeUserFolderAggregation(XmlElement container, XmlElement scope)
            : base(container, "Folder", x => new ControllerDatatypeUserFolder(x, scope))
        {
        }
    }

    public class ControllerDatatypeUserFolder : Held
    {
        readonly XmlElement scope;

        internal ControllerDatatypeUserFolder(XmlElement element, XmlElement scope)
            : base(element)
        {
            this.scope = scope;
        }

        public ControllerDatatypeUserFolderAggregation Folders
        {
            get { return new ControllerDatatypeUserFolderAggregation(Element, scope); }
        }

        public DocumentAggregation<ControllerDatatype> Datatypes
        {
            get { return new DocumentAggregation<ControllerDatatype>(Element, scope, x => new ControllerDatatype(x)); }
        }
    }

    public class ControllerDatatype : HeldDocument
    {
        internal ControllerDatatype(XmlElement element)
            : base(element)
        {
        }    }

    /// <summary>
    /// The controller's TagTables element.
    /// </summary>
    public class ControllerTagSystemFolder : IEngineeringObject, ICopyTarget
    {
        readonly XmlElement element;

        internal ControllerTagSystemFolder(XmlElement element)
        {
            this.element = element;
        }

        public DocumentAggregation<ControllerTagTable> TagTables
        {
            get { return new DocumentAggregation<ControllerTagTable>(element, element, x => new ControllerTagTable(x)); }
        }

        IEngineeringObject ICopyTarget.Add(XmlElement document)
        {
            return TagTables.Add(document);
        }
    }

    public class ControllerTagTable : HeldDocument
    {
        internal ControllerTagTable(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// The table's SW.ControllerUserConstant entries, each exported as a document of its own.
        /// </summary>
        public IList<ControllerUserConstant> Constants
        {
            get
            {
                return Element.SelectNodes("SW.ControllerTagTable/ObjectList/SW.ControllerUserConstant").OfType<XmlElement>()
                    .Select(x => new ControllerUserConstant(x)).ToList();
            }
        }
    }

    public class ControllerUserConstant
    {
        readonly XmlElement element;

        internal ControllerUserConstant(XmlElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return element.SelectSingleNode("AttributeList/Name").InnerText; }
        }

        public void Export(string path, ExportOptions options)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Document")).AppendChild(doc.ImportNode(element, true));
            doc.Save(path);
        }
    }

    /// <summary>
    /// The controller's ExternalSources element, holding one Source element per source file.
    /// </summary>
    public class ExternalSourceSystemFolder
    {
        readonly XmlElement element;
        readonly XmlElement blocks;

        internal ExternalSourceSystemFolder(XmlElement element, XmlElement blocks)
        {
            this.element = element;
            this.blocks = blocks;
        }

        public ExternalSourceAggregation ExternalSources
        {
            get { return new ExternalSourceAggregation(element, blocks); }
        }
    }

    public class ExternalSourceAggregation : HeldAggregation<ExternalSource>
    {
        internal ExternalSourceAggregation(XmlElement container, XmlElement blocks)
            : base(container, "Source", x => new ExternalSource(x, blocks))
        {
        }

        public ExternalSource CreateFromFile(string name, string path)
        {
            XmlElement source = Container.OwnerDocument.CreateElement("Source");
            source.SetAttribute("Name", name);
            source.InnerText = File.ReadAllText(path);
            return Wrap((XmlElement)Container.AppendChild(source));
        }
    }

    public class ExternalSource : Held
    {
        /// <summary>
        /// SCL headings and the block types they make.
        /// </summary>
        internal static readonly Dictionary<string, string> Headings = new Dictionary<string, string>
        {
            { "FUNCTION_BLOCK", "FB" }, { "FUNCTION", "FC" }, { "ORGANIZATION_BLOCK", "OB" }
        };

        readonly XmlElement blocks;

        internal ExternalSource(XmlElement element, XmlElement blocks)
            : base(element)
        {
            this.blocks = blocks;
        }

        /// <summary>
        /// Makes one SCL block per heading, with the next free number of its type, each keeping
        /// its part of the source. A block of the same name is replaced in its folder.
        /// </summary>
        public void GenerateBlocksFromSourceAndCompile()
        {
            // Unlike the engineering system, which compiles the source and reports errors in it,
            // this stub only cuts the text at each recognised heading and stores the pieces as
            // blocks; nothing is compiled or checked.
            string text = Element.InnerText;
            MatchCollection headings = Regex.Matches(text, "^[ \\t]*(FUNCTION_BLOCK|FUNCTION|ORGANIZATION_BLOCK)[ \\t]+\"([^\"]+)\"", RegexOptions.Multiline);
            for (int i = 0; i < headings.Count; i++)
            {
                string name = headings[i].Groups[2].Value;
                string type = Headings[headings[i].Groups[1].Value];
                int end = i + 1 < headings.Count ? headings[i + 1].Index : text.Length;

                XmlElement old = blocks.GetElementsByTagName("Document").OfType<XmlElement>().FirstOrDefault(x => NameOf(x) == name);
                XmlNode folder = old == null ? blocks : old.ParentNode;
                int number = 1;
                while (blocks.GetElementsByTagName("Document").OfType<XmlElement>().Any(x => x != old &&
                    x.SelectSingleNode("*[1]/AttributeList[Type='" + type + "' and Number='" + number + "']") != null))
                    number++;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(string.Format("<Document><SW.CodeBlock><AttributeList><Name/><Number>{0}</Number><Type>{1}</Type>" +
                    "<ProgrammingLanguage>SCL</ProgrammingLanguage><MemoryLayout>Optimized</MemoryLayout></AttributeList></SW.CodeBlock><Source/></Document>", number, type));
                doc.SelectSingleNode("Document/SW.CodeBlock/AttributeList/Name").InnerText = name;
                doc.SelectSingleNode("Document/Source").InnerText = text.Substring(headings[i].Index, end - headings[i].Index);
                Held.Import((XmlElement)folder, blocks, doc.DocumentElement);
            }
        }
    }
}
