/*
 * Tax clearance certificate for a payer: merchant, certificate number, period, names, address,
 * revenue office, issue and expiry dates, approval details and a list of TccInfo entries, with
 * derived members for a year list, employment, a URL-safe lookup key and expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyveNo.Core.Domain.Dto
{
    public class TccDto
    {
        /// <summary>
        /// Starts TccInfos empty so GetYearList works; assigning null later makes that getter
        /// throw.
        /// </summary>
        public TccDto()
        {
            TccInfos = new List<TccInfo>();
        }
        public string MerchantCode { get; set; }
        public string TccNo { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodId { get; set; }
        public int TaxYear { get; set; }
        public string Utin { get; set; }
        public string JtbUtin { get; set; }
        public string CourtesyTitle { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        public string Othernames { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string BusinessName { get; set; }
        public long RevenueOfficeId { get; set; }
        public string ProcessingStation { get; set; }
        public string IncomeSource { get; set; }
        public DateTime IssuedDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool? IsApproved { get; set; }
        public string CreatedBy { get; set; }
        public int PayerType { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public IEnumerable<TccInfo> TccInfos { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public string ApprovedComments { get; set; }
        /// <summary>
        /// Sorts the entries by Year ascending, turns each year into text and hands the list to
        /// ToHumanize.
        /// </summary>
        public string GetYearList
        {
            get
            {
                return TccInfos.OrderBy(x => x.Year).Select(x => x.Year.ToString()).ToList().ToHumanize();
            }
        }
        public bool IsEmployed
        {
            get
            {
                // Any non-null agent reference counts as employed.
                return TaxAgentReferenceNumber != null;
            }
        }
        public string ItemKey
        {
            get
            {
                char[] trimChars = { '=' };
                // Base64 of "MerchantCode>TccNo>TaxPayerReferenceNumber" with padding trimmed and
                // + and / swapped for - and _; "A>B>C" encodes to "QT5CPkM=" and becomes
                // "QT5CPkM". Null parts become empty text, and unlike TaxCertificateDto nothing is
                // trimmed first.
                var rawKey = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this.MerchantCode}>{this.TccNo}>{this.TaxPayerReferenceNumber}"))
                    .TrimEnd(trimChars)
                    .Replace('+', '-').Replace('/', '_');

                return rawKey;
            }
        }
        /// <summary>
        /// Expired once the expiry's year is before today's local year; month and day play no part.
        /// </summary>
        public bool IsExpired => ExpiryDate.Year < DateTime.Today.Year;
    }

}
