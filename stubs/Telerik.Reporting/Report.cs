// Stand-in for Telerik.Reporting.Report: a plain report. A report class names itself, declares or receives its
// parameters, and gives its data through DataSource (override the getter to load data from the parameters).
using System;
using System.Collections.ObjectModel;

namespace Telerik.Reporting
{
    public class Report
    {
        private string _name;

        public string Name
        {
            get => _name ?? GetType().Name;
            set => _name = value;
        }

        public ReportParameterCollection ReportParameters { get; } = new ReportParameterCollection();

        // A single object (shown as field/value rows) or a sequence of objects (shown as a table, one row each).
        public virtual object DataSource { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter()
        {
        }

        public ReportParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameterCollection : KeyedCollection<string, ReportParameter>
    {
        public ReportParameterCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected override string GetKeyForItem(ReportParameter item) => item.Name;
    }
}
