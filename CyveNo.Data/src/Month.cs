/*
 * Stores a month as an id with a full and a short name, and collects the deduction accounts,
 * monthly returns and deduction returns filed for it.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class Month
    {
        /// <summary>
        /// Starts all three collections as empty HashSets so children can be added at once without
        /// a null check.
        /// </summary>
        public Month()
        {
            this.EmployeeMonthlyDeductionAccounts = new HashSet<EmployeeMonthlyDeductionAccount>();
            this.EmployeeMonthlyReturns = new HashSet<EmployeeMonthlyReturn>();
            this.MonthlyDeductionReturns = new HashSet<MonthlyDeductionReturn>();
        }

        public int MonthId { get; set; }
        public string MonthName { get; set; }
        public string MonthNameShort { get; set; }

        public virtual ICollection<EmployeeMonthlyDeductionAccount> EmployeeMonthlyDeductionAccounts { get; set; }
        public virtual ICollection<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        public virtual ICollection<MonthlyDeductionReturn> MonthlyDeductionReturns { get; set; }
    }
}
