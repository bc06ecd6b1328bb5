/*
 * Holds one returns type item amount, tied to its monthly return by MonthlyReturnsId.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployeeMonthlyReturnsItem
    {
        public long MonthlyReturnsId { get; set; }
        public int ReturnsTypeItemId { get; set; }
        public decimal Amount { get; set; }
    }
}
