// The TCC reversal panel of TaxClearance/Reversal/ValidateNullifyTaxCertificate: a table of the reversal requests
// awaiting the signed-in officer (validation, or approval when IsApproval) and a form posting the decision on one
// to the TCC API. The page sets IsApproval, MerchantCode and ServiceUser when it data-binds the control.
using System.Web.UI;
using Newtonsoft.Json;
using CyveNo.Core;

namespace CyveNo.TaxClearance.Reversal
{
    public class TccReversal : UserControl
    {
        public bool IsApproval { get; set; }

        public string MerchantCode { get; set; }

        public object ServiceUser { get; set; }

        protected string TccServiceUrl => ResolveUrl(PageRedirectionUrl.TaxClearanceServiceUrl);

        protected string UserRole => IsApproval ? "Approver" : "PostingOfficer";

        protected string ToJson(object value) =>
            JsonConvert.SerializeObject(value, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
    }
}
