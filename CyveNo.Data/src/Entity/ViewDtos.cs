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
}
