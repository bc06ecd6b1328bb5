/*
 * Record of a payment normalisation reversal for one payer: receipt, amount, amount used and
 * balance as separate values, the Tcc reversal year, and who created it and when.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
	public class PaymentNormalisationReversalDto
	{
		public string TaxPayerReferenceNumber { get; set; }
		public int MerchantId { get; set; }
		public string PayerUtin { get; set; }
		public decimal Amount { get; set; }
		public decimal AmountUsed { get; set; }
		public decimal Balance { get; set; }
		public string ReceiptNo { get; set; }
		public string Remarks { get; set; }
		public int TccReversalYear { get; set; }
		public DateTime CreatedDate { get; set; }
		public string CreatedBy { get; set; }
	}
}
