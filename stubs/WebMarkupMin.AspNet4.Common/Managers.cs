// Stand-in for WebMarkupMin.AspNet4.Common: one application-wide configuration, HTML minification manager and
// HTTP compression manager. Their settings and behaviour come from the served WebMarkupMin.AspNet.Common bases
// (HtmlMinificationManagerBase.CreateMinifier() builds an HtmlMinifier from MinificationSettings).
using System;
using WebMarkupMin.AspNet.Common;

namespace WebMarkupMin.AspNet4.Common
{
    public sealed class WebMarkupMinConfiguration : WebMarkupMinConfigurationBase
    {
    }

    public sealed class HtmlMinificationManager : HtmlMinificationManagerBase
    {
        private static readonly Lazy<IHtmlMinificationManager> _current = new Lazy<IHtmlMinificationManager>(() => new HtmlMinificationManager());

        public static IHtmlMinificationManager Current => _current.Value;
    }

    public sealed class HttpCompressionManager : HttpCompressionManagerBase
    {
        private static readonly Lazy<IHttpCompressionManager> _current = new Lazy<IHttpCompressionManager>(() => new HttpCompressionManager());

        public static IHttpCompressionManager Current => _current.Value;
    }
}
