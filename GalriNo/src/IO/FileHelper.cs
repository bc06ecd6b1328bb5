using System.IO;

namespace GalriNo.IO
{
    public static class FileHelper
    {
        /// <summary>The whole text of the file.</summary>
        public static string GetContent(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
