/*
 * Renders the objection list in validation or approval mode. The mode comes from the first query
 * value and is sent to script as "ty", together with the merchant code, service user info and the
 * assessment service URL. The role, URL suffix and details-page URL are all derived from that same
 * mode.
 */
using System;
using GalriNo.Extensions;
using CyveNo.Web;
using CyveNo.Utils;

using Core = CyveNo.Core;

namespace CyveNo.Assessments.Objection
{
    public class Validate : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("ty", IsApproval);
        }

        protected bool IsApproval
        {
            get
            {
                // "approve" in any letter case means approval; a missing value, a blank value or
                // any other text means validation.
                var requestType = Request.GetQueryStringValue<string>(1);
                if (requestType.IsNullOrWhiteSpace())
                {
                    return false;
                }
                return requestType.ToUpper() == "APPROVE";
            }
        }

        protected int GetAppUserRole
        {
            get
            {
                // Returns the numeric value of the role enum that matches the current mode.
                var appUserRole = IsApproval ? Core.Domain.AppUserRoleEnum.Approval : Core.Domain.AppUserRoleEnum.Validation;
                return (int)appUserRole;
            }
        }

        protected string GetTransTypeString
        {
            get 
            {
                if (!IsApproval)
                {
                    return string.Empty;
                }
                return "/Approve";
            }
        }

        protected string GetUrl
        {
            get
            {
                // Whichever details page is chosen, the resolved URL ends in '/', so path segments
                // can be appended without adding one.
                return ResolveUrl(IsApproval
                    ? Core.PageRedirectionUrl.ApproveAssessmentObjectionDetails
                    : Core.PageRedirectionUrl.ValidateAssessmentObjectionDetails).EnsureEndsWith('/');
            }
        }
    }
}
