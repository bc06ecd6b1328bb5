/*
 * Supplies a Telerik Reporting web API controller whose instances share one report service
 * configuration. The static property builds that configuration on first access, with file storage
 * and a type-based report resolver, and each constructor call assigns it.
 */
using System.Net.Http;
using System.Web.Http;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;

namespace CyveNo.Controllers
{
    /// <summary>
    /// Provides ApiController to be used as Telerik Reporting Service
    /// </summary>
    public class ReportsController : ReportsControllerBase
    {

        /// <summary>
        /// Static, so the configuration outlives the per-request controller instances.
        /// </summary>
        static ReportServiceConfiguration _preservedConfiguration;

        static IReportServiceConfiguration PreservedConfiguration
        {
            get
            {
                // Built only while still null; later reads return the stored object.
                if (_preservedConfiguration == null)
                {
                    _preservedConfiguration = new ReportServiceConfiguration
                    {
                        HostAppId = "Html5DemoApp",
                        Storage = new FileStorage(),
                        ReportResolver = CreateResolver()
                    };
                }
                return _preservedConfiguration;
            }
        }

        public ReportsController()
        {
            ReportServiceConfiguration = PreservedConfiguration;
        }

        private static Telerik.Reporting.Services.Engine.IReportResolver CreateResolver()
        {
            return new ReportTypeResolver();
        }
    }
}
