/*
 * Renders the list of tax agent annual returns awaiting validation, or awaiting approval when the
 * first query value says approve. Page_Load sets the title and then publishes the merchant code,
 * service user info, assessment service URL and mode flag to client script through ScriptVars.
 */
using System;
using System.Web;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Annual
{
    public class Validate : BasePage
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
                var flag = Request.GetQueryStringValue<string>(1);
                if (flag.IsNullOrWhiteSpace())
                {
                    return false;
                }
                // Because the value is upper-cased first, "approve" and "Approve" both select
                // approval, and any other non-blank value means validation.
                return flag.ToUpper() == "APPROVE";
            }
        }

        protected string GetTitle
        {
            get
            {
                string title = $"List of Tax Agent Annual Returns Awaiting {(IsApproval ? "Approval" : "Validation")}";
                return title;
            }
        }

        protected string UrlExtensions
        {
            get
            {
                var flag = Request.GetQueryStringValue<string>(1);
                if (!flag.IsNullOrWhiteSpace())
                {
                    // Returns a script fragment such as + '/approve' that the client code appends
                    // to a URL. JavaScriptStringEncode escapes quotes so the value stays inside
                    // the single-quoted literal.
                    return $"+ '/{HttpUtility.JavaScriptStringEncode(flag)}'";
                }
                return "";
            }
        }
    }
}
