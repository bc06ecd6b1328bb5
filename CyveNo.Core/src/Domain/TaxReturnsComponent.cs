/*
 * Groups the figures for return tax calculations: ReturnsTaxComponent holds the income and
 * deduction inputs, and ReturnsTaxInfo holds the results with their assessment and payment codes.
 * The high-net-worth types carry a minimum-income request, its status reply, and an enumeration
 * record with its unflag approval trail.
 */
using System;

namespace CyveNo.Core.Domain
{
    /// <summary>
    /// Every amount is a decimal defaulting to 0, so an unset deduction counts as none rather than
    /// as missing.
    /// </summary>
    public class ReturnsTaxComponent
    {
        public decimal GrossIncome { get; set; }
        public decimal OtherTaxableIncome { get; set; }
        public int NoOfMonths { get; set; }
        public string TaxFiscalPeriod { get; set; }
        public decimal HealthInsurance { get; set; }
        public decimal HousingFund { get; set; }
        public decimal LifeAssurance { get; set; }
        public decimal Pension { get; set; }
        public decimal Gratuity { get; set; }
        public decimal TaxCredit { get; set; }

    }
    public class ReturnsTaxInfo
    {

        public decimal GrossIncome { get; set; } // Total amount(s)

        public decimal TotalReliefs { get; set; } // Reliefs applicable or due to applicant
        public decimal TotalDeductions { get; set; } // Relevant deductions

        public decimal TaxableIncome { get; set; } // Amount subject to tax calculation

        public decimal TaxCredit { get; set; } // Reduction in tax amount payable

        public decimal TaxPayable { get; set; } // Chargeable tax amount

        public decimal NetPayable { get; set; } // Balance after income remittance after adjusting for withholding taxes

        public string AssessmentNumber { get; set; } // Reference code generated for an assessment

        public string PaymentCode { get; set; } // Reference code generated for tax payment

    }

    public class HighNetWorthTaxInfo
    {
        public string TaxPayerReferenceNumber { get; set; }
        public string ByWho { get; set; }
        public  decimal ProposedMinimumIncome { get; set; }
        public decimal MinimumIncome { get; set; }
        public decimal GrossIncome { get; set; }
        /// <summary>
        /// Both default to 1 when a caller or JSON body does not set them, since property
        /// initialisers run on construction.
        /// </summary>
        public int RequestType { get; set; } = 1;
        public int ProcessType { get; set; } = 1;
    }

    public class HighNetWorthTaxInfoResponse
    {
        public string TaxPayerReferenceNumber { get; set; }

        /// <summary>
        /// Kept as a string rather than a number, so comparisons must use the exact text returned.
        /// </summary>
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    public class HighNetWorthEnumerationDto
    {
        public int HighNetWorthId { get; set; }

        public string TaxPayerReferenceNumber { get; set; }
        public string TaxPayerUtin { get; set; }
        public string TaxPayerName { get; set; }
        public decimal MinimumIncome { get; set; }
        public bool IsValid { get; set; }
        public DateTime DateCreated { get; set; }
        public string CreateBy { get; set; }
        /// <summary>
        /// Nullable here but non-nullable in HighNetWorthTaxInfo, so a missing proposal reads null
        /// here and 0 there.
        /// </summary>
        public decimal? ProposedMinimumIncome { get; set; }

        /// <summary>
        /// All unflag fields are nullable, so a record can carry no unflag data at all.
        /// </summary>
        public bool? UnFlaggedRequest { get; set; }
        public string UnFlaggedRequestBy { get; set; }
        public DateTime? UnFlaggedRequestDate { get; set; }
        public string UnFlaggedRequestApprovedBy { get; set; }
        public DateTime? UnFlaggedRequestApprovedDate { get; set; }
        public bool? IsUnFlaggedApproved { get; set; }
    }
}
