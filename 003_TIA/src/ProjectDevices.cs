/*
 * Reads hardware and network information for named devices of a project through the Siemens TIA
 * Portal Openness API. Every query starts from GetDevices, which reads the device collection from
 * the connected project. It then looks the device up by name and walks its DeviceItems, usually
 * two levels deep, matching items by name, subtype or type text. Address queries fold each
 * matching address object into one AddressSpace holding the lowest start and the highest end byte,
 * either through getAddresses or with the same logic written inline. A project must be supplied
 * through the constructor or ConnectProject before any query is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;

namespace TIA
{
    public class ProjectDevices
    {
        #region variables
        /// <summary>
        /// Connected project; every query dereferences it, so it must be set first.
        /// </summary>
        Project project;

        /// <summary>
        /// Refreshed from the project on every GetDevices or GetDeviceNames call rather than read
        /// once and cached.
        /// </summary>
        DeviceAggregation Devices;
        #endregion
        /// <summary>
        /// Leaves the project unset, so ConnectProject has to be called before any query.
        /// </summary>
        public ProjectDevices() { }

        public ProjectDevices(Project Project)
        {
            project = Project;
        }

        /// <summary>
        /// Replaces the project, so later queries read the newly connected one.
        /// </summary>
        internal void ConnectProject(Project Project)
        {
            project = Project;
        }

        public DeviceAggregation GetDevices()
        {
            Devices = project.Devices;
            return Devices;
        }

        public List<string> GetDeviceNames()
        {
            List<string> names = new List<string>();
            Devices = project.Devices;
            foreach (Device d in Devices)
            {
                names.Add(d.Name);
            }

            return names;
        }

        /// <summary>
        /// Merges the addresses of the given IO type on the device into one range. A top-level item
        /// with its own addresses is merged directly; an item with none contributes its direct
        /// children instead, one level down only. Results accumulate across all items: an address
        /// at start 0 with length 16 gives start 0 and end 2, then one at start 10 with length 32
        /// keeps start 0 and raises end to 10 + 32/8 = 14. DeviceName must name an existing device,
        /// as the found device is used directly.
        /// </summary>
        public AddressSpace GetAddressSpace(string DeviceName, AddressType type)
        {
            Device device = GetDevices().Find(DeviceName);
            AddressSpace addr = new AddressSpace();

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                Console.WriteLine("TIA.ProjectDevices.GetAddressSpace(), {0}.{1}", DeviceName, devItem.Name);
                //Checks for any address on this DeviceItem. If there is none, look at the children.
                if (devItem.Addresses.Count != 0)
                {
                    getAddresses(devItem, type, ref addr);
                    Console.WriteLine("TIA.ProjectDevices.GetAddressSpace(), {0}.{1} addr {2} {3}", DeviceName, devItem.Name, addr.Name, addr.StartAdress);
                }
                else
                {
                    foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                    {
                        getAddresses(devItem2, type, ref addr);
                        Console.WriteLine("TIA.ProjectDevices.GetAddressSpace(), {0}.{1}.{2} addr {3} {4}", DeviceName, devItem.Name, devItem2.Name, addr.Name, addr.StartAdress);
                    }
                }
            }

            return addr;
        }

        /// <summary>
        /// Works like the overload above, but only second-level items whose name equals Module are
        /// read. The break leaves just the inner loop, so a same-named module under another
        /// top-level item is merged into the same range. The Name of the result is not set here.
        /// </summary>
        public AddressSpace GetAddressSpace(string DeviceName, string Module, AddressType type)
        {
            //Ist wahrscheinlich nicht perfekt für alle Module.
            Device device = GetDevices().Find(DeviceName);
            AddressSpace addr = new AddressSpace();

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    if (devItem2.Name == Module)
                    {
                        foreach (AddressObject addrObj in devItem2.Addresses)
                        {
                            if (addrObj.IoType == (int)type)
                            {
                                // A StartAdress of -1 marks the range as empty, so the first
                                // matching address sets it and later ones can only lower it.
                                if (addrObj.StartAddress <= addr.StartAdress || addr.StartAdress == -1)
                                {
                                    addr.StartAdress = addrObj.StartAddress;
                                }

                                // The end is the start plus the length in bits divided by 8 with
                                // integer division, so start 64 with length 12 gives 65.
                                if (addr.EndAdress < addrObj.StartAddress + addrObj.Length / 8)
                                {
                                    addr.EndAdress = addrObj.StartAddress + addrObj.Length / 8;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            return addr;
        }

        /// <summary>
        /// Lists the transfer areas of the device in its I-device role as one AddressSpace per
        /// address object, without merging. It looks only under second-level items whose config
        /// type name contains the Ethernet CPU interface path, then at internal items named with
        /// 'idevice', then two further internal levels.
        /// </summary>
        public List<AddressSpace> GetIDeviceSpace(string DeviceName)
        {
            Device device = GetDevices().Find(DeviceName);
            List<AddressSpace> addr = new List<AddressSpace>();

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    // The text is lower-cased before the comparison, so the match ignores case.
                    if (devItem2.ConfigObjectTypeName.ToLower().Contains(@"\cpu\ie\interface"))
                    {
                        foreach (InternalDeviceItem intItem in devItem2.InternalDeviceItems)
                        {
                            string internalName = intItem.Name;
                            if (internalName.ToLower().Contains("idevice"))
                            {
                                foreach (InternalDeviceItem intItem2 in intItem.InternalDeviceItems)
                                {
                                    foreach (InternalDeviceItem intItem3 in intItem2.InternalDeviceItems)
                                    {
                                        foreach (AddressObject addrObj in intItem3.Addresses)
                                        {
                                            AddressSpace space = new AddressSpace();
                                            space.Name = intItem3.Name;
                                            space.StartAdress = addrObj.StartAddress;
                                            space.EndAdress = addrObj.StartAddress + addrObj.Length / 8;
                                            // Stores the raw IoType number, whereas the merged
                                            // ranges only filter by it.
                                            space.type = addrObj.IoType;
                                            addr.Add(space);
                                        }
                                    }//foreach idevice.intdeviceItems
                                }//foreach idevice
                            }//if idevice
                        }//foreach interface.intDeviceItems
                    }
                }//foreach controller sub-objects
            }//foreach device

            return addr;
        }

        /// <summary>
        /// Names of second-level items that carry at least one address; top-level items are not
        /// listed even if they have addresses.
        /// </summary>
        public List<string> GetModuleNames(string DeviceName)
        {
            Device device = GetDevices().Find(DeviceName);
            List<string> moduleNames = new List<string>();
            foreach (IDeviceItem devItem in device.DeviceItems)
            {

                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    if (devItem2.Addresses.Count > 0)
                    {
                        moduleNames.Add(devItem2.Name);
                    }
                }
            }
            return moduleNames;
        }

        /// <summary>
        /// Returns the PnStationNumber attribute of an internal item whose name contains 'IODevice'
        /// (case-sensitive), found under a second-level item whose name contains 'inet' in any
        /// case. Each match overwrites the previous one, so the last match in walk order wins; the
        /// result is null if nothing matches.
        /// </summary>
        public object GetIDeviceNumber(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            object number = null;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    string itemName = devItem2.Name;
                    if (itemName.ToLower().Contains("inet"))
                    {
                        foreach (InternalDeviceItem intItem in devItem2.InternalDeviceItems)
                        {
                            if (intItem.Name.Contains("IODevice"))
                                number = intItem.GetAttribute("PnStationNumber");
                        }
                    }
                }
            }
            return number;
        }


        /// <summary>
        /// Names of subnets on which the device has a node. Each node is mapped to its device by
        /// following Parent until a Device is reached. A subnet name is added once per matching
        /// node, so a device with two nodes on one subnet yields that name twice.
        /// </summary>
        public List<string> GetSubnet(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            List<string> subnet = new List<string>();

            foreach (Subnet s in project.Subnets)
            {
                foreach (Node n in s.Nodes)
                {
                    IEngineeringObject o = n;
                    while (!(o is Device))
                    {
                        o = ((IEngineeringInstance)o).Parent;
                    }
                    var d = o as Device;
                    if (d.Name == device.Name)
                        subnet.Add(s.Name);
                }
            }
            return subnet;
        }

        /// <summary>
        /// Station number read from interface-like second-level items whose name contains 'inet' or
        /// 'interface'. If the item's Subtype contains '.CPU', the internal item named with
        /// 'Controller' supplies the number; otherwise the one named with 'IODevice_PROFINET' does.
        /// The last match wins, and the result is null if nothing matches.
        /// </summary>
        public object GetDeviceNumber(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            object number = null;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    string itemName = devItem2.Name;
                    if (itemName.ToLower().Contains("inet") || itemName.ToLower().Contains("interface"))
                    {
                        foreach (InternalDeviceItem intItem in devItem2.InternalDeviceItems)
                        {
                            string intIname = intItem.Name;
                            string intSname = devItem2.Subtype;
                            if (intSname.Contains(".CPU"))
                            {
                                if (intIname.Contains("Controller"))
                                    number = intItem.GetAttribute("PnStationNumber");
                            }
                            else
                            {
                                if (intIname.Contains("IODevice_PROFINET"))
                                    number = intItem.GetAttribute("PnStationNumber");
                            }
                        }
                    }
                }
            }
            return number;
        }

        /// <summary>
        /// PROFINET device name taken from the first node of each second-level item whose type text
        /// contains 'Interface' but not 'MastersystemCarrier'. The last such item wins, and the
        /// result is null if none matches.
        /// </summary>
        public object GetProfinetName(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            object name = null;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    string itemName = devItem2.Name;
                    Console.WriteLine("TIA.ProjectDevices.GetProfinetName-->{0}.deviceItems[{1}].deviceItems[{2}].DeviceItemType = {3}", deviceName, devItem.Name, itemName, devItem2.DeviceItemType.ToString());
                    if (devItem2.DeviceItemType.ToString().Contains("Interface") && !devItem2.DeviceItemType.ToString().Contains("MastersystemCarrier"))
                    {
                        Node node = devItem2.Nodes[0];
                        name = node.GetAttribute("_PUBLIC_ProfinetDeviceName");
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Config type name of a second-level item whose name contains 'interface' in any case. The
        /// break ends only the inner loop, so a match under a later top-level item replaces an
        /// earlier one.
        /// </summary>
        public string GetConfigName(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            string type = null;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    string itemName = devItem2.Name;
                    if (itemName.ToLower().Contains(@"interface"))
                    {
                        {
                            type = devItem2.ConfigObjectTypeName;
                            break;
                        }
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Runs the same search as GetConfigName but returns the item's Subtype instead.
        /// </summary>
        public string GetSubtype(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            string type = null;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (IDeviceItem devItem2 in devItem.DeviceItems)
                {
                    string itemName = devItem2.Name;
                    if (itemName.ToLower().Contains(@"interface"))
                    {
                        {
                            type = devItem2.Subtype;
                            break;
                        }
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Name of the last top-level item whose numeric DeviceItemType equals the fixed value
        /// tested below; null if there is none.
        /// </summary>
        public string GetProfibusIOName(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            string masterSystem = null;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                //If it is a profibus master, this it the 'MasterSystem_Profibus'
                if ((long)devItem.DeviceItemType == 10242L)
                {
                    masterSystem = devItem.Name;
                }
            }
            return masterSystem;
        }

        /// <summary>
        /// Reads NodePBMpiAddress from the first node offering it under each top-level item, and a
        /// later item overrides an earlier one. The value is parsed as an int through its string
        /// form, so -1 comes back when no node has the attribute.
        /// </summary>
        public int GetProfiAddress(string deviceName)
        {
            Device device = GetDevices().Find(deviceName);
            object address = -1;

            foreach (IDeviceItem devItem in device.DeviceItems)
            {
                foreach (Node node in devItem.Nodes)
                {
                    // Checks the readable attribute names first, so GetAttribute is only called
                    // where the attribute exists.
                    if (node.GetAttributeNames(AttributeAccessMode.Read).Contains("NodePBMpiAddress"))
                    {
                        address = node.GetAttribute("NodePBMpiAddress");
                        break;
                    }
                }
            }
            return int.Parse(address.ToString());
        }

        /// <summary>
        /// Folds the addresses of one item that match the IO type into the shared range passed by
        /// reference, using the same -1 start rule and end = start + length/8 as above. The range
        /// is also returned, though callers use the ref argument.
        /// </summary>
        private AddressSpace getAddresses(IDeviceItem Item, AddressType type, ref AddressSpace address)
        {
            foreach (AddressObject addrObj in Item.Addresses)
            {
                if (addrObj.IoType == (int)type)
                {
                    Console.WriteLine("TIA.ProjectDevices.getAddresses {0} StartAddress {1} Length {2}", Item.Name, addrObj.StartAddress, addrObj.Length);

                    if (addrObj.StartAddress <= address.StartAdress || address.StartAdress == -1)
                        address.StartAdress = addrObj.StartAddress;

                    if (address.EndAdress < (addrObj.StartAddress + addrObj.Length / 8))
                        address.EndAdress = addrObj.StartAddress + addrObj.Length / 8;
                }
            }
            return address;

        }
    }
}
