/*
 * Carries tax computation figures as formatted text and exposes each one as a long by passing it
 * through RegistrationDto.CleanNumberToLong.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class TaxComputeResponseDto
    {
        public string TaxableIncome { get; set; }
        public string AnnualTaxPayable { get; set; }
        public string FinalProRatedTaxPayable { get; set; }
        public string GrossIncome { get; set; }
        public string TotalReliefs { get; set; }

        /// <summary>
        /// Reads FinalProRatedTaxPayable, not AnnualTaxPayable; parsing reruns on every get and the
        /// fraction is cut, so "45,000.99" gives 45000.
        /// </summary>
        public long TaxPayable
        {
            get
            {
                return RegistrationDto.CleanNumberToLong(FinalProRatedTaxPayable);
            }
        }
        /// <summary>
        /// Null, empty or unparseable text yields 0, so a 0 here cannot tell a zero figure from a
        /// missing one.
        /// </summary>
        public long ParsedTaxableIncome
        {
            get
            {
                return RegistrationDto.CleanNumberToLong(TaxableIncome);
            }
        }
        public long ParsedAnnualTaxPayable
        {
            get
            {
                return RegistrationDto.CleanNumberToLong(AnnualTaxPayable);
            }
        }
        public long ParsedGrossIncome
        {
            get
            {
                return RegistrationDto.CleanNumberToLong(GrossIncome);
            }
        }
        public long ParsedTotalReliefs
        {
            get
            {
                return RegistrationDto.CleanNumberToLong(TotalReliefs);
            }
        }


    }
}
