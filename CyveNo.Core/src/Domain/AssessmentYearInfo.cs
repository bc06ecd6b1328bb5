/*
 * Holds the year-by-year assessment grid. MasterAssessmentDisplayItem groups display rows by
 * income category, alongside the years shown, the years that can be edited, and per-year entries
 * from AssessmentYearInfo.
 */
using System.Collections.Generic; 

using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class MasterAssessmentDisplayItem
    {
        /// <summary>
        /// Only these four lists are created empty. EmploymentIncome, NonTaxableIncome,
        /// IncomeWithDeduction and OtherIncome stay null until assigned, so check them before use.
        /// </summary>
        public MasterAssessmentDisplayItem()
        {
            BusinessItems = new List<AssessmentDisplayItem>();
            YearList = new List<GalriNo.Utilities.NameValue<AssessYearIndexEnum, int>>();
            EditableYears = new List<int>();
            YearInfo = new List<AssessmentYearInfo>();
        }

        /// <summary>
        /// Each entry pairs a year index enum with its year number.
        /// </summary>
        public List<GalriNo.Utilities.NameValue<AssessYearIndexEnum, int>> YearList { get; set; }
        public List<int> EditableYears { get; set; }

        public List<AssessmentDisplayItem> BusinessItems { get; set; }
        public List<AssessmentDisplayItem> EmploymentIncome { get; set; } 
        public List<AssessmentDisplayItem> NonTaxableIncome { get; set; } 
        public List<AssessmentDisplayItem> IncomeWithDeduction { get; set; } 
        public List<AssessmentDisplayItem> OtherIncome { get; set; } 

        public List<AssessmentYearInfo> YearInfo { get; set; } 
    }

    public class AssessmentYearInfo
    {
        public AssessYearIndexEnum YearIndexEnum { get; set; }
        public int Year { get; set; }
        public long AssessmentId { get; set; }
        public bool IsEditable { get; set; }
    }
}
