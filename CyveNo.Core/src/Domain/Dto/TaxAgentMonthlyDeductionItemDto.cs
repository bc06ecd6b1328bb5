/*
 * One month's deduction amount; the attributes bind Month to 1–12 and require MonthName, but only
 * when DataAnnotations validation runs.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CyveNo.Core.Domain.Dto
{
    public class TaxAgentMonthlyDeductionItemDto
    {
        

        public decimal Amount { get; set; }

        [Range(1, 12, ErrorMessage = "Month must be between 1 and 12")]
        public int Month { get; set; }

        [Required(ErrorMessage = "MonthName is required")]
        public string MonthName { get; set; }
    }
}
