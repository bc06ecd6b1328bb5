/*
 * Holds one named item under an employer returns type, with an active flag and a creation date,
 * and gathers the employee annual and monthly return items that point to it.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class EmployerReturnsTypeItem
    {
        /// <summary>
        /// Both collections start as empty sets, so items can be added to a new instance without a
        /// null check. A set ignores an instance it already holds.
        /// </summary>
        public EmployerReturnsTypeItem()
        {
            EmployeeAnnualReturnsItems = new HashSet<EmployeeAnnualReturnsItem>();
            EmployeeMonthlyReturnsItems = new HashSet<EmployeeMonthlyReturnsItem>();
        }

        public int ReturnsTypeItemId { get; set; }
        public string ReturnsTypeItemName { get; set; }
        public bool IsActive { get; set; }
        public int ReturnsTypeId { get; set; }
        public DateTime DateCreated { get; set; }

        public virtual ICollection<EmployeeAnnualReturnsItem> EmployeeAnnualReturnsItems { get; set; }
        public virtual ICollection<EmployeeMonthlyReturnsItem> EmployeeMonthlyReturnsItems { get; set; }
        public virtual EmployerReturnsType EmployerReturnsType { get; set; }
    }
}
