/*
 * Tax certificate record: ids, payer names and address, period and year, issue and expiry dates,
 * approval and deletion flags, signatory, income and tax as text, receipt and agent, plus a
 * composed name and a lookup key.
 */
using System;
using System.Text;

namespace CyveNo.Core.Domain.Dto
{
	public class TaxCertificateDto
	{

		public string MerchantCode { get; set; }
		public long TccId { get; set; }
		public int? MerchantId { get; set; }
		public string TccNo { get; set; }
		public string PayerName { get; set; }
		public string TaxPayerReferenceNumber { get; set; }
		public int? PeriodID { get; set; }
		public int? TaxYear { get; set; }
		public string Utin { get; set; }
		public string CourtesyTitle { get; set; }

		/// <summary>
		/// Joins Lastname, Firstname and Othernames with spaces and trims the ends; null parts
		/// become empty, so a missing Othernames leaves no trailing space, but a missing Firstname
		/// leaves two spaces in the middle.
		/// </summary>
		public string PayerNames
		{
			get
			{
				return $"{Lastname} {Firstname} {Othernames}".Trim();
			}
		}
		public string Name { get; set; }

		public string Lastname { get; set; }
		public string Firstname { get; set; }
		public string Othernames { get; set; }
		public string Address { get; set; }
		public string BusinessName { get; set; }
		public long? RevenueOfficeId { get; set; }
		public string ProcessingStation { get; set; }
		public string IncomeSource { get; set; }
		public DateTime? IssuedDate { get; set; }
		public DateTime? ExpiryDate { get; set; }
		public string CreatedBy { get; set; }
		public DateTime? CreatedDate { get; set; }
		public bool? IsApproved { get; set; }
		public bool? IsDeleted { get; set; }
		public int? SignatoryId { get; set; }
		public bool? IsDownloadToOldCyveNo { get; set; }
		public string Email { get; set; }
		public string Income { get; set; }
		public string Tax { get; set; }
		public string ReceiptNo { get; set; }
		public string TaxAgentName { get; set; }
		public string TaxAgentReferenceNumber { get; set; }
		public string Id { get; set; }
		public string PayerUtin { get; set; }
		public string TaxPayerReferenceNo { get; set; }
		public string TaxAgentPayerId { get; set; }
		public string TaxAgentUtin { get; set; }
		public string Description { get; set; }
		public string AssessmentNumber { get; set; }
		public DateTime? IssueDate { get; set; }
		public string Payer { get; set; }
		public string ProxyRefId { get; set; }
		public string ItemKey
		{
			get
			{
				char[] trimChars = { '=' };
				// Builds the same key as TccDto.ItemKey, but each part is trimmed first, so a null
				// MerchantCode, TccNo or TaxPayerReferenceNumber throws NullReferenceException.
				var rawKey = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this.MerchantCode.Trim()}>{this.TccNo.Trim()}>{this.TaxPayerReferenceNumber.Trim()}"))
					.TrimEnd(trimChars)
					.Replace('+', '-').Replace('/', '_');

				return rawKey;
			}
		}
	}

}
