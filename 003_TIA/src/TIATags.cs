/*
 * Provides static helpers that export, import and list a controller's tag tables and export one
 * table's constants, writing one XML file per object.
 */
using System.Collections.Generic;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using Siemens.Engineering.Compiler;
using System.IO;
namespace TIA
{
    public static class TIATags
    {
        /// <summary>
        /// path is a plain prefix joined to each table name with no separator added, so "out\" and
        /// table "Default" give "out\Default.xml". An existing file of that name is deleted before
        /// each export.
        /// </summary>
        public static void ExportTags(ControllerTarget controller, string path)
        {
            foreach (var table in controller.ControllerTagFolder.TagTables)
            {
                if (System.IO.File.Exists(path + table.Name + ".xml"))
                    System.IO.File.Delete(path + table.Name + ".xml");

                table.Export(path + table.Name + ".xml", ExportOptions.None);
            }
        }

        /// <summary>
        /// Imports the tag table file at path; ImportOptions.Override lets it replace a table of
        /// the same name.
        /// </summary>
        public static void ImportTags(Siemens.Engineering.HW.ControllerTarget controller, string path)
        {
            controller.ControllerTagFolder.TagTables.Import(path, ImportOptions.Override);
        }

        /// <summary>
        /// tableName must name an existing table. Each constant goes to path + name + ".xml", with
        /// the same prefix rule as ExportTags.
        /// </summary>
        public static void GetConstants(ControllerTarget controller, string path, string tableName)
        {
            foreach (var constant in controller.ControllerTagFolder.TagTables.Find(tableName).Constants)
            {
                constant.Export(path + constant.Name + ".xml", ExportOptions.None);
            }
        }

        /// <summary>
        /// Returns the table names in collection order, or an empty list when the controller has no
        /// tables.
        /// </summary>
        public static List<string> GetTagTableNames(ControllerTarget controller)
        {
            List<string> names = new List<string>();
            foreach (var table in controller.ControllerTagFolder.TagTables)
            {
                names.Add(table.Name);
            }
            return names;
        }
    }
}
