/*
 * Defines a payment notification exchange. A request carries a merchant code and payment rows, and
 * the reply returns a status flag and message for each payment reference.
 * TccPaymentFromCollectionMsg wraps payment rows with an error code, status flag, code and
 * message.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class PaymentNotificationRequest
    {
        public string MerchantCode { get; set; }
        public List<CollectionReportDto> Payments { get; set; }
    }

    public class TccPaymentFromCollectionMsg
    {
        public int ErrorCodeEnum { get; set; }
        /// <summary>
        /// This is typed as object, so its runtime type depends on whatever the sender supplied.
        /// </summary>
        public object PaymentRefNumber { get; set; }
        public bool Status { get; set; }
        public List<CollectionReportDto> ResponseObject { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    public class PaymentNotificationReponse
    {
        public string MerchantCode { get; set; }
        public List<CollectionReportResponseDto> Payments { get; set; }
    }

    public class CollectionReportResponseDto
    {
        public string PaymentRefNumber { get; set; }
        public bool Status { get; set; }
        public string StatusMessage { get; set; }
    }
}
