/*
 * Holds the data printed on a tax clearance certificate download: payer identity, address,
 * certificate number, tax year and validity dates. Photograph holds a path, and PhotographBytes
 * resolves it through CyveNoCoreHelper.GetAppMapPath and reads the file.
 */
using System;
using System.IO;
using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class DownloadTCCInfo
    {
        public string PayerUtin { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }

        public string Othernames { get; set; }

        public string TaxPayerReferenceNumber { get; set; }

        public string HouseNo { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string Address { get; set; }
        public string Photograph { get; set; }

        public string Signature { get; set; }

        public string ProcessingStation { get; set; }
        public string TccNo { get; set; }
        public string BusinessName { get; set; }
        public long TaxYear { get; set; }
        public DateTime IssuedDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string MerchantCode { get; set; }


        /// <summary>
        /// Returns null when the path is blank or the file does not exist. Each get reads the file
        /// from disk again, and errors while reading it propagate to the caller.
        /// </summary>
        public byte[] PhotographBytes
        {
            get
            {

                if (Photograph.IsNullOrWhiteSpace()) return null;
                var photographPath = CyveNoCoreHelper.GetAppMapPath(Photograph);
                if (!File.Exists(photographPath)) return null;
                return File.ReadAllBytes(photographPath);
            }
        }
        
    }

    class EnumDomain
    {
       
    }
}
