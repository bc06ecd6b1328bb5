/*
 * The invoice the tax administration service raises for an assessment: the bill (payment
 * reference) number, the remita reference and the last day the bill may be paid.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class GenerateInvoiceResponse
    {
        public string BillNo { get; set; }
        public string RRR { get; set; }
        public DateTime? ValidPaymentDate { get; set; }
    }
}
