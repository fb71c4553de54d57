/*
 * Groups the project's subnets into simple Subnets records that list the names of the devices
 * attached to each. GetSubNets walks every node and climbs its Parent chain to the owning Device.
 * It then either appends the device to the record with the same subnet name or creates a new
 * record. A new record is typed Profibus when the subnet's config type name contains 'pb' in any
 * case, and Profinet otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Engineering;
using Siemens.Engineering.HW;

namespace TIA
{
    public class ProjectNetwork
    {
        #region variables
        Project Project;
        #endregion

        public ProjectNetwork(Project proj)
        {
            this.Project = proj;
        }

        public List<Subnets> GetSubNets()
        {
            List<Subnets> subnets = new List<Subnets>();
            foreach (Subnet s in Project.Subnets)
            {
                foreach(Node n in s.Nodes)
                {
                    IEngineeringObject o = n;
                    while (!(o is Device))
                    {
                        o = ((IEngineeringInstance)o).Parent;
                    }
                    var d = o as Device;
                    // Device names are added per node, so a device with several nodes on one
                    // subnet appears more than once.
                    if (subnets.Find(x => x.Name == s.Name) != null)
                    {
                        subnets.Find(x => x.Name == s.Name).Devices.Add(d.Name);
                    }
                    else
                    {
                        Subnets newSubnet = new Subnets();
                        newSubnet.Name = s.Name;
                        if (s.ConfigObjectTypeName.ToLower().Contains("pb"))
                        {
                            newSubnet.Type = NetworkType.Profibus;
                        }
                        else
                        {
                            newSubnet.Type = NetworkType.Profinet;
                        }
                        newSubnet.Devices.Add(d.Name);
                        subnets.Add(newSubnet);
                    }
                }
            }
            return subnets;
        }
    }

    public class Subnets
    {
        public string Name;
        public NetworkType Type;
        /// <summary>
        /// Created together with the record so that names can be added right away.
        /// </summary>
        public List<string> Devices = new List<string>();
    }
}
