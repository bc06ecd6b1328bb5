/*
 * Groups staging rows of employee annual returns under one tax agent, period, year and returns
 * type, and keeps a record count and a processed count. Its child rows point back to it by
 * EmployeeTempSummaryId.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class EmployeeAnnualReturnsTempSummary
    {
        public EmployeeAnnualReturnsTempSummary()
        {
            // Starts the child collection empty so rows can be added at once.
            this.EmployeeAnnualReturnsTemps = new HashSet<EmployeeAnnualReturnsTemp>();
        }

        public long EmployeeTempSummaryId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int Year { get; set; }
        public int ReturnsType { get; set; }
        public int RecordCount { get; set; }
        public int ProcessedCount { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }

        public virtual TaxAgent TaxAgent { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTemp> EmployeeAnnualReturnsTemps { get; set; }
    }
}
