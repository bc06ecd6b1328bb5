/*
 * Computation result: income stages from gross to chargeable, relief amounts, the tax liability
 * and a per-band breakdown.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class TaxComputationResultDto
    {
        public decimal GrossIncome { get; set; }
        public decimal ActiveIncome { get; set; }
        public decimal TotalDeduction { get; set; }
        public decimal AssessableIncome { get; set; }
        public decimal ReliefsAndAllowance { get; set; }
        public decimal DisabilityReliefAmount { get; set; }
        public decimal ConsolidatedReliefAmount { get; set; }
        public decimal ChargeableIncome { get; set; }
        public decimal TaxLiability { get; set; }

        /// <summary>
        /// Starts as an empty list so band details can be added without a null check.
        /// </summary>
        public List<TaxBandDetailDto> TaxBandDetails { get; set; } = new();
    }
}
