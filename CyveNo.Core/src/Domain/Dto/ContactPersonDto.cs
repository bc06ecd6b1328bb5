/*
 * One contact person of a tax agent, as the ContactPerson record holds it.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class ContactPersonDto
    {
        public long ContactId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string ContactName { get; set; }
        public string Designation { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
    }
}
