using System.IO;

namespace GalriNo.IO.Extensions
{
    public static class FileExtensions
    {
        /// <summary>Creates the folder of the file <paramref name="filePath"/> (a path ending in a separator names the folder itself) when missing.</summary>
        public static void EnsureDirectoryExists(this string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        }

        public static byte[] ToByteArray(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static FileInfo ToFileInfo(this string path)
        {
            return new FileInfo(path);
        }
    }
}
