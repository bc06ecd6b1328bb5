/*
 * Describes certificate approval data: an approval view that extends the certificate with a
 * photograph, its application and per-approver details; reversal details that add a maker flag and
 * user role; request and response shapes for a QR image; and the signatory shown on a certificate.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class TccApprovalDto: TccDto
    {
        public string Photograph { get; set; }
        public TccApplicationDto TccApplication { get; set; }
        public IEnumerable<TccApprovalDetails>TccApprovalDetails { get; set; }
    }
    public class TccApprovalDetails
    {
        public string TccNo { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string ApprovalComments { get; set; } 
        /// <summary>
        /// Nullable, so a record can hold true, false or no recorded outcome.
        /// </summary>
        public bool? ApprovalStatus { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public long UserId { get; set; }
    }

    public class TccReversalApprovalDetails : TccApprovalDetails
    {
        public bool IsMaker { get; set; }
        public AppUserRoleEnum AppUserRoleEnum { get; set; }
    }

    /// <summary>
    /// Result of a QR-code request: success flag, message, error list and image data, which comes
    /// as either a URL or a base64 string.
    /// </summary>
    public class BarcodeResponse
    {
        public bool succeeded { get; set; }
        public string message { get; set; }
        public List<string> errors { get; set; }
        public BarcodeResponseData data { get; set; }
    }

    public class BarcodeResponseData
    {
        public string qrImageUrl { get; set; }
        public string base64QrImage { get; set; }
    }

    public class BarCodeRequest
    {
        public string rawString { get; set; }
    }
    public class TccSignatory
	{
		public int SignatoryId { get; set; }
		public string SignatoryName { get; set; }
		public string SignatoryCaption { get; set; }
		public string SignatureUrl { get; set; }
		public string TccNo { get; set; }
		public string TaxPayerReferenceNumber { get; set; }
		public string QrCodeUrl { get; set; }

    }
}
