/*
 * Small static helpers that map virtual paths to disk, build activation reference numbers, resolve
 * service URLs against a server base and read an uploaded file into a byte array.
 */
using GalriNo.Extensions;
using System;
using System.Net.Http;
using System.Web;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Core
{
    public static class CyveNoCoreHelper
    {
        public static String GetAppBaseDirectory => AppDomain.CurrentDomain.BaseDirectory.EnsureEndsWith('/');
        /// <summary>
        /// Removes every "~/" in the path, not only the leading one, then joins the rest to the
        /// base directory; "~/PicUploads/" becomes the base directory followed by "PicUploads/".
        /// </summary>
        public static string GetAppMapPath(this string virtualPath)
            => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.EnsureEndsWith('/'), virtualPath.Replace("~/", ""));

        /// <summary>
        /// Concatenates the merchant code, the GUID as 32 hex digits with no hyphens, a hyphen and
        /// the local time as 14 digits; an 8-character code gives a 55-character result.
        /// </summary>
        public static String GenerateActivationReferenceNumber(string merchantCode) => string.Format("{0}{1:N}-{2:yyyyMMddHHmmss}", merchantCode, Guid.NewGuid(), DateTime.Now);
        
        public static string ResolveServerUrlFromBaseUrl(this TssServerDto baseUrl, string virtualPath)
        {
            if (baseUrl == null)
            {
                return null;
            }

            return virtualPath.Replace("~", baseUrl.BaseUrl);
        }

        public static void SaveBytesToFile(byte[] imageBytes, String filename)
        {
            System.IO.File.WriteAllBytes(filename, imageBytes);
        }

        /// <summary>
        /// Convert Http Posted File to byte array.
        /// </summary>
        /// <param name="httpPostedFile">Http Posted File</param>
        /// <returns>Byte array or null</returns>
        public static byte[] ConvertHttpPostedFileToByteArray(HttpPostedFileBase httpPostedFile)
        {
            // A null upload or one with zero length returns null, not an empty array.
            if (httpPostedFile != null && httpPostedFile.ContentLength > 0)
            {
                var imageBytes = new byte[httpPostedFile.ContentLength];
                // The using block disposes the posted file's input stream, so the stream is closed
                // once this method returns.
                using (System.IO.Stream inputStream = httpPostedFile.InputStream)
                {
                    inputStream.Read(imageBytes, 0, httpPostedFile.ContentLength);
                }

                return imageBytes;
            }

            return null;
        }
    }
}
