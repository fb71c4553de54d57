using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TIA
{
    /// <summary>
    /// Class that rerepresents a network in a graphical programming language
    /// </summary>
    public class Network
    {
        /// <summary>
        /// Elements created for the network body must use this namespace, or the FlgNet: queries
        /// below will not find them.
        /// </summary>
        const string NetworkNameSpace = TIAConstants.NetworkNameSpace;

        XmlDocument Block;
        XmlNamespaceManager nmgr;
        BlockInterface IBlock;

        /// <summary>
        /// Constructor of network class
        /// </summary>
        /// <param name="block">The xml document returend from the exported block</param>
        /// <param name="iBlock">A blockinterface class that is used to store in and output variables</param>
        public Network(XmlDocument block, BlockInterface iBlock)
        {
            Block = block;
            IBlock = iBlock;
            // The prefix is only used by XPath. Created elements are given the namespace URI
            // directly.
            nmgr = new XmlNamespaceManager(Block.NameTable);
            nmgr.AddNamespace("FlgNet", NetworkNameSpace);
        }

        /// <summary>
        /// Used to save the modifed network to a file
        /// </summary>
        /// <param name="savePath">The path of the file to save to with file extension</param>
        public void Save(string savePath)
        {
            Block.Save(savePath);
        }

        /// <summary>
        /// Removes all corrupt variables from the network identified by network number
        /// </summary>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public void RemoveVariables(string network)
        {
            // An Access part is kept only if its first symbol component matches the name of an
            // input on the block interface passed to the constructor.
            removePartsFromXML(removeVariablesFunc, network);
        }

        /// <summary>
        /// Removes all remaining parts from the network identified by network number
        /// </summary>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public void RemoveParts(string network)
        {
            removePartsFromXML(removePartsFunc, network);
        }

        /// <summary>
        /// Inserts a FC or FB into the network
        /// </summary>
        /// <param name="blockInterface">The blocks InterfaceClass</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public void AddPartToBlock(BlockInterface blockInterface, string network)
        {
            insertBlock(blockInterface, network);
        }

        /// <summary>
        /// Clears all wiring from the network identified by network number
        /// </summary>
        /// <param name="networknum">The string representation of the network number starting at 1</param>
        public void ClearWires(string networknum)
        {
            // The number is used as an XPath position, so "1" selects the first CompileUnit. This
            // query uses no namespace, so it only matches unprefixed elements.
            XmlNodeList networks = this.Block.SelectNodes(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]", networknum));
            foreach (XmlNode network in networks)
            {
                XmlNodeList nlist = network.SelectNodes("AttributeList/NetworkSource");
                foreach (XmlNode node in nlist)
                {
                    XmlNode flgnet = node.SelectSingleNode("FlgNet:FlgNet", nmgr);
                    if (flgnet != null)
                    {
                        // Removes only one Wires element per network source.
                        if (flgnet.SelectSingleNode("FlgNet:Wires", nmgr) != null)
                        {
                            flgnet.RemoveChild(flgnet.SelectSingleNode("FlgNet:Wires", nmgr));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a wire from a block part to a port.
        /// 
        /// For a wire from the left power rail use the variables as follows:
        /// 
        /// conType = "PowerRail";
        /// IOUid = null;
        /// conName = The port identifyer on the port to connect to. (eg. "in")
        /// Uid = The uid of the port to connect to.
        /// 
        /// For a wire from a variable use the variables as follow:
        /// 
        /// conType = "Access";
        /// IOUid = The UI of the variable.
        /// conName = The port identifyer on the port to connect to. (eg. "in")
        /// Uid = The uid of the port to connect to.
        /// </summary>
        /// <param name="conType">"FlgNet:Access" for a variable to a block, "FlgNet:PowerRail" for a wire from the left rail to a block.</param>
        /// <param name="IOUid">For a variable To a block: the uid of the variable. For a powerrail To a block: null</param>
        /// <param name="conName">the port identifyer on the port to connect to. (eg. "in")</param>
        /// <param name="uID">The uid of the port to connect to.</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public void AddWire(string conType, string IOUid, string conName, string uID, string network)
        {
            wire(conType, IOUid, conName, uID, network);
        }

        /// <summary>
        /// Creates a wire from a block part to a port.
        /// 
        /// For a wire from a port to a block use the variables as follows:
        /// 
        /// conType = "Powerrail";
        /// IOUid = null;
        /// conName = The port identifyer on the port to connect to. (eg. "in")
        /// Uid = The uid of the port to connect to.
        /// 
        /// For a wire from a block to a block use the variables as follow:
        /// 
        /// conType = "IdentConnection";
        /// IOUid = The uid of the port connected to the block.
        /// conName1 = the port identifyer on the port connected to the block. (eg. "out")
        /// conName2 = the port identifyer on the port to connect to. (eg. "en")
        /// Uid = The uid of the port to connect to.
        /// </summary>
        /// <param name="conType">"FlgNet:IdentConnection" for a wire from a block to a block, "FlgNet:Powerrail" for a wire from a block to a power rail</param>
        /// <param name="conName1">the port identifyer on the port connected to the block. (eg. "out") For power railconnections it is null.</param>
        /// <param name="IOUid">The uid of the port connected to the block. For power rail connections it is null.</param>
        /// <param name="conName2">the port identifyer on the port to connect to. (eg. "en")</param>
        /// <param name="uID">The uid of the port to connect to.</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public void AddWire(string conType, string conName1, string IOUid, string conName2, string uID, string network)
        {
            wire(conType, conName1, IOUid, conName2, uID, network);
        }

        /// <summary>
        /// Adds a constant variable to the network
        /// </summary>
        /// <param name="block">The blockobject calling the function</param>
        /// <param name="type">The type of the constant. (eg. Int)</param>
        /// <param name="value">The value of the constant. (eg. 0)</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        /// <returns>The uid of the constant. Varaibles and blocks in the network should not adopt this uid.</returns>
        public int AddConstant(Block block, string type, string value, string network)
        {
            // UIDs are searched from 26 upward. TryAddUID both checks the UID and reserves it, so
            // each returned id is not reused by later inserts on the same block.
            int id = 26;
            while (!block.TryAddUID(id))
                id++;
            addConstant(type, value, network, id);
            return id;
        }

        /// <summary>
        /// Adds a variable of the specified name from the nearest scopetypegroup
        /// </summary>
        /// <param name="block">The blockobject calling the function</param>
        /// <param name="Name">The name of the variable</param>
        /// <param name="Type">The type of the variable</param>
        /// <param name="Scope">The scope of the variable. Options are: LocalVariable, GlobalVariable, GlobalConstant, PathVariable, LiteralConstant, LocalVariableName, NotResolvable</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        /// <returns>The uid of the variable</returns>
        public int AddTagReference(Block block, string Name, string Type, string Scope, string network)
        {
            int id = 26;
            while (!block.TryAddUID(id))
                id++;
            addVariable(Type, Scope, Name, network, id);
            return id;
        }

        /// <summary>
        /// Removes a block from a network. Should only be used for testing as it should only be called when all references to the block are present
        /// </summary>
        /// <param name="name">The reference ID of the block being removed</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public void RemoveReference(string name, string network)
        {

            // Every CallRef whose CallInfo Name matches is removed, not just the first one; the
            // list is copied first, so a removal does not end the walk.
            XmlNodeList calunitreflist = this.Block.SelectNodes(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts/FlgNet:CallRef", network), nmgr);
            if (calunitreflist != null)
            {
                foreach (XmlNode cUnit in calunitreflist.Cast<XmlNode>().ToList())
                {
                    XmlNode node = cUnit.SelectSingleNode("FlgNet:CallInfo", nmgr);
                    if (node != null)
                    {
                        // Throws if a CallInfo has no Name attribute.
                        if (node.Attributes.GetNamedItem("Name").Value == name)
                        {
                            this.Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts", network), nmgr).RemoveChild(cUnit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a Contact of the passed type into the top left pne of the network
        /// </summary>
        /// <param name="Type">The type of the contact NC for normaly closed, NO for normaly open</param>
        /// <param name="ThisBlock">The block calling the function</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        /// <returns>The UID of the contact. Other contacts and blocksshould not use this UID.</returns>
        public int InsertContact(Contact Type, Block ThisBlock, string network)
        {
            int id = 26;
            while (!ThisBlock.TryAddUID(id))
                id++;
            addContact(Type, id, network);
            return id;
        }

        /// <summary>
        /// Inserts a Coil into the bottom left corner of the network
        /// </summary>
        /// <param name="ThisBlock">The block calling the function</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        /// <returns>The UID of the coil. Other coils and blocks in the network should not adopt this UID</returns>
        public int InsertCoil(Block ThisBlock, string network)
        {
            int id = 26;
            while (!ThisBlock.TryAddUID(id))
                id++;
            addCoil(id, network);
            return id;
        }

        /// <summary>
        /// Returns the reference ID of a block in the network by the name of the block. May return null if the block is not found
        /// </summary>
        /// <param name="name">The name of the block</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public string GetFunctionReferenceID(string name, string network)
        {
            XmlNodeList calunitreflist = this.Block.SelectNodes(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts/FlgNet:CallRef", network), nmgr);
            if (calunitreflist != null)
            {
                foreach (XmlNode cUnit in calunitreflist)
                {
                    XmlNode node = cUnit.SelectSingleNode("FlgNet:CallInfo", nmgr);
                    if (node != null)
                    {
                        if (node.Attributes.GetNamedItem("Name").Value == name)
                        {
                            return cUnit.Attributes.GetNamedItem("UId").Value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the uid of a variable in the network. The name must be identical to the name in the network. May return null if the variable is not found
        /// </summary>
        /// <param name="name">The name of the variable to find</param>
        /// <param name="network">The string representation of the network number starting at 1</param>
        public string GetVariableReferenceID(string name, string network)
        {
            // A dotted name such as "Db.Field.Sub" is matched one component at a time against the
            // Symbol components in order.
            string[] Names = name.Split('.');
            bool found = false;
            int iterater = 0;

            XmlNodeList varlist = this.Block.SelectNodes(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts/FlgNet:Access", network), nmgr);
            if (varlist != null)
            {
                foreach (XmlNode var in varlist)
                {
                    iterater = 0;
                    XmlNodeList components = var.SelectNodes("FlgNet:Symbol/FlgNet:Component", nmgr);
                    foreach (XmlNode comp in components)
                    {
                        // A component that does not match the next expected name clears found and
                        // ends the symbol, so every component must match in order.
                        if (iterater < Names.Length && comp.Attributes.GetNamedItem("Name").Value == Names[iterater])
                        {
                            found = true;
                            iterater++;
                        }
                        else
                        {
                            found = false;
                            break;
                        }
                    }
                    // The first Access whose last component ended a match of all the name's
                    // components is returned.
                    if (found && iterater == Names.Length)
                    {
                        return var.Attributes.GetNamedItem("UId").Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts an empty Graphical programming language network at the position specified
        /// </summary>
        /// <param name="position">The position to insert the new netowork at. Other networks with the same id or higher are shifted one position.</param>
        public void InsertNetwork(int position)
        {
            XmlNode ObjectList = Block.SelectSingleNode("/Document/SW.CodeBlock/ObjectList");
            XmlNode ReferenceNode = null;
            foreach (XmlNode child in ObjectList.ChildNodes)
            {
                // Assumes every ObjectList child has an integer ID attribute. Otherwise int.Parse
                // or the attribute lookup throws.
                int id = int.Parse(child.Attributes.GetNamedItem("ID").Value);
                // The ID is read before the shift. For IDs 1, 2, 3 and position 2, they become 1,
                // 3, 4, and the old 2 is kept as the insert point.
                if (id >= position)
                    child.Attributes.SetNamedItem(child.Attributes.GetNamedItem("ID")).Value = (id + 1).ToString();
                // If no child had this ID, ReferenceNode stays null and InsertBefore appends the
                // new network at the end.
                if (id == position)
                    ReferenceNode = child;
            }
            XmlNode ParentNode = Block.SelectSingleNode("/Document/SW.CodeBlock/ObjectList");
            XmlElement Network = Block.CreateElement("SW.CompileUnit");
            XmlAttribute attribute = Block.CreateAttribute("ID");
            attribute.Value = position.ToString();
            Network.Attributes.Append(attribute);
            attribute = Block.CreateAttribute("AggregationName");
            attribute.Value = "CompileUnits";
            Network.Attributes.Append(attribute);
            XmlElement attributeList = Block.CreateElement("AttributeList");
            XmlElement source = Block.CreateElement("NetworkSource");
            // The FlgNet and Parts elements are placed in the FlgNet namespace so the Parts
            // queries used by the add methods can find them.
            XmlElement flgnet = Block.CreateElement("FlgNet", NetworkNameSpace );
            XmlElement parts = Block.CreateElement("Parts", NetworkNameSpace);
            flgnet.AppendChild(parts);
            source.AppendChild(flgnet);
            attributeList.AppendChild(source);
            Network.AppendChild(attributeList);
            ParentNode.InsertBefore(Network, ReferenceNode);
        }

        /// <summary>
        /// Appends an Access with scope LiteralConstant. Throws if the network has no Parts element.
        /// </summary>
        private void addConstant(string type, string value, string network, int id)
        {
            XmlNode parts = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts", network), nmgr);

            XmlElement access = Block.CreateElement("Access", NetworkNameSpace);

            XmlAttribute attribute;
            attribute = Block.CreateAttribute("Scope");
            // The scope is fixed here, so every constant added this way is marked LiteralConstant.
            attribute.Value = "LiteralConstant";
            access.Attributes.Append(attribute);

            attribute = Block.CreateAttribute("Type");
            attribute.Value = type;
            access.Attributes.Append(attribute);

            attribute = Block.CreateAttribute("UId");
            attribute.Value = id.ToString();
            access.Attributes.Append(attribute);

            XmlElement constant = Block.CreateElement("Constant", NetworkNameSpace);
            XmlElement constantValue = Block.CreateElement("ConstantValue", NetworkNameSpace);
            constantValue.InnerText = value;
            constant.AppendChild(constantValue);

            access.AppendChild(constant);
            parts.AppendChild(access);
        }
        
        private void insertBlock(BlockInterface BI, string network)
        {
            XmlNode AccessNode = null;
            XmlNode partsNode = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts", network), nmgr);
            // AccessNode is set to the last Access child, but it is not used further.
            foreach (XmlNode childNode in partsNode.ChildNodes)
            {
                if (childNode.Name == "Access")
                {
                    AccessNode = childNode;
                }
            }

            // Only FB and FC calls are inserted. Any other block type adds nothing.
            switch (BI.BlockType)
            {
                case BlockType.FB:
                    insertFB(partsNode, BI);
                    break;
                case BlockType.FC:
                    insertFC(partsNode, BI);
                    break;
            }
        }

        /// <summary>
        /// Builds CallRef &gt; CallInfo &gt; Instance &gt; Component from the inside out. The
        /// component and instance variables are reused for the outer elements.
        /// </summary>
        private void insertFB(XmlNode node, BlockInterface BI)
        {
            XmlElement component = Block.CreateElement("Component", NetworkNameSpace);
            component.SetAttribute("Name", BI.DBname);
            XmlElement instance = Block.CreateElement("Instance", NetworkNameSpace);
            instance.SetAttribute("UId", BI.DBUId);
            instance.SetAttribute("Scope", "GlobalVariable");
            instance.AppendChild(component);
            component = Block.CreateElement("CallInfo", NetworkNameSpace);
            component.SetAttribute("Name", BI.BlockName);
            component.SetAttribute("BlockType", "FB");
            component.AppendChild(instance);
            instance = Block.CreateElement("CallRef", NetworkNameSpace);
            instance.SetAttribute("CallType", "GlobalCall");
            instance.SetAttribute("UId", BI.Uid);
            instance.AppendChild(component);
            node.AppendChild(instance);
        }

        /// <summary>
        /// An FC call has no instance data block, so its CallInfo has no Instance child.
        /// </summary>
        private void insertFC(XmlNode node, BlockInterface BI)
        {
            XmlElement component = Block.CreateElement("CallInfo", NetworkNameSpace);
            component.SetAttribute("Name", BI.BlockName);
            component.SetAttribute("BlockType", "FC");
            XmlElement instance = Block.CreateElement("CallRef", NetworkNameSpace);
            instance.SetAttribute("UId", BI.Uid);
            instance.SetAttribute("CallType", "FunctionCall");
            instance.AppendChild(component);
            node.AppendChild(instance);
        }

        /// <summary>
        /// Selects every Part (contacts and coils), whatever its gate.
        /// </summary>
        private List<XmlNode> removePartsFunc(XmlNode child, List<XmlNode> removenodes)
        {
            if (child.Name == "Part")
            {
                removenodes.Add(child);
            }
            return removenodes;
        }

        /// <summary>
        /// An Access with no Symbol component (for example a constant) is always selected for
        /// removal.
        /// </summary>
        private List<XmlNode> removeVariablesFunc(XmlNode child, List<XmlNode> removenodes)
        {
            if (child.Name == "Access")
            {
                bool domatch = false;
                XmlNode access = child.SelectSingleNode("FlgNet:Symbol/FlgNet:Component", nmgr);
                if (access != null)
                {
                    string tagname = access.Attributes.GetNamedItem("Name").Value;
                    var inputs = IBlock.Inputs;
                    for (int i = 0; i < IBlock.InCount; i++)
                    {
                        IO iO;
                        // Assumes inputs are keyed 0 to InCount - 1. A missing key leaves iO at
                        // its default value.
                        inputs.TryGetValue(i, out iO);
                        domatch = (iO.Name == tagname) | domatch;
                    }
                }
                if (!domatch)
                {
                    removenodes.Add(child);
                    domatch = false;
                }
            }
            return removenodes;
        }

        /// <summary>
        /// Nodes are gathered first and removed afterwards, because removing children while
        /// enumerating ChildNodes would skip siblings.
        /// </summary>
        private void removePartsFromXML(Func<XmlNode, List<XmlNode>, List<XmlNode>> removeselector, string networknum)
        {
            List<XmlNode> removenodes = new List<XmlNode>();
            XmlNodeList networks = this.Block.SelectNodes(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]", networknum));
            foreach (XmlNode network in networks)
            {
                XmlNodeList nlist = network.SelectNodes("AttributeList/NetworkSource");
                foreach (XmlNode node in nlist)
                {
                    XmlNode flgnet = node.SelectSingleNode("FlgNet:FlgNet/FlgNet:Parts", nmgr);
                    if (flgnet != null)
                    {
                        XmlNodeList children = flgnet.ChildNodes;
                        foreach (XmlNode child in children)
                        {
                            removenodes = removeselector(child, removenodes);
                        }
                        foreach (XmlNode remnode in removenodes)
                        {
                            flgnet.RemoveChild(remnode);
                        }
                        // The list is reused for the next network source, so it must be emptied
                        // here.
                        removenodes.Clear();
                    }
                }
            }
        }

        private string getBlockType(BlockType blocktype)
        {
            switch (blocktype)
            {
                case BlockType.FC:
                    return "FC";
                case BlockType.FB:
                    return "FB";
                case BlockType.OB:
                    return "OB";
                default:
                    return "FC";
            }
        }

        private string getCallType(BlockType callType)
        {
            switch (callType)
            {
                case BlockType.FC:
                    return "FunctionCall";
                case BlockType.FB:
                    return "FB";
                case BlockType.OB:
                    return "OB";
                default:
                    return "FC";
            }
        }

        private void wire(string conType, string IOUid, string conName, string Uid, string network)
        {
            // The Wires element is created on first use, after the Parts element, in the network's
            // FlgNet element.
            XmlNode wires = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Wires", network), nmgr);
            XmlElement wire, elem;
            if (wires == null)
            {
                wires = Block.CreateElement("Wires", NetworkNameSpace);
                XmlNode parent = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet", network), nmgr);
                parent.AppendChild(wires);
            }
            wire = Block.CreateElement("Wire", NetworkNameSpace);

            // conType becomes the element name of the source end of the wire, so it must be a
            // valid FlgNet element name.
            elem = Block.CreateElement(conType, NetworkNameSpace);
            // A power rail end has no UId, so the attribute is left off when IOUid is null.
            if (IOUid != null)
            {
                elem.SetAttribute("UId", IOUid);
            }
            wire.AppendChild(elem);

            elem = Block.CreateElement("NameCon", NetworkNameSpace);
            elem.SetAttribute("Name", conName);
            elem.SetAttribute("UId", Uid);
            wire.AppendChild(elem);

            wires.AppendChild(wire);
        }

        private void wire(string conType, string conName1, string IOUid, string conName2, string Uid, string network)
        {
            XmlNode wires = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Wires", network), nmgr);
            XmlElement wire, elem;
            if (wires == null)
            {
                wires = Block.CreateElement("Wires", NetworkNameSpace);
                XmlNode parent = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet", network), nmgr);
                parent.AppendChild(wires);
            }
            wire = Block.CreateElement("Wire", NetworkNameSpace);

            // Same as the other wire overload, but the source end can also carry a port Name.
            elem = Block.CreateElement(conType, NetworkNameSpace);
            if (IOUid != null)
            {
                elem.SetAttribute("UId", IOUid);
            }
            if (conName1 != null)
            {
                elem.SetAttribute("Name", conName1);
            }
            wire.AppendChild(elem);

            elem = Block.CreateElement("NameCon", NetworkNameSpace);
            elem.SetAttribute("Name", conName2);
            elem.SetAttribute("UId", Uid);
            wire.AppendChild(elem);

            wires.AppendChild(wire);
        }

        private void addVariable(string Type, string Scope, string Name, string network, int id)
        {
            XmlElement VarNode = Block.CreateElement("Access", NetworkNameSpace);

            XmlAttribute attribute;
            attribute = Block.CreateAttribute("UId");
            attribute.Value = id.ToString();
            VarNode.Attributes.Append(attribute);

            attribute = Block.CreateAttribute("Scope");
            attribute.Value = Scope;
            VarNode.Attributes.Append(attribute);

            attribute = Block.CreateAttribute("Type");
            attribute.Value = Type;
            VarNode.Attributes.Append(attribute);

            XmlElement symbolNode = Block.CreateElement("Symbol", NetworkNameSpace);

            // A dotted name becomes one Component per segment. "Db.Field" yields two components,
            // which is the form GetVariableReferenceID matches.
            string[] SymbolNames = Name.Split('.');
            for (int i = 0; i < SymbolNames.Length; i++)
            {
                XmlElement ComponentNode = Block.CreateElement("Component", NetworkNameSpace);
                attribute = Block.CreateAttribute("Name");
                attribute.Value = SymbolNames[i];
                ComponentNode.Attributes.Append(attribute);
                symbolNode.AppendChild(ComponentNode);
            }
            VarNode.AppendChild(symbolNode);

            XmlNode parts = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts", network), nmgr);
            // If the network has no Parts element, nothing is added, but the UID has already been
            // reserved by the caller.
            if (parts != null)
            {
                parts.AppendChild(VarNode);
            }
        }

        private void addContact(Contact Type, int Uid, string network)
        {
            XmlElement partNode = Block.CreateElement("Part", NetworkNameSpace);

            XmlAttribute attribute;
            attribute = Block.CreateAttribute("UId");
            attribute.Value = Uid.ToString();
            partNode.Attributes.Append(attribute);

            attribute = Block.CreateAttribute("Gate");
            attribute.Value = "Contact";
            partNode.Attributes.Append(attribute);

            // A normally closed contact is a Contact part with its operand negated. A normally
            // open contact has no child element.
            if (Type == Contact.NC)
            {
                XmlElement negatedNode = Block.CreateElement("Negated", NetworkNameSpace);
                attribute = Block.CreateAttribute("Name");
                attribute.Value = "operand";
                negatedNode.Attributes.Append(attribute);
                partNode.AppendChild(negatedNode);
            }
            XmlNode NetParts = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts", network), nmgr);
            if (NetParts != null)
            {
                NetParts.AppendChild(partNode);
            }

        }

        private void addCoil(int Uid, string network)
        {
            XmlElement partNode = Block.CreateElement("Part", NetworkNameSpace);

            XmlAttribute attribute;
            attribute = Block.CreateAttribute("UId");
            attribute.Value = Uid.ToString();
            partNode.Attributes.Append(attribute);

            attribute = Block.CreateAttribute("Gate");
            attribute.Value = "Coil";
            partNode.Attributes.Append(attribute);

            // If the network has no Parts element, no coil is added, but the caller still returns
            // the reserved UID.
            XmlNode NetParts = Block.SelectSingleNode(string.Format("/Document/SW.CodeBlock/ObjectList/SW.CompileUnit[{0}]/AttributeList/NetworkSource/FlgNet:FlgNet/FlgNet:Parts", network), nmgr);
            if (NetParts != null)
            {
                NetParts.AppendChild(partNode);
            }
        }
    }
}
