using System;
using System.Collections.Generic;
using System.Xml;

using System.Text;

namespace TIA
{
	/// <summary>
	/// This class represents a folder in the tia development environment
	/// </summary>
    public class TIAFolder
    {
        List<TIAFolder> subFolders;
        List<string> blockNames;
        /// <summary>
        /// Shared by every TIAFolder, so a search run from one tree and read from another would see
        /// the same buffer. GetPath resets it to an empty string after each search.
        /// </summary>
        static string path;

        /// <summary>
        /// Constructor for the folder class
        /// </summary>
        public TIAFolder()
        {
            // Both lists start empty, so a new folder has no children and no blocks.
            subFolders = new List<TIAFolder>();
            blockNames = new List<string>();
        }

        /// <summary>
        /// Getter for the sub folders
        /// </summary>
        public List<TIAFolder> SubFolders { get { return subFolders; } }
        /// <summary>
        /// Getter for the names of the blocks
        /// </summary>
        public List<string> BlockNames { get { return blockNames; } }

        /// <summary>
        /// Getter setter for the folder name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Used to add a subfolder to the generator
        /// </summary>
        /// <param name="folder">Folder</param>
        public void AddSubFolder(TIAFolder folder)
        {
            subFolders.Add(folder);
        }

        /// <summary>
        /// Used to add a block/file to the folder by the name of the block
        /// </summary>
        /// <param name="blockName">The name of the block</param>
        public void AddBlockNames(string blockName)
        {
            blockNames.Add(blockName);
        }

        /// <summary>
        /// Used to remove a subfolder
        /// </summary>
        /// <param name="folder">Folder</param>
        public void RemoveSubFolder(TIAFolder folder)
        {
            subFolders.Remove(folder);
        }

        /// <summary>
        /// Used to remove a block/file from the folder by the name of the block
        /// </summary>
        /// <param name="blockName">The name of the block</param>
        public void RemoveBlock(string blockName)
        {
            blockNames.Remove(blockName);
        }

        /// <summary>
        /// Used to obtain the path to a block if it exists. Returns the path in the form "/FolderName/.../FileName" Returns null if the block is not in the folder or its subfolders.
        /// </summary>
        /// <param name="blockName">The name of the block</param>
        public string GetPath(string blockName)
        {
            // The search below builds the result in the static path field, not in this local.
            string path = null;
            if (GetPathbool(blockName))
            {
                path = TIAFolder.path;
            }
            // Clears the shared buffer whether or not the block was found, so the next search
            // starts from an empty prefix.
            TIAFolder.path = "";
            return path;
        }

        /// <summary>
        /// Returns the folder object that represents the folder the path defines or null if the folder doesn't exist
        /// </summary>
        /// <param name="subFolderPath">The path of the file as a string. Form: "/PlcName/SubFolder/.../BlockType" The BlockType is could be ProgramBlocks, DataTypeBlocks</param>
        public TIAFolder GetFolderFromPath(string subFolderPath)
        {
            // A leading '/' gives an empty first element: "/Plc/Sub/X" splits into "", "Plc",
            // "Sub", "X".
            string[] pathArray = subFolderPath.Split('/');
            TIAFolder folder = null;
            // Element 1 names this folder, so two elements or fewer means the path ends here.
            if (pathArray.Length > 2)
            {
                StringBuilder sb = new StringBuilder();
                // Drops this folder's own segment: "/Plc/Sub/X" is passed down as "/Sub/X", and
                // the child named "Sub" treats "Sub" as itself. "/X" then resolves to the folder
                // named X.
                for (int i = 2; i < pathArray.Length; i++)
                {
                    sb.Append('/').Append(pathArray[i]);
                }
                // If no subfolder has that name, the method returns null.
                if (subFolders.Find((x)=>(x.Name == pathArray[2])) != null)
					folder = subFolders.Find((x) => (x.Name == pathArray[2])).GetFolderFromPath(sb.ToString());
            }
            else
            {
                folder = this;
            }
            return folder;
        }

        /// <summary>
        /// Saves the folder tree to a file at the specified path
        /// </summary>
        /// <param name="path">The path of the file. File extension is not required</param>
        public void Save(string path)
        {
            XmlDocument doc = new XmlDocument();
            buildXml(ref doc);
            doc.Save(path);
        }

        /// <summary>
        /// Loads a folder tree from a file at the specified path
        /// </summary>
        /// <param name="path">The path of the file. File extension is not required</param>
        public void Load(string path)
        {
            // Reads forward only. The first Folder element names this folder, and each later one
            // becomes a subfolder.
            XmlReader reader = XmlReader.Create(path);
            while(reader.Read())
            {
                // The first end tag seen at this level ends the load, so anything after the root
                // folder's closing tag is ignored.
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "Folder")
                    {
                        // A folder that already has a name treats every Folder element as a new
                        // subfolder, even the root one.
                        if (this.Name == null)
                        {
                            this.Name = reader.GetAttribute("Name");
                        }
                        else
                        {
                            TIAFolder subFolder = new TIAFolder();
                            AddSubFolder(subFolder);
                            subFolder.Load(ref reader);
                        }
                    }
                    if (reader.Name == "Block")
                    {
                        // The element's inner text is stored as the block name.
                        AddBlockNames(reader.ReadInnerXml());
                    }
                }
            }
            reader.Close();
        }
        ///<hidden />
        internal void Load(ref XmlReader reader)
        {
            // The reader is on the Folder start tag, so the Name attribute belongs to this folder.
            Name = reader.GetAttribute("Name");
            // An empty Folder element has no end tag, so it closes at once.
            if (reader.IsEmptyElement) return;
            while (reader.Read())
            {
                // This end tag closes this folder and returns control to the parent's loop.
                if (reader.NodeType == XmlNodeType.EndElement) return;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "Folder")
                    {
                        TIAFolder subFolder = new TIAFolder();
                        AddSubFolder(subFolder);
                        subFolder.Load(ref reader);
                    }
                    if (reader.Name == "Block")
                    {
                        AddBlockNames(reader.ReadInnerXml());
                    }
                }
            }
        }

        /// <summary>
        /// The result is left in the static path field. GetPath reads it and then clears it.
        /// </summary>
        internal bool GetPathbool(string blockName)
        {
            return getPath(blockName, this);
        }

        /// <summary>
        /// Writes only the top-level folder. Nested folders go through the overload that takes a
        /// parent element.
        /// </summary>
        internal void buildXml(ref XmlDocument doc)
        {
            XmlElement folder = doc.CreateElement("Folder");
            XmlAttribute nameAttribute = doc.CreateAttribute("Name");
            nameAttribute.Value = this.Name;
            folder.Attributes.Append(nameAttribute);
            
            // Blocks are written before subfolders. Load accepts either order.
            foreach (string block in blockNames)
            {
                XmlElement xblock = doc.CreateElement("Block");
                xblock.InnerText = block;
                folder.AppendChild(xblock);
            }
            foreach (TIAFolder subfolder in SubFolders)
            {
                subfolder.buildXml(ref doc, ref folder);
            }
            // The root Folder element becomes the document element, so this overload may run only
            // once per document.
            doc.AppendChild(folder);
        }
        /// <summary>
        /// Recursive form. It appends the new element under the given parent element instead of the
        /// document.
        /// </summary>
        internal void buildXml(ref XmlDocument doc, ref XmlElement Folder)
        {
            XmlElement folder = doc.CreateElement("Folder");
            XmlAttribute nameAttribute = doc.CreateAttribute("Name");
            nameAttribute.Value = this.Name;
            folder.Attributes.Append(nameAttribute);

            foreach (string block in blockNames) 
            {
                XmlElement xblock = doc.CreateElement("Block");
                xblock.InnerText = block;
                folder.AppendChild(xblock);
            }
            foreach (TIAFolder subfolder in subFolders)
            {
                subfolder.buildXml(ref doc, ref folder);
            }
            Folder.AppendChild(folder);
        }

        bool getPath(string blockName, TIAFolder folder)
        {
            StringBuilder sb = new StringBuilder();
            bool foundblock = false;
            // Appends this folder's name on entry. For root "Plc" with subfolder "A" holding the
            // block, the field reads "/Plc/A" when the search succeeds.
            sb.Append(path).Append('/').Append(folder.Name);
            path = sb.ToString();
            // This folder's own blocks are checked before any subfolder, so the shallowest match
            // wins.
            if (!blockNames.Contains(blockName))
            {
                foreach (TIAFolder subFolder in folder.SubFolders)
                {
                    // Stops at the first subfolder that holds the block, keeping that subfolder's
                    // segments in the path.
                    if (subFolder.GetPathbool(blockName))
                    {
                        foundblock = true;
                        break;
                    }
                }
            }
            else
            {
                foundblock = true;
            }
            if (!foundblock)
            {
                // On a miss, this removes only the segment added above, so the caller's prefix is
                // left intact.
                path = path.Remove(path.LastIndexOf('/'));
            }
            return foundblock;
        }
    }
}
