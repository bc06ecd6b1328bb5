/*
 * Carries the year, month, reference number, comments, status and approval flags sent with an
 * annual returns request, along with its BatchId.
 */
namespace CyveNo.Core.Domain.ViewModel
{
    public class AnnualReturnsInputViewModel
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public string ReferenceNumber { get; set; }
        public string Comments { get; set; }
        public bool Status { get; set; }
        public bool IsApproval { get; set; }
        public string BatchId { get; set; }
    }
}
