/*
 * Input for a tax computation: gross and other taxable income, a month count, the fiscal period as
 * text, and four relief amounts for health insurance, housing fund, life assurance and pension.
 * All amounts are decimals and the period is free text; no attribute here restricts ranges or
 * format, so callers must check them.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class TaxComputeRequest
    {
        

        /// <summary>
        /// Gross Income
        /// </summary>
        public decimal GrossIncome { get; set; }
        /// <summary>
        /// Other Taxable Income
        /// </summary>
        public decimal OtherTaxableIncome { get; set; }
        /// <summary>
        /// No Of Months
        /// </summary>
        public int NoOfMonths { get; set; }
        /// <summary>
        /// Fiscal Period
        /// </summary>
        public string TaxFiscalPeriod { get; set; }
        /// <summary>
        /// Health Insurance
        /// </summary>
        public decimal HealthInsurance { get; set; }
        /// <summary>
        /// Housing Fund
        /// </summary>
        public decimal HousingFund { get; set; }
        /// <summary>
        /// Life Assurance
        /// </summary>
        public decimal LifeAssurance { get; set; }
        /// <summary>
        /// Pension
        /// </summary>
        public decimal Pension { get; set; }


        
    }
}
