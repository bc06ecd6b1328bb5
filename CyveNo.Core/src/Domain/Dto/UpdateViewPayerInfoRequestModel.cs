namespace CyveNo.Core.Domain.Dto
{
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
