// Stand-in for the engineering system's API, not the product: the portal opens a project file
// (plain XML, see README.md) and library files, and writes the project back on Save.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Siemens.Engineering.HW;
using Siemens.Engineering.Library;

namespace Siemens.Engineering
{
    public interface IEngineeringObject
    {
    }

    public interface IEngineeringInstance
    {
        IEngineeringObject Parent { get; }
    }

    public enum ExportOptions
    {
        None = 0,
        WithDefaults = 1,
        WithReadOnly = 2
    }

    public enum ImportOptions
    {
        Override
    }

    public enum AttributeAccessMode
    {
        Read
    }

    public class TiaPortal
    {
        public TiaPortal()
        {
        }

        public ProjectAggregation Projects
        {
            get { return new ProjectAggregation(); }
        }

        public GlobalLibraryAggregation GlobalLibraries
        {
            get { return new GlobalLibraryAggregation(); }
        }

        /// <summary>
        /// Does nothing in this stub, unlike the engineering system, where Dispose releases the
        /// connection to the portal and closes a portal it started.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ProjectAggregation
    {
        internal ProjectAggregation()
        {
        }

        public Project Open(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return new Project(doc, path);
        }
    }

    public class GlobalLibraryAggregation
    {
        internal GlobalLibraryAggregation()
        {
        }

        public ILibrary Open(string path)
        {
            return new MasterCopyLibrary(Held.Load(path));
        }
    }

    public class Project
    {
        readonly XmlDocument doc;
        readonly string path;

        internal Project(XmlDocument doc, string path)
        {
            this.doc = doc;
            this.path = path;
        }

        public DeviceAggregation Devices
        {
            get { return new DeviceAggregation(doc.DocumentElement); }
        }

        /// <summary>
        /// Each subnet holds the nodes that name it, in file order.
        /// </summary>
        public IList<Subnet> Subnets
        {
            get
            {
                List<Node> nodes = doc.SelectNodes("/Project/Device//Node").OfType<XmlElement>().Select(x => new Node(x)).ToList();
                return Held.Children(doc.DocumentElement, "Subnet")
                    .Select(x => new Subnet(x, nodes.Where(n => n.Subnet == x.GetAttribute("Name")).ToList())).ToList();
            }
        }

        public ILibrary ProjectLibrary
        {
            get { return new MasterCopyLibrary(Held.Child(doc.DocumentElement, "ProjectLibrary")); }
        }

        public void Save()
        {
            doc.Save(path);
        }

        /// <summary>
        /// Does nothing in this stub, unlike the engineering system, which closes the project; here
        /// the file changes only through Save.
        /// </summary>
        public void Close()
        {
        }
    }
}
