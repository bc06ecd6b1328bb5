/*
 * One ledger line of a taxpayer's account history: reference, narration, optional credit or debit,
 * balance, transaction type, remarks, merchant and creation audit.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
	public class TaxHistoryAccountDetails
	{
		/// <summary>
		/// Credit and Debit are nullable while Balance is not, so a line with neither amount still
		/// reports a balance; nothing here computes Balance from them.
		/// </summary>
		public Int64 LedgerId { get; set; }
		/// <summary>
		/// TaxPayerReferenceNumber
		/// </summary>
		public string TaxPayerReferenceNumber { get; set; }
		/// <summary>
		/// ReferenceNo
		/// </summary>
		public string ReferenceNo { get; set; }
		/// <summary>
		/// Narration
		/// </summary>
		public string Narration { get; set; }
		/// <summary>
		/// Credit
		/// </summary>
		public decimal? Credit { get; set; }
		/// <summary>
		/// Debit
		/// </summary>
		public decimal? Debit { get; set; }
		/// <summary>
		/// Balance
		/// </summary>
		public decimal Balance { get; set; }
		/// <summary>
		/// LedgerTransTypeId
		/// </summary>
		public int LedgerTransTypeId { get; set; }
		/// <summary>
		/// Remarks
		/// </summary>
		public string Remarks { get; set; }
		/// <summary>
		/// MerchantId
		/// </summary>
		public int MerchantId { get; set; }
		/// <summary>
		/// CreatedDate
		/// </summary>
		public DateTime CreatedDate { get; set; }
		/// <summary>
		/// CreatedBy
		/// </summary>
		public string CreatedBy { get; set; }
	}
}
