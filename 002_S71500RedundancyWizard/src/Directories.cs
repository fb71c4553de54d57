/*
 * Holds the XML, dummy, SCL and head-module folder paths, each built from the application's
 * startup directory when the class is first used.
 */
using System.Windows.Forms;
using System.Windows.Resources;
using System.Windows.Controls;

namespace S7_1500_Redundancy_Wizard
{
    public static class Directories
    {
        public static string XML = Application.StartupPath + @"\XML";
        public static string Dummies = Application.StartupPath + @"\Dummies";
        public static string SCL = Application.StartupPath + @"\SCL";
        public static string HM = Application.StartupPath + @"\HeadModule";

    }
}
