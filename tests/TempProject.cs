using System;
using System.IO;
using System.Xml;
using TIA;
using Xunit;

// The library and the wizard keep their registries and settings in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A temporary folder holding a copy of a project file from tests/data, opened through the
    /// library as a caller would open it.
    /// </summary>
    public sealed class TempProject : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "tia_" + Guid.NewGuid().ToString("N"));
        public readonly string ProjectFile;
        public readonly Openess API;

        public TempProject(string project = "Plant.ap13")
        {
            Directory.CreateDirectory(Dir);
            ProjectFile = Path.Combine(Dir, project);
            File.Copy(Data(project), ProjectFile);
            API = new OpenessFactory().NewAPI();
            API.ConnectToProject(ProjectFile);
        }

        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public string this[string name]
        {
            get { return Path.Combine(Dir, name); }
        }

        public static XmlDocument Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
