/*
 * Holds one returns type item amount, tied to its annual return by EmployeeReturnsId.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployeeAnnualReturnsItem
    {
        public long EmployeeReturnsId { get; set; }
        public int ReturnsTypeItemId { get; set; }
        public decimal Amount { get; set; }
    }
}
