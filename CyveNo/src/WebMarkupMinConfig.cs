/*
 * Adjusts the shared WebMarkupMin HTML minification settings and sets the compressors offered for
 * HTTP responses.
 */
using System.Collections.Generic;
using WebMarkupMin.AspNet.Common;
using WebMarkupMin.AspNet.Common.Compressors;
using WebMarkupMin.AspNet4.Common;
using WebMarkupMin.Core;

namespace CyveNo
{
    public class WebMarkupMinConfig
    {
        public static void Configure(WebMarkupMinConfiguration configuration)
        {
            IHtmlMinificationManager htmlMinificationManager = HtmlMinificationManager.Current;
            HtmlMinificationSettings htmlSettings = htmlMinificationManager.MinificationSettings;
            htmlSettings.RemoveRedundantAttributes = true;
            // Removing the http: and https: prefixes from attribute URLs leaves scheme-relative
            // //host paths that follow the page's own scheme.
            htmlSettings.RemoveHttpProtocolFromAttributes = true;
            htmlSettings.RemoveHttpsProtocolFromAttributes = true;
            htmlSettings.RemoveHtmlComments = true;
            htmlSettings.RemoveHtmlCommentsFromScriptsAndStyles = true;

            IHttpCompressionManager httpCompressionManager = HttpCompressionManager.Current;
            // Replaces any existing compressor list with Deflate and GZip; which one is used
            // depends on the encodings the client accepts.
            httpCompressionManager.CompressorFactories = new List<ICompressorFactory>
                {
                    new DeflateCompressorFactory(),
                    new GZipCompressorFactory()
                };
        }
    }
}
