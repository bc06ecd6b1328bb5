// Stand-in for Telerik.Reporting.Services: the report service configuration and the resolver that turns a
// report type name into a report instance.
using System;
using System.Linq;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services.Engine;

namespace Telerik.Reporting.Services.Engine
{
    public interface IReportResolver
    {
        // The report named by reportId, or null when there is none.
        Report Resolve(string reportId);
    }
}

namespace Telerik.Reporting.Services
{
    public interface IReportServiceConfiguration
    {
        string HostAppId { get; }
        FileStorage Storage { get; }
        IReportResolver ReportResolver { get; }
    }

    public class ReportServiceConfiguration : IReportServiceConfiguration
    {
        public string HostAppId { get; set; }
        public FileStorage Storage { get; set; }
        public IReportResolver ReportResolver { get; set; }
    }

    // reportId is an assembly-qualified type name, or a full type name found in a loaded assembly.
    public class ReportTypeResolver : IReportResolver
    {
        public Report Resolve(string reportId)
        {
            var type = Type.GetType(reportId, false)
                       ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(reportId, false)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(Report).IsAssignableFrom(type))
                return null;
            return (Report)Activator.CreateInstance(type);
        }
    }
}
