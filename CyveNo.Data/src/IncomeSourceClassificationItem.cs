/*
 * Describes a classification item with a name, description, code and optional group number. It
 * lists the relation rows that attach it to classifications.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class IncomeSourceClassificationItem
    {
        public IncomeSourceClassificationItem()
        {
            IncomeSourceClassificationRelations = new HashSet<IncomeSourceClassificationRelation>();
        }

        public int IncomeSourceClassifyItemId { get; set; }
        public string IncomeSourceClassifyItemName { get; set; }
        public string IncomeSourceClassifyItemDescription { get; set; }
        /// <summary>
        /// IncomeSourceClassifyItemGroup is nullable, so an item may carry no group number at all.
        /// </summary>
        public int? IncomeSourceClassifyItemGroup { get; set; }
        public string IncomeSourceClassifyItemCode { get; set; }

        public virtual ICollection<IncomeSourceClassificationRelation> IncomeSourceClassificationRelations { get; set; }
    }
}
