using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WPF does not run here, so this checks that the built wizard holds what its navigation and
    /// pages load.
    /// </summary>
    public class WizardBuildTests
    {
        static readonly string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "002_S71500RedundancyWizard", "src"));

        static HashSet<string> resources()
        {
            HashSet<string> keys = new HashSet<string>();
            using (Stream stream = typeof(S7_1500_Redundancy_Wizard.Directories).Assembly.GetManifestResourceStream("S7_1500_Redundancy_Wizard.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                    keys.Add((string)entry.Key);
            }
            return keys;
        }

        /// <summary>
        /// A URI as the resources name it: lower case, '/' between folders, no leading '/', spaces
        /// escaped.
        /// </summary>
        static string key(string uri)
        {
            return uri.Replace('\\', '/').TrimStart('/').Replace(" ", "%20").ToLowerInvariant();
        }

        [Fact]
        public void EveryNavigatedPageAndLoadedImageIsBuiltIn()
        {
            HashSet<string> keys = resources();
            string main = File.ReadAllText(Path.Combine(source, "MainWindow.xaml.cs"));

            // MainWindow starts each setup at "/<item>/<item>s1.xaml" and WorkWindow counts up to
            // the setup's last page.
            List<string> pages = new List<string> { "/ExistingProject.xaml", "/MainWindow.xaml" };
            foreach (string setup in new[] { "SharedIO", "RedundIO" })
            {
                int count = int.Parse(Regex.Match(main, "const int " + setup + "_pages = (\\d+);").Groups[1].Value);
                string folder = setup == "SharedIO" ? "SharedIO" : "RedundantIO";
                pages.AddRange(Enumerable.Range(1, count).Select(i => "/" + folder + "/" + folder + "s" + i + ".xaml"));
            }
            Assert.Equal(42, pages.Count);
            Assert.Empty(pages.Where(x => !keys.Contains(key(x).Replace(".xaml", ".baml"))));

            List<string> images = Directory.GetFiles(source, "*.cs", SearchOption.AllDirectories)
                .SelectMany(x => Regex.Matches(File.ReadAllText(x), "new Uri\\(@?\"([^\"]*HardwareSetupImages[^\"]*)\"", RegexOptions.IgnoreCase).Cast<Match>())
                .Select(x => x.Groups[1].Value.Replace("\\\\", "\\")).Distinct().ToList();
            Assert.Equal(53, images.Select(key).Distinct().Count());
            Assert.Empty(images.Where(x => !keys.Contains(key(x))));
        }
    }
}
