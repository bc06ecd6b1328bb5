/*
 * Top level of the income source tree: a named, active classification with a definition and a
 * custom receipt number. Categories and types point to it directly, assessments reference it, and
 * relation rows join it to classification items.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class IncomeSourceClassification
    {
        /// <summary>
        /// All four collections start empty, so a new classification can take children, relations
        /// and assessments at once without a null check.
        /// </summary>
        public IncomeSourceClassification()
        {
            Assessments = new HashSet<Assessment>();
            IncomeSourceCategories = new HashSet<IncomeSourceCategory>();
            IncomeSourceClassificationRelations = new HashSet<IncomeSourceClassificationRelation>();
            IncomeSourceTypes = new HashSet<IncomeSourceType>();
        }

        public int IncomeSourceClassifyId { get; set; }
        public string IncomeSourceClassifyName { get; set; }
        public bool IsActive { get; set; }
        public string IncomeSourceDefinition { get; set; }
        public string CustomReceiptNo { get; set; }

        public virtual ICollection<Assessment> Assessments { get; set; }
        public virtual ICollection<IncomeSourceCategory> IncomeSourceCategories { get; set; }
        public virtual ICollection<IncomeSourceClassificationRelation> IncomeSourceClassificationRelations { get; set; }
        public virtual ICollection<IncomeSourceType> IncomeSourceTypes { get; set; }
    }
}
