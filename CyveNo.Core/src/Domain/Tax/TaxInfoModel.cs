/*
 * Carries per-item tax figures keyed by a Guid, and groups a list of them under a single year.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Tax
{
    public class TaxInfoModel
    {
        public Guid ID { get; set; }
        public decimal TotalIncome { get; set; }
        /// <summary>
        /// This total is nullable, unlike the others, so a missing deductions figure stays distinct
        /// from zero.
        /// </summary>
        public decimal? TotalDeductions { get; set; }
        public decimal TotalReliefs { get; set; }
        public int Months { get; set; }
        public decimal TaxPayable { get; set; }
    }

    public class TaxCompositeBody
    {
            public int Year { get; set; }
            public List<TaxInfoModel> TaxInfoModels { get; set; }
    }
}
