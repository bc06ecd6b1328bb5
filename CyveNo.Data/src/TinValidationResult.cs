namespace CyveNo.Data
{
    /// <summary>Answer of the Joint Tax Board TIN check for a payer: data.status is "VERIFIED" when the TIN and the names agree.</summary>
    public class TinValidationResult
    {
        public TinValidationData data { get; set; }
    }

    public class TinValidationData
    {
        public string tin { get; set; }
        public string status { get; set; }
        public string message { get; set; }
    }
}
