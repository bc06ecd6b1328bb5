// Stand-in for Telerik.Reporting.Cache.File.FileStorage: the folder the report service may keep files in
// (the plain renderer here renders each request afresh and keeps nothing).
using System.IO;

namespace Telerik.Reporting.Cache.File
{
    public class FileStorage
    {
        public FileStorage() : this(Path.Combine(Path.GetTempPath(), "Telerik.Reporting"))
        {
        }

        public FileStorage(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }
    }
}
