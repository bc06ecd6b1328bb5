/*
 * Joins one classification to one classification item by their ids, with its own id and an
 * IsActive flag kept per link.
 */
namespace CyveNo.Data
{
    public partial class IncomeSourceClassificationRelation
    {
        public int IncomeSourceClassifyRelationId { get; set; }
        public int IncomeSourceClassifyId { get; set; }
        public int IncomeSourceClassifyItemId { get; set; }
        public bool IsActive { get; set; }

        public virtual IncomeSourceClassification IncomeSourceClassification { get; set; }
        public virtual IncomeSourceClassificationItem IncomeSourceClassificationItem { get; set; }
    }
}
