/*
 * Turns uploaded content into objects that legacy System.Web code accepts. An ASP.NET Core
 * IFormFile is buffered into a byte array behind an HttpPostedFileBase adapter, and base64 text is
 * decoded into a FileMetadata holding the name, content type and bytes.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Web;

namespace CyveNo.Core.Extensions
{
    public class HttpPostedFileAdapter : HttpPostedFileBase
    {
        private readonly string fileName;
        private readonly string contentType;
        private readonly byte[] content;

        public HttpPostedFileAdapter(string fileName, string contentType, byte[] content)
        {
            this.fileName = fileName;
            this.contentType = contentType;
            this.content = content;
        }

        public override string FileName => fileName;
        public override string ContentType => contentType;
        /// <summary>
        /// Each read of InputStream returns a new MemoryStream at position 0, so separate readers
        /// never share a position.
        /// </summary>
        public override Stream InputStream => new MemoryStream(content);
        /// <summary>
        /// Throws NullReferenceException if the adapter was built with null content.
        /// </summary>
        public override int ContentLength => content.Length;
    }

    public class FileMetadata
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] FileBytesArray { get; set; }
    }

    public class FileConverter
    {
        /// <summary>
        /// Copies the whole upload into memory before wrapping it, so memory use grows with the
        /// file size.
        /// </summary>
        public static HttpPostedFileBase ConvertToHttpPostedFile(IFormFile formFile)
        {
            if (formFile == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream())
            {
                formFile.CopyTo(memoryStream);
                byte[] content = memoryStream.ToArray();
                return new HttpPostedFileAdapter(formFile.FileName, formFile.ContentType, content);
            }
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on malformed input, and a null string
        /// throws ArgumentNullException.
        /// </summary>
        public static FileMetadata GetFileMetadataFromBase64(string base64EncodedContent, string fileName)
        {
            byte[] bytes = Convert.FromBase64String(base64EncodedContent);
            using (var memoryStream = new MemoryStream(bytes))
            using (var reader = new BinaryReader(memoryStream))
            {
                byte[] fileSignature = reader.ReadBytes(4);
                string contentType = GetContentType(fileSignature);

                // Reset the memory stream position
                memoryStream.Seek(0, SeekOrigin.Begin);

                // FileBytesArray is the decoded array itself, which stays usable after the streams
                // above are disposed.
                return new FileMetadata
                {
                    FileName = fileName,
                    ContentType = contentType,
                    FileBytesArray = bytes
                };
            }
        }

        private static string GetFileName(Stream stream)
        {
            // For the sake of simplicity, we return a placeholder
            return "example_document.pdf";
        }

        private static string GetContentType(byte[] fileSignature)
        {
            // Assuming PDF for the purpose of this example
            return "application/pdf";
        }
    }
}
