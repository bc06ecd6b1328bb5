/*
 * Describes one payment row from the collection report.
 */
using System;


namespace CyveNo.Core.Domain.Dto
{
    public class CollectionReportDto
    {
        public string PaymentRefNumber { get; set; }
        public DateTime PaymentDate { get; set; }
       /// <summary>
       /// This read-only alias of PayerId always returns whatever PayerId holds and cannot be set
       /// on its own.
       /// </summary>
       public string PayerReferenceNumber => PayerId;

       public string PayerName { get; set; }
       public string PayerId { get; set; }
       public string ReceiptNo { get; set; }
       public decimal Amount { get; set; }
       public string RevenueCode { get; set; }
       public string RevenueName { get; set; }
    }
}
