/*
 * Flat registration record of one individual taxpayer: reference number, Utin and JtbTin, names,
 * birth date, three phone numbers and email, occupation, address with LGA, state and country
 * fields, gender and marital status as id-plus-text pairs, channel and merchant codes, revenue
 * office, registration mode, active flag, and a photograph held as raw bytes.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class RegistrationPullResponse
    {
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerUtin { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public DateTime? DateofBirth { get; set; }
        public string PhoneNo { get; set; }
        public string PhoneNo2 { get; set; }
        public string PhoneNo3 { get; set; }
        public string Email { get; set; }
        public string Occupation { get; set; }
        public DateTime? DateCreated { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        /// <summary>
        /// These ids are nullable, unlike PayerDto's GenderId and MaritalStatusId, so mapping
        /// between the two needs a default for null.
        /// </summary>
        public int? LgaID { get; set; }
        public string LgaName { get; set; }
        public int? GenderId { get; set; }
        public string GenderType { get; set; }
        public int? MaritalStatusId { get; set; }
        public string MaritalStatusType { get; set; }
        /// <summary>
        /// System.Text.Json writes a byte array as a base64 string, so a large photograph enlarges
        /// every serialized record.
        /// </summary>
        public byte[] Photograph { get; set; }
        public string ContentType { get; set; }
        public string FileName { get; set; }
        public string Signature { get; set; }
        public string CourtesyTitle { get; set; }
        public string CountryCode { get; set; }
        public string Capital { get; set; }
        public string CountryName { get; set; }
        public string ChannelCode { get; set; }
        
        public string ChannelName { get; set; }
        public string StateID { get; set; }
        public string StateName { get; set; }
        public string StateCode { get; set; }
        
        public string MerchantCode { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string JtbTin { get; set; }
        public string PhotographFileName { get; set; }
        public string RegMode { get; set; }
        public bool IsActive { get; set; }
    }
}
