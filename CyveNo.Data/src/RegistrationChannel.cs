/*
 * Names a registration channel by a string RegMode and collects the assessments, annual and
 * monthly returns, tax agents and tax payers tied to it.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class RegistrationChannel
    {
        /// <summary>
        /// Starts all seven collections as empty HashSets so callers can add children without a
        /// null check; the set ignores an item it already holds.
        /// </summary>
        public RegistrationChannel()
        {
            this.Assessments = new HashSet<Assessment>();
            this.TaxPayerAnnualReturns = new HashSet<TaxPayerAnnualReturn>();
            this.EmployeeAnnualReturns = new HashSet<EmployeeAnnualReturn>();
            this.EmployeeAnnualReturnsTemps = new HashSet<EmployeeAnnualReturnsTemp>();
            this.EmployeeMonthlyReturns = new HashSet<EmployeeMonthlyReturn>();
            this.TaxAgents = new HashSet<TaxAgent>();
            this.TaxPayers = new HashSet<TaxPayer>();
        }

        /// <summary>
        /// RegMode is a string rather than a number, and TaxAgent also stores a string RegMode
        /// beside its RegistrationChannel reference.
        /// </summary>
        public string RegMode { get; set; }
        public string RegChannelName { get; set; }

        public virtual ICollection<Assessment> Assessments { get; set; }
        public virtual ICollection<TaxPayerAnnualReturn> TaxPayerAnnualReturns { get; set; }
        public virtual ICollection<EmployeeAnnualReturn> EmployeeAnnualReturns { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTemp> EmployeeAnnualReturnsTemps { get; set; }
        public virtual ICollection<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        public virtual ICollection<TaxAgent> TaxAgents { get; set; }
        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
    }
}
