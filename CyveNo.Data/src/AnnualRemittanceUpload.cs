/*
 * One remittance that a tax agent uploaded for a year and period: the amount, the receipt number
 * and date, the period by id and by name, and who created it and when.
 */
using System;

namespace CyveNo.Data
{
    public partial class AnnualRemittanceUpload
    {
        public long AnnualRemittanceUploadId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int Year { get; set; }
        public decimal Amount { get; set; }
        public string ReceiptNo { get; set; }
        public System.DateTime ReceiptDate { get; set; }
        public string Period { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
    }
}
