/*
 * Two shapes of taxpayer data for tax clearance. TaxPayerInfoDto adds the payment receipt, produce
 * year, income and tax paid figures. TaxPayerInfo instead carries untyped Merchant and
 * TccApplication references. Both are property bags with no logic of their own.
 */
using System;

namespace CyveNo.Core
{
    public class TaxPayerInfoDto
    {
        public String TaxPayerReference { get; set; }
        public String Utin { get; set; }
        public String PayerName { get; set; }
        public String TaxOffice { get; set; }
        /// <summary>
        /// The office code is a 64-bit integer, so it defaults to 0 when unset, while the office
        /// name is a string.
        /// </summary>
        public Int64 TaxOfficeCode { get; set; }
        public String PaymentReceipt { get; set; }
        public int TaxYear { get; set; }
        public int TccProduceTaxYear { get; set; }
        public String AssessDetails { get; set; }
        public String Requestedby { get; set; }
        public String Approvedby { get; set; }
        /// <summary>
        /// DateApproved and ExpiryDate are non-nullable, so an unset date reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DateApproved { get; set; }
        public String TccNo { get; set; }
        public DateTime ExpiryDate { get; set; }
        public String StateCode { get; set; }
        public String Organisation { get; set; }
        public String BusinessClass { get; set; }
        public String Payertype { get; set; }
        public String AgentUtin { get; set; }
        public Decimal? TotalIncome { get; set; }
        public Decimal? TaxPaid { get; set; }


    }

    public class TaxPayerInfo
    {
        public String TaxPayerReference { get; set; }
        public String Utin { get; set; }
        public String PayerName { get; set; }
        public String TaxOffice { get; set; }
        public Int64 TaxOfficeCode { get; set; }
        public int TaxYear { get; set; }
        /// <summary>
        /// Named AccessDetails here but AssessDetails in TaxPayerInfoDto, so the two classes don't
        /// match on this property by name.
        /// </summary>
        public String AccessDetails { get; set; }
        public String Requestedby { get; set; }
        public String Approvedby { get; set; }
        public DateTime DateApproved { get; set; }
        public String TccNo { get; set; }
        public DateTime ExpiryDate { get; set; }
        public String StateCode { get; set; }
        public String Organisation { get; set; }
        public String BusinessClass { get; set; }
        public String Payertype { get; set; }
        public String AgentUtin { get; set; }

        /// <summary>
        /// The merchant record and the certificate application the information was read from.
        /// </summary>
        public object Merchant { get; set; }
        /// <summary>
        /// Typed as object, so callers must cast it to its concrete type before reading any
        /// members.
        /// </summary>
        public object TccApplication { get; set; }
    }
}
