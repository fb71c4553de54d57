/*
 * Tests TIAFolder, a tree of named folders that each hold block names. Both tests start from the
 * same tree built by tree(). The first checks lookup of a folder path by block name, lookup of a
 * folder by path, and removal. The second checks that Save then Load rebuilds the same names and
 * order.
 */
using System;
using System.IO;
using System.Linq;
using TIA;
using Xunit;

namespace Tests
{
    public class TIAFolderTests
    {
        /// <summary>
        /// Builds "Program blocks" (Main) &gt; Redundancy_Blocks (INIT) &gt; Caches (PRE_Q_CACHE,
        /// Main), so "Main" sits at two depths for the lookup-order check.
        /// </summary>
        static TIAFolder tree()
        {
            TIAFolder root = new TIAFolder();
            root.Name = "Program blocks";
            root.AddBlockNames("Main");
            TIAFolder redundancy = new TIAFolder();
            redundancy.Name = "Redundancy_Blocks";
            redundancy.AddBlockNames("INIT");
            TIAFolder inner = new TIAFolder();
            inner.Name = "Caches";
            inner.AddBlockNames("PRE_Q_CACHE");
            inner.AddBlockNames("Main");
            redundancy.AddSubFolder(inner);
            root.AddSubFolder(redundancy);
            return root;
        }

        [Fact]
        public void PathsAndFoldersAreFoundInTheTree()
        {
            TIAFolder root = tree();
            // A path is '/' followed by every folder name from the root down, joined by '/'.
            Assert.Equal("/Program blocks/Redundancy_Blocks/Caches", root.GetPath("PRE_Q_CACHE"));
            // The shallowest match wins, and a miss leaves the next search unaffected.
            Assert.Equal("/Program blocks", root.GetPath("Main"));
            Assert.Null(root.GetPath("Missing"));
            Assert.Equal("/Program blocks/Redundancy_Blocks", root.GetPath("INIT"));

            Assert.Equal("Caches", root.GetFolderFromPath("/Program blocks/Redundancy_Blocks/Caches").Name);
            // Assert.Same checks that the root's own path returns the root object itself, not an
            // equal copy.
            Assert.Same(root, root.GetFolderFromPath("/Program blocks"));
            Assert.Null(root.GetFolderFromPath("/Program blocks/Other"));

            // Removing INIT and then the whole Caches folder must make both names unreachable from
            // the root.
            root.SubFolders[0].RemoveBlock("INIT");
            root.SubFolders[0].RemoveSubFolder(root.SubFolders[0].SubFolders[0]);
            Assert.Null(root.GetPath("INIT"));
            Assert.Null(root.GetPath("PRE_Q_CACHE"));
        }

        [Fact]
        public void SaveAndLoadKeepTheTree()
        {
            // GetTempFileName creates an empty file, which Save then writes over.
            string path = Path.GetTempFileName();
            TIAFolder saved = tree();
            // An empty folder, saved as an empty element, between two others.
            TIAFolder spare = new TIAFolder();
            spare.Name = "Spare";
            saved.AddSubFolder(spare);
            TIAFolder data = new TIAFolder();
            data.Name = "Data";
            data.AddBlockNames("Values");
            saved.AddSubFolder(data);
            saved.Save(path);
            TIAFolder loaded = new TIAFolder();
            loaded.Load(path);
            // The file just loaded can be written again.
            loaded.Save(path);
            // Deleting before the asserts means a failed assert does not leave the file behind.
            File.Delete(path);

            Assert.Equal("Program blocks", loaded.Name);
            Assert.Equal(new[] { "Main" }, loaded.BlockNames);
            Assert.Equal("Redundancy_Blocks", loaded.SubFolders[0].Name);
            Assert.Equal(new[] { "PRE_Q_CACHE", "Main" }, loaded.SubFolders[0].SubFolders[0].BlockNames);
            Assert.Equal("/Program blocks/Redundancy_Blocks/Caches", loaded.GetPath("PRE_Q_CACHE"));
            // Subfolders come back in the order they were added, with the empty Spare folder still
            // in the middle.
            Assert.Equal(new[] { "Redundancy_Blocks", "Spare", "Data" }, loaded.SubFolders.Select(x => x.Name));
            Assert.Equal("/Program blocks/Data", loaded.GetPath("Values"));
        }
    }
}
