/*
 * Describes income source lookups: categories, the types under each category, and classification
 * items that carry a name, description, optional group and code.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class IncomeSourceDto
    {
        public IncomeSourceDto()
        {

        }
    }
    public class IncomeSourceCategoryDto
    {
        public int IncomeSourceCategoryId { get; set; }
        public string IncomeSourceCategoryName { get; set; }
        public bool HasIncomeType { get; set; }
        public int? IncomeSourceClassifyId { get; set; }
    }
    public class IncomeSourceTypeDto
    {
        public int IncomeSourceTypeId { get; set; }
        public string IncomeSourceTypeName { get; set; }
        /// <summary>
        /// Each type links to its category through IncomeSourceCategoryId. IncomeSourceClassifyId
        /// is nullable here, as it is on categories, so either one may lack a classification.
        /// </summary>
        public int IncomeSourceCategoryId { get; set; }
        public int? IncomeSourceClassifyId { get; set; }
    }
    public class IncomeSourceClassifyItem
    {
        public int IncomeSourceClassifyItemId { get; set; }
        public string IncomeSourceClassifyItemName { get; set; }
        public string IncomeSourceClassifyItemDescription { get; set; }
        public int? IncomeSourceClassifyItemGroup { get; set; }
        public string IncomeSourceClassifyItemCode { get; set; }

    }
}
