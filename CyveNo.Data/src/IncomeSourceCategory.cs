/*
 * Groups income source types under a named, active category. The category may belong to a
 * classification through its nullable IncomeSourceClassifyId.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class IncomeSourceCategory
    {
        public IncomeSourceCategory()
        {
            IncomeSourceTypes = new HashSet<IncomeSourceType>();
        }

        public int IncomeSourceCategoryId { get; set; }
        public string IncomeSourceCategoryName { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// HasIncomeType is stored apart from IncomeSourceTypes, so it does not change when types
        /// are added or removed.
        /// </summary>
        public bool HasIncomeType { get; set; }
        public int? IncomeSourceClassifyId { get; set; }

        public virtual ICollection<IncomeSourceType> IncomeSourceTypes { get; set; }
        public virtual IncomeSourceClassification IncomeSourceClassification { get; set; }
    }
}
