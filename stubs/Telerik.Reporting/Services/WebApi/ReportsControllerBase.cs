// Stand-in for Telerik.Reporting.Services.WebApi: the report service controller base and its route.
// GET api/reports/render?report=<type name>&<parameter>=<value>... answers the report rendered as HTML.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;

namespace Telerik.Reporting.Services.WebApi
{
    public abstract class ReportsControllerBase : ApiController
    {
        internal const string ReportKey = "report";

        public IReportServiceConfiguration ReportServiceConfiguration { get; set; }

        /// <summary>
        /// Telerik's report service works through a REST protocol of clients, report instances and
        /// documents, while this stub has one GET route that returns the finished HTML page.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Render()
        {
            var query = Request.GetQueryNameValuePairs().ToList();
            var reportId = query.FirstOrDefault(p => p.Key == ReportKey).Value;
            var report = string.IsNullOrEmpty(reportId) ? null : ReportServiceConfiguration.ReportResolver.Resolve(reportId);
            if (report == null)
                return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Unknown report: " + reportId);

            foreach (var parameter in query.Where(p => p.Key != ReportKey))
            {
                if (report.ReportParameters.Contains(parameter.Key))
                    report.ReportParameters[parameter.Key].Value = parameter.Value;
                else
                    report.ReportParameters.Add(new ReportParameter(parameter.Key, parameter.Value));
            }

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(ReportHtmlRenderer.Render(report), Encoding.UTF8, "text/html")
            };
        }
    }

    public static class ReportsControllerConfiguration
    {
        public static void RegisterRoutes(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "ReportsRender",
                routeTemplate: "api/reports/render",
                defaults: new { controller = "Reports", action = "Render" });
        }
    }
}
