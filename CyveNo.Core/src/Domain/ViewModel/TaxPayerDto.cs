/*
 * A taxpayer as the registration service sends it: identity, names, contact, occupation,
 * revenue office and a flat address.
 */
namespace CyveNo.Core.Domain.ViewModel
{
    public class TaxPayerDto
    {
        public long TaxPayerId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerUtin { get; set; }
        /// <summary>
        /// PayerName is held apart from the name parts below, and nothing in this class builds it
        /// from them.
        /// </summary>
        public string PayerName { get; set; }
        public string CourtesyTitle { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Othernames { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public string Occupation { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// RevenueOfficeId is null when the payer has no revenue office, and IsActive reads false
        /// unless it is set.
        /// </summary>
        public long? RevenueOfficeId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// The address is flat here, with the same fields as AddressDto except AddressId and
        /// HouseNo.
        /// </summary>
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public int? LgaId { get; set; }
        public string LgaName { get; set; }
        public string StateName { get; set; }
    }
}
