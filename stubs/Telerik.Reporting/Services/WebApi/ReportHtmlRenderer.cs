// Stand-in for the Telerik Reporting renderer: a plain HTML page with the report's name and its DataSource as a table.
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;

namespace Telerik.Reporting.Services.WebApi
{
    internal static class ReportHtmlRenderer
    {
        /// <summary>
        /// Telerik Reporting renders the sections and items a report is designed with, but this
        /// stub writes only the report's name as a heading and its DataSource as a table or a field
        /// list.
        /// </summary>
        public static string Render(Report report)
        {
            var html = new StringBuilder();
            var title = HttpUtility.HtmlEncode(report.Name);
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(title).Append("</title></head><body>");
            html.Append("<h1>").Append(title).Append("</h1>");

            var data = report.DataSource;
            if (data == null)
                html.Append("<p>No data.</p>");
            else if (data is IEnumerable rows && !(data is string))
                AppendRows(html, rows.Cast<object>().ToList());
            else
                AppendFields(html, data);

            return html.Append("</body></html>").ToString();
        }

        private static PropertyInfo[] Fields(object item)
        {
            return item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
        }

        private static string Cell(object value) => HttpUtility.HtmlEncode(value?.ToString() ?? "");

        // A field the report does not show may not be readable for every record (the real renderer reads only bound fields).
        private static string Cell(PropertyInfo field, object item)
        {
            try { return Cell(field.GetValue(item)); }
            catch (TargetInvocationException) { return ""; }
        }

        private static void AppendRows(StringBuilder html, System.Collections.Generic.List<object> rows)
        {
            if (rows.Count == 0)
            {
                html.Append("<p>No data.</p>");
                return;
            }
            var fields = Fields(rows[0]);
            html.Append("<table border=\"1\"><thead><tr>");
            foreach (var field in fields)
                html.Append("<th>").Append(HttpUtility.HtmlEncode(field.Name)).Append("</th>");
            html.Append("</tr></thead><tbody>");
            foreach (var row in rows)
            {
                html.Append("<tr>");
                foreach (var field in fields)
                    html.Append("<td>").Append(Cell(field, row)).Append("</td>");
                html.Append("</tr>");
            }
            html.Append("</tbody></table>");
        }

        private static void AppendFields(StringBuilder html, object item)
        {
            html.Append("<table border=\"1\">");
            foreach (var field in Fields(item))
                html.Append("<tr><th>").Append(HttpUtility.HtmlEncode(field.Name)).Append("</th><td>")
                    .Append(Cell(field, item)).Append("</td></tr>");
            html.Append("</table>");
        }
    }
}
