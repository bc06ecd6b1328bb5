/*
 * Computation input: gross and active income, total deduction and a disability flag.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class TaxComputationRequestDto
    {
        public decimal GrossIncome { get; set; }
        public decimal ActiveIncome { get; set; }
        public decimal TotalDeduction { get; set; }
        public bool HasDisability { get; set; }
    }

}
