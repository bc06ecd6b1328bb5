/*
 * A named, active income source type that must sit under a category and may also point straight at
 * a classification. Nothing here keeps that classification equal to the category's.
 */
namespace CyveNo.Data
{
    public partial class IncomeSourceType
    {
        public int IncomeSourceTypeId { get; set; }
        public string IncomeSourceTypeName { get; set; }
        public int IncomeSourceCategoryId { get; set; }
        public bool IsActive { get; set; }
        public int? IncomeSourceClassifyId { get; set; }

        public virtual IncomeSourceCategory IncomeSourceCategory { get; set; }
        public virtual IncomeSourceClassification IncomeSourceClassification { get; set; }
    }
}
