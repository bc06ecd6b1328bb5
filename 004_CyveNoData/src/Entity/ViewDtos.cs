namespace CyveNo.Data.Entity
{
    /// <summary>
    /// A dashboard tile: the count within the user's revenue offices against the merchant's total.
    /// </summary>
    public class DashboardSummaryDto
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public int TotalCount { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>
    /// Contact details and JTB TIN of a payer or agent, by UTIN (PayerType AG, DA or PA).
    /// </summary>
    public class UpdateViewPayerInfoRequestModel
    {
        public string PayerUtin { get; set; }
        public string PayerType { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public string JTBTin { get; set; }
    }
}
