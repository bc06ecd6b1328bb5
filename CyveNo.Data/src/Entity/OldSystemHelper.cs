/*
 * The older CyveNo's bulk intake of approved certificates' payer details (EntityManager.TaxCertificates, the *Previous senders):
 * the request shapes and their submission to the older system's service (RemoteCyveNoServiceBaseUrl).
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;

namespace CyveNo.Data.Entity
{
    /// <summary>
    /// Payer details with both the whole TaxPayerName and its parts (Surname, FirstName,
    /// OtherNames), in PascalCase, unlike the lower-case request shape below.
    /// </summary>
    public class TaxPayerInfoDataDto
    {
        public string UTIN { get; set; }
        public string RCN { get; set; }
        public string TIN { get; set; }
        public string TAN { get; set; }
        public string TaxPayerType { get; set; }
        public string TaxPayerCategory { get; set; }
        public string Title { get; set; }
        public string Designation { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherNames { get; set; }
        public string Position { get; set; }
        public string Salutation { get; set; }
        public string Location { get; set; }
        public string City { get; set; }
        public string RefNo { get; set; }
        public string TaxPayerName { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string State { get; set; }
    }

    /// <summary>
    /// One payer as the older system's intake receives it. PostAsJsonAsync's default JSON formatter
    /// keeps member names as written, so these lower-case names are the field names on the wire;
    /// renaming one changes the request.
    /// </summary>
    public class TaxPayerInfoReq
    {
        public string utin { get; set; }
        public string rcn { get; set; }
        public string tin { get; set; }
        public string tan { get; set; }
        public string designation { get; set; }
        public string position { get; set; }
        public string taxPayerType { get; set; }
        public string taxPayerCategory { get; set; }
        public string courtesyTitle { get; set; }
        public string salutation { get; set; }
        public string lastname { get; set; }
        public string firstname { get; set; }
        public string othernames { get; set; }
        public string fullName { get; set; }
        public string state { get; set; }
        public string location { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string phoneNumber { get; set; }
        public string emailAddress { get; set; }
        public string refNo { get; set; }
    }

    public class TaxReq
    {
        /// <summary>
        /// The whole batch goes in one request under this array; an empty array still makes a
        /// request.
        /// </summary>
        public TaxPayerInfoReq[] taxPayerInfoList { get; set; }
    }

    public static class OldSystemHelper
    {
        /// <summary>Posts the payers as JSON to the older system's certificate intake and returns its answer.</summary>
        public static ResponseData<List<TaxPayerInfo>> SubmitTaxAssessmentAPIJson(HttpClient client, TaxReq request)
        {
            // The client passed in is disposed here, so it must not be used again. The Client
            // property builds a new HttpClient on each read, so each submission gets its own.
            using (client)
            {
                var result = client.PostAsJsonAsync("api/collection/payment/PostTCCInfoList/", request).Result;
                // A non-success status throws HttpRequestException here, so the caller gets an
                // exception rather than a failed ResponseData.
                result.EnsureSuccessStatusCode();
                // The body is read as the service's ResponseData of payer records, again blocking
                // until it is read.
                return result.Content.ReadAsAsync<ResponseData<List<TaxPayerInfo>>>().Result;
            }
        }
    }

    public partial class EntityManager
    {
        /// <summary>A client of the older CyveNo's service (RemoteCyveNoServiceBaseUrl of this merchant).</summary>
        private HttpClient Client => new HttpClient
        {
            BaseAddress = new Uri(GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RemoteCyveNoServiceBaseUrl).EnsureEndsWith('/'))
        };
    }
}
