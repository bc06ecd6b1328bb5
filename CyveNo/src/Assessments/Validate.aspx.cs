/*
 * Lists assessments for validation or authorization. The first query value picks the transaction
 * type, which is sent to script as "tt" and sets the page title. The merchant code, service user
 * info and assessment service URL are passed to script as well.
 */
using System;
using GalriNo.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Assessments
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
            ScriptVars.Add("tt", GetTransactionType);
        }

        protected AssessmentValidationTranStatus GetTransactionType
        {
            get
            {
                var requestType = Request.GetQueryStringValue<string>(1);
                // Only "approve", in any letter case, selects approval; a missing value, a blank
                // value or any other text falls back to validation.
                if (requestType.IsNotNullOrWhiteSpace() && requestType.ToLower() == "approve")
                {
                    return AssessmentValidationTranStatus.ApprovalAssessment;
                }
                return AssessmentValidationTranStatus.ValidateAssessAssessment;
            }
        }

        protected string GetTitleCaption
        {
            get
            {
                var transactionType = GetTransactionType;
                if (transactionType == AssessmentValidationTranStatus.ApprovalAssessment)
                {
                    return "Authorization";
                }
                return "Validation";
            }
        }
    }
}
