// Stand-in for Telerik.ReportViewer.Html5.WebForms: the report viewer control and its report source. The viewer
// renders an iframe on the report service route (ServiceUrl + "render") with the report type and its parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.ReportViewer.Html5.WebForms
{
    public enum IdentifierType
    {
        // Identifier is the report's type name.
        TypeReportSource
    }

    public class ReportSource
    {
        public IdentifierType IdentifierType { get; set; }
        public string Identifier { get; set; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();
    }

    public class ReportViewer : WebControl
    {
        public string ServiceUrl { get; set; } = "~/api/reports/";

        // The client template of the interactive viewer; the plain iframe viewer needs none.
        public string TemplateUrl { get; set; }

        public ReportSource ReportSource { get; set; }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Iframe;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (ReportSource != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Src, RenderUrl());
        }

        private string RenderUrl()
        {
            var query = new[] { "report=" + HttpUtility.UrlEncode(ReportSource.Identifier) }
                .Concat(ReportSource.Parameters.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(Format(p.Value))));
            return ResolveUrl(ServiceUrl).TrimEnd('/') + "/render?" + string.Join("&", query);
        }

        private static string Format(object value)
        {
            return value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
