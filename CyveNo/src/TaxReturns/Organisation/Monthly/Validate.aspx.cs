/*
 * Lists tax agent monthly returns awaiting either validation or approval, chosen by the first
 * friendly-URL segment. Page_Load sets the title from that choice, then passes the merchant code,
 * user info, assessment service URL and the approval flag to client script.
 */
using GalriNo.Extensions;
using System;
using System.Web;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Monthly
{
    public partial class Validate : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = GetTitle;
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("ty", IsApproval);
        }

        protected bool IsApproval
        {
            get
            {
                // Segment 1 is read. If it is missing or blank the result is false; a segment of
                // approve or APPROVE gives true because of the ToUpper comparison.
                var urlExtensions = Request.GetQueryStringValue<string>();
                if (urlExtensions.IsNullOrWhiteSpace())
                {
                    return false;
                }
                return urlExtensions.ToUpper() == "APPROVE";
            }
        }

        protected string GetTitle
        {
            get
            {
                var type = IsApproval ? "Approval" : "Validation";
                var title = $"List of Tax Agent Monthly Returns Awaiting {type}";
                return title;
            }
        }


        protected string UrlExtensions
        {
            get
            {
                var urlExtensions = Request.GetQueryStringValue<string>();
                if (!urlExtensions.IsNullOrWhiteSpace())
                {
                    // Builds a JavaScript concatenation fragment that appends '/segment' to an
                    // expression in the markup, escaped with JavaScriptStringEncode so the value
                    // stays inside the string literal; returns an empty string when there is no
                    // segment.
                    return $@"+ '/{HttpUtility.JavaScriptStringEncode(urlExtensions)}'";
                }
                return "";
            }
        }
    }
}
