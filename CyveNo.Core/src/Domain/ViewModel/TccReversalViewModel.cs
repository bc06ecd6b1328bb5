/*
 * Holds one tax clearance reversal record and derives a URL-safe key from the fields that identify
 * it.
 */
using System;
using System.Text;

namespace CyveNo.Core.Domain.ViewModel
{
    public class TccReversalViewModel
    {
        public long TccReversalId { get; set; }
        public int MerchantId { get; set; }
        public string MerchantCode { get; set; }
        public string TccNo { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerName { get; set; }
        public string PayerUtin { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Joins MerchantCode, TccNo and TaxPayerReferenceNumber with '&gt;', Base64-encodes the
        /// UTF-8 bytes, drops the '=' padding and replaces '+' and '/' with '-' and '_', so the key
        /// can sit in a URL; a null part becomes an empty segment.
        /// </summary>
        public string ItemKey => Convert.ToBase64String(Encoding.UTF8.GetBytes($"{MerchantCode}>{TccNo}>{TaxPayerReferenceNumber}")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
