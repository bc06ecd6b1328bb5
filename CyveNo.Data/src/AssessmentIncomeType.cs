/*
 * An income type that an assessment line can carry, by id and name.
 */
using System;

namespace CyveNo.Data
{
    public partial class AssessmentIncomeType
    {
        public int IncomeTypeId { get; set; }
        public string IncomeTypeName { get; set; }
    }
}
