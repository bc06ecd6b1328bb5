using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;

namespace CyveNo.Service
{
    /// <summary>
    /// The PDF documents (assessment notices, tax certificates) that the invoice/notice service renders, fetched into
    /// temporary files to go out as mail attachments.
    /// </summary>
    internal static class RemoteDocument
    {
        /// <summary>Saves the document at <paramref name="url"/> as <paramref name="fileName"/> in a new temporary
        /// folder and returns it as an attachment (Name = file name, Value = path); throws when the service refuses.</summary>
        public static async Task<NameValue> DownloadAsync(string url, string fileName)
        {
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var filePath = Path.Combine(Path.GetTempPath(), "CyveNoMail", Guid.NewGuid().ToString("N"), fileName);
                filePath.EnsureDirectoryExists();
                File.WriteAllBytes(filePath, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                return new NameValue(fileName, filePath);
            }
        }

        /// <summary>Removes the temporary folders of downloaded attachments.</summary>
        public static void Delete(IEnumerable<NameValue> attachments)
        {
            foreach (var attachment in attachments)
            {
                var folder = Path.GetDirectoryName(attachment.Value);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
