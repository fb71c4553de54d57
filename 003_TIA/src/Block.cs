using System;
using System.Collections.Generic;
using System.Xml;

namespace TIA
{
    /// <summary>
    /// A code block (OB, FB or FC) loaded from its exported document, with its interface and the
    /// networks of that same document.
    /// </summary>
    public class Block
    {
        private XmlDocument doc = new XmlDocument();

        /// <summary>
        /// Shared by every Block: block type and number (e.g. "FB1") with the file path that holds
        /// it, so FC1, FB1 and OB1 do not collide. ClearBlocks and Delete free a number.
        /// </summary>
        private static Dictionary<string, string> blockNumbers = new Dictionary<string, string>();

        /// <summary>
        /// UIDs used in the document, so new parts get ones of their own.
        /// </summary>
        private HashSet<int> uids = new HashSet<int>();

        private string path;

        public BlockInterface BlockInterface;

        public Network Network;

        public static void ClearBlocks()
        {
            blockNumbers.Clear();
        }

        /// <summary>
        /// Returns false, changing nothing, when Doc holds no code block. Otherwise the document is
        /// kept, even when its number is refused: true when the number is free or registered to
        /// the same path (a reload), false when another file holds it.
        /// </summary>
        public bool Load(XmlDocument Doc, string path)
        {
            if (Doc.SelectSingleNode("/Document/SW.CodeBlock") == null)
                return false;

            doc = Doc;
            this.path = path;
            BlockInterface = new BlockInterface(doc);
            Network = new Network(doc, BlockInterface);
            uids.Clear();
            foreach (XmlNode uid in doc.SelectNodes("//@UId"))
            {
                int id;
                if (int.TryParse(uid.Value, out id))
                    uids.Add(id);
            }

            string number = key(BlockInterface.BlockType, BlockInterface.Number);
            string FilePath;
            if (!blockNumbers.TryGetValue(number, out FilePath))
            {
                blockNumbers.Add(number, path);
                return true;
            }
            return FilePath == path;
        }

        /// <summary>
        /// Reads the block registered under that type and number again from its file; null when
        /// none is registered.
        /// </summary>
        public static Block GetBlockByNumber(string number, BlockType type)
        {
            string filepath;
            if (!blockNumbers.TryGetValue(key(type, number), out filepath))
                return null;

            XmlDocument Doc = new XmlDocument();
            Doc.Load(filepath);
            Block block = new Block();
            block.Load(Doc, filepath);
            return block;
        }

        public void SetBlockNumber(string number)
        {
            doc.SelectSingleNode("/Document/SW.CodeBlock/AttributeList/Number").InnerText = number;
            BlockInterface.Number = number;
        }

        public string GetPath()
        {
            return path;
        }

        public void Save(string path)
        {
            doc.Save(path);
        }

        /// <summary>
        /// Frees this block's type and number.
        /// </summary>
        public void Delete()
        {
            blockNumbers.Remove(key(BlockInterface.BlockType, BlockInterface.Number));
        }

        /// <summary>
        /// Reserves the UID; false when the block already uses it.
        /// </summary>
        public bool TryAddUID(int uid)
        {
            return uids.Add(uid);
        }

        /// <summary>
        /// Gives a block called from this one the first free UIDs from first up: one for the call
        /// and, for an FB, one for its instance.
        /// </summary>
        public void AssignConnectedBlockID(int first, ref BlockInterface called)
        {
            int id = first;
            while (!TryAddUID(id))
                id++;
            called.Uid = id.ToString();
            if (called.BlockType == BlockType.FB)
            {
                while (!TryAddUID(id))
                    id++;
                called.DBUId = id.ToString();
            }
        }

        private static string key(BlockType type, string number)
        {
            return type.ToString() + number;
        }
    }
}
