// Stand-in for the engineering system's API, not the product: every object of the stand-in is a
// view on an element of the project file (or library file) that was opened, so a change is a
// change of that XML and Project.Save writes it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Siemens.Engineering
{
    /// <summary>
    /// An object held as one element: a Document (block, data type, tag table, constant), a Folder,
    /// a Source or a MasterCopy.
    /// </summary>
    public abstract class Held : IEngineeringObject
    {
        internal readonly XmlElement Element;

        internal Held(XmlElement element)
        {
            Element = element;
        }

        public string Name
        {
            get { return NameOf(Element); }
        }

        /// <summary>
        /// A Name attribute, or else the AttributeList/Name of the document's content.
        /// </summary>
        internal static string NameOf(XmlElement element)
        {
            if (element.HasAttribute("Name"))
                return element.GetAttribute("Name");
            XmlNode name = element.SelectSingleNode("*[1]/AttributeList/Name");
            return name == null ? null : name.InnerText;
        }

        internal static List<XmlElement> Children(XmlElement parent, string tag)
        {
            return parent.ChildNodes.OfType<XmlElement>().Where(x => x.Name == tag).ToList();
        }

        internal static XmlElement Child(XmlElement parent, string tag)
        {
            XmlElement child = Children(parent, tag).FirstOrDefault();
            if (child == null)
                child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(tag));
            return child;
        }

        /// <summary>
        /// Puts a copy of document into container after removing every document of the same name
        /// anywhere below scope.
        /// </summary>
        internal static XmlElement Import(XmlElement container, XmlElement scope, XmlElement document)
        {
            string name = NameOf(document);
            foreach (XmlElement old in scope.GetElementsByTagName("Document").OfType<XmlElement>().Where(x => NameOf(x) == name).ToList())
                old.ParentNode.RemoveChild(old);
            return (XmlElement)container.AppendChild(container.OwnerDocument.ImportNode(document, true));
        }

        internal static XmlElement Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.DocumentElement;
        }

    }

    /// <summary>
    /// A held Document: a block, a data type or a tag table.
    /// </summary>
    public abstract class HeldDocument : Held
    {
        internal HeldDocument(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Writes the held document as a file of its own, without the source kept with a block.
        /// </summary>
        public void Export(string path, ExportOptions options)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement copy = (XmlElement)doc.AppendChild(doc.ImportNode(Element, true));
            foreach (XmlElement source in Children(copy, "Source"))
                copy.RemoveChild(source);
            doc.Save(path);
        }
    }

    /// <summary>
    /// The elements of one tag directly below a container, found by name.
    /// </summary>
    public class HeldAggregation<T> : IEnumerable<T> where T : class
    {
        internal readonly XmlElement Container;
        readonly string tag;
        internal readonly Func<XmlElement, T> Wrap;

        internal HeldAggregation(XmlElement container, string tag, Func<XmlElement, T> wrap)
        {
            Container = container;
            this.tag = tag;
            Wrap = wrap;
        }

        public int Count
        {
            get { return Held.Children(Container, tag).Count; }
        }

        public T Find(string name)
        {
            XmlElement found = Held.Children(Container, tag).FirstOrDefault(x => Held.NameOf(x) == name);
            return found == null ? null : Wrap(found);
        }

        /// <summary>
        /// Removes the object; null does nothing.
        /// </summary>
        public void Delete(T item)
        {
            Held held = item as Held;
            if (held != null && held.Element.ParentNode != null)
                held.Element.ParentNode.RemoveChild(held.Element);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Held.Children(Container, tag).Select(Wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Documents of a folder; an import replaces a document of the same name anywhere in the scope
    /// (the controller's blocks, data types or tag tables).
    /// </summary>
    public class DocumentAggregation<T> : HeldAggregation<T> where T : class
    {
        readonly XmlElement scope;

        internal DocumentAggregation(XmlElement container, XmlElement scope, Func<XmlElement, T> wrap)
            : base(container, "Document", wrap)
        {
            this.scope = scope;
        }

        public IList<T> Import(string path, ImportOptions options)
        {
            return new List<T> { Add(Held.Load(path)) };
        }

        internal T Add(XmlElement document)
        {
            return Wrap(Held.Import(Container, scope, document));
        }
    }

    /// <summary>
    /// A folder that a master copy can be copied into.
    /// </summary>
    internal interface ICopyTarget
    {
        IEngineeringObject Add(XmlElement document);
    }
}
