// Stand-in for the engineering system's API, not the product: project and global libraries,
// whose master copies hold documents that CopyTo imports into a controller's folder.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Siemens.Engineering.Library.MasterCopies;

namespace Siemens.Engineering.Library
{
    public interface ILibrary
    {
        MasterCopySystemFolder MasterCopyFolder { get; }
    }

    /// <summary>
    /// A Library file or the ProjectLibrary element of a project file.
    /// </summary>
    internal class MasterCopyLibrary : ILibrary
    {
        readonly XmlElement element;

        internal MasterCopyLibrary(XmlElement element)
        {
            this.element = element;
        }

        public MasterCopySystemFolder MasterCopyFolder
        {
            get { return new MasterCopySystemFolder(element); }
        }
    }
}

namespace Siemens.Engineering.Library.MasterCopies
{
    public enum MasterCopyMode
    {
        Default
    }

    public class MasterCopySystemFolder
    {
        readonly XmlElement element;

        internal MasterCopySystemFolder(XmlElement element)
        {
            this.element = element;
        }

        public HeldAggregation<MasterCopy> MasterCopies
        {
            get { return new HeldAggregation<MasterCopy>(element, "MasterCopy", x => new MasterCopy(x)); }
        }

        public HeldAggregation<MasterCopyUserFolder> Folders
        {
            get { return new HeldAggregation<MasterCopyUserFolder>(element, "Folder", x => new MasterCopyUserFolder(x)); }
        }
    }

    public class MasterCopyUserFolder : Held
    {
        internal MasterCopyUserFolder(XmlElement element)
            : base(element)
        {
        }

        public HeldAggregation<MasterCopy> MasterCopies
        {
            get { return new MasterCopySystemFolder(Element).MasterCopies; }
        }

        public HeldAggregation<MasterCopyUserFolder> Folders
        {
            get { return new MasterCopySystemFolder(Element).Folders; }
        }
    }

    public class MasterCopy : Held
    {
        internal MasterCopy(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Imports each document of the copy into the target (a program block folder, the data
        /// type folder or the tag folder) and returns what it made.
        /// </summary>
        public IList<IEngineeringObject> CopyTo(IEngineeringObject target, MasterCopyMode mode)
        {
            ICopyTarget folder = (ICopyTarget)target;
            return Children(Element, "Document").Select(x => folder.Add(x)).ToList();
        }
    }
}
