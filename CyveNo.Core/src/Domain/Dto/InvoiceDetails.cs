/*
 * Shapes invoice data: line items with a revenue code, amount, optional arrears and narration,
 * requests to generate an invoice number and to email an invoice, and the invoice number returned
 * for each item.
 */
using System.ComponentModel.DataAnnotations;

namespace CyveNo.Core.Domain.Dto
{
    public class InvoiceDetails
    {
        /// <summary>
        /// DataAnnotations validation fails when RevenueCode is null and, by default, when it is
        /// empty or whitespace.
        /// </summary>
        [Required]
        public string RevenueCode { get; set; }
        /// <summary>
        /// Because the amount is a non-nullable decimal it is never null, so Required is satisfied
        /// by any value, including 0.
        /// </summary>
        [Required]
        public decimal ItemAmount { get; set; }
        public decimal? ItemArrears { get; set; }
        public string Narration { get; set; }
    }

    public class GenerateInvoiceNoRequest
    {
        public string PayerId { get; set; }
        public string PayerName { get; set; }
        public string PayerEmail { get; set; }
        public string Telephone { get; set; }
        public string PaymentPeriod { get; set; }
        public string Address { get; set; }
        public decimal TotalAmount { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }

    public class SendInvoiceAsMailRequest
    {
        public string InvoiceNo { get; set; }
        public string EmailAddress { get; set; }
    }

    public class InvoiceDetailsResponse
    {
        public string RevenueCode { get; set; }
        public decimal? ItemAmount { get; set; }
        public string ItemInvoiceNo { get; set; }
    }
}
