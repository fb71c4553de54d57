// Stand-in for the engineering system's API, not the product: the device tree of the project
// file, read from its Device, DeviceItem, InternalDeviceItem, Address, Node and Attribute elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Siemens.Engineering.SW;

namespace Siemens.Engineering.HW
{
    /// <summary>
    /// Named by member in the file's DeviceItemType attribute.
    /// </summary>
    public enum DeviceItemType
    {
        Module = 0,
        Interface = 1,
        InterfaceMastersystemCarrier = 2,
        ProfibusMastersystem = 10242
    }

    public class DeviceAggregation : HeldAggregation<Device>
    {
        internal DeviceAggregation(XmlElement project)
            : base(project, "Device", x => new Device(x))
        {
        }
    }

    public class Device : Held
    {
        internal Device(XmlElement element)
            : base(element)
        {
        }

        public IDeviceItemAggregation DeviceItems
        {
            get { return new DeviceItemAggregation(Element); }
        }
    }

    public interface IDeviceItemAggregation : IEnumerable<IDeviceItem>
    {
    }

    internal class DeviceItemAggregation : IDeviceItemAggregation
    {
        readonly XmlElement parent;

        internal DeviceItemAggregation(XmlElement parent)
        {
            this.parent = parent;
        }

        public IEnumerator<IDeviceItem> GetEnumerator()
        {
            return Held.Children(parent, "DeviceItem")
                .Select(x => x.GetAttribute("Controller") == "true" ? new ControllerTarget(x) : new DeviceItem(x))
                .ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IDeviceItem
    {
        string Name { get; }
        IDeviceItemAggregation DeviceItems { get; }
        IList<AddressObject> Addresses { get; }
        IList<InternalDeviceItem> InternalDeviceItems { get; }
        string ConfigObjectTypeName { get; }
        string Subtype { get; }
        DeviceItemType DeviceItemType { get; }
        IList<Node> Nodes { get; }
    }

    public class DeviceItem : InternalDeviceItem, IDeviceItem
    {
        internal DeviceItem(XmlElement element)
            : base(element)
        {
        }

        public IDeviceItemAggregation DeviceItems
        {
            get { return new DeviceItemAggregation(Element); }
        }

        public string ConfigObjectTypeName
        {
            get { return Element.GetAttribute("ConfigObjectTypeName"); }
        }

        public string Subtype
        {
            get { return Element.GetAttribute("Subtype"); }
        }

        public DeviceItemType DeviceItemType
        {
            get
            {
                DeviceItemType type;
                Enum.TryParse(Element.GetAttribute("DeviceItemType"), out type);
                return type;
            }
        }

        public IList<Node> Nodes
        {
            get { return Held.Children(Element, "Node").Select(x => new Node(x)).ToList(); }
        }
    }

    /// <summary>
    /// A CPU: a device item marked Controller="true" that holds the program.
    /// </summary>
    public class ControllerTarget : DeviceItem
    {
        internal ControllerTarget(XmlElement element)
            : base(element)
        {
        }

        public ProgramblockSystemFolder ProgramblockFolder
        {
            get { return new ProgramblockSystemFolder(Held.Child(Element, "ProgramBlocks")); }
        }

        public ControllerDatatypeSystemFolder ControllerDatatypeFolder
        {
            get { return new ControllerDatatypeSystemFolder(Held.Child(Element, "DataTypes")); }
        }

        public ControllerTagSystemFolder ControllerTagFolder
        {
            get { return new ControllerTagSystemFolder(Held.Child(Element, "TagTables")); }
        }

        public ExternalSourceSystemFolder ExternalSourceFolder
        {
            get { return new ExternalSourceSystemFolder(Held.Child(Element, "ExternalSources"), Held.Child(Element, "ProgramBlocks")); }
        }
    }

    public class AddressObject
    {
        readonly XmlElement element;

        internal AddressObject(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// 1 input, 2 output.
        /// </summary>
        public int IoType
        {
            get { return number("IoType"); }
        }

        /// <summary>
        /// In bytes.
        /// </summary>
        public int StartAddress
        {
            get { return number("StartAddress"); }
        }

        /// <summary>
        /// In bits.
        /// </summary>
        public int Length
        {
            get { return number("Length"); }
        }

        public int ProcessImagePartNumber
        {
            get { return number("ProcessImagePartNumber"); }
        }

        int number(string attribute)
        {
            int value;
            int.TryParse(element.GetAttribute(attribute), out value);
            return value;
        }
    }

    /// <summary>
    /// An element with a Name, addresses, attributes and inner items.
    /// </summary>
    public class InternalDeviceItem : Held
    {
        internal InternalDeviceItem(XmlElement element)
            : base(element)
        {
        }

        public IList<InternalDeviceItem> InternalDeviceItems
        {
            get { return Held.Children(Element, "InternalDeviceItem").Select(x => new InternalDeviceItem(x)).ToList(); }
        }

        public IList<AddressObject> Addresses
        {
            get { return Held.Children(Element, "Address").Select(x => new AddressObject(x)).ToList(); }
        }

        public IList<string> GetAttributeNames(AttributeAccessMode mode)
        {
            return Node.AttributeNames(Element);
        }

        public object GetAttribute(string name)
        {
            return Node.Attribute(Element, name);
        }
    }

    public class Node : IEngineeringObject, IEngineeringInstance
    {
        readonly XmlElement element;

        internal Node(XmlElement element)
        {
            this.element = element;
        }

        internal string Subnet
        {
            get { return element.GetAttribute("Subnet"); }
        }

        /// <summary>
        /// The device the node belongs to.
        /// </summary>
        public IEngineeringObject Parent
        {
            get
            {
                XmlNode device = element;
                while (device.Name != "Device")
                    device = device.ParentNode;
                return new Device((XmlElement)device);
            }
        }

        public IList<string> GetAttributeNames(AttributeAccessMode mode)
        {
            return AttributeNames(element);
        }

        public object GetAttribute(string name)
        {
            return Attribute(element, name);
        }

        internal static IList<string> AttributeNames(XmlElement owner)
        {
            return Held.Children(owner, "Attribute").Select(x => x.GetAttribute("Name")).ToList();
        }

        /// <summary>
        /// The attribute's value as text, null when the owner has no such attribute.
        /// </summary>
        internal static object Attribute(XmlElement owner, string name)
        {
            // Returns the value as text, and null for a name the owner lacks; the engineering
            // system instead returns the attribute in its own type and throws for a name the
            // object does not have.
            XmlElement attribute = Held.Children(owner, "Attribute").FirstOrDefault(x => x.GetAttribute("Name") == name);
            return attribute == null ? null : attribute.GetAttribute("Value");
        }
    }

    public class Subnet
    {
        readonly XmlElement element;

        internal Subnet(XmlElement element, IList<Node> nodes)
        {
            this.element = element;
            Nodes = nodes;
        }

        public string Name
        {
            get { return element.GetAttribute("Name"); }
        }

        public string ConfigObjectTypeName
        {
            get { return element.GetAttribute("ConfigObjectTypeName"); }
        }

        public IList<Node> Nodes { get; private set; }
    }
}
