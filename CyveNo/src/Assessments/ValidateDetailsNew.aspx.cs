/*
 * A fuller variant of the assessment validation page. On each load it passes merchant code,
 * service-user info, registration and assessment service URLs, payer reference and transaction
 * type to client script. It also passes a return URL and a report page URL, then loads the payer
 * through _entityManager.GetPayer. Query-string value 1 gives the payer reference. Value 2 gives
 * the transaction type, from which the caption, IsApproval and the return URL are derived.
 */
using System;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Assessments
{
    public class ValidateDetailsNew : BasePage
    {
        private Core.Domain.ViewModel.TaxPayerViewModel _payer;

        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();

            LoadPayerInfo();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("pf", GetTaxPayerReferenceNumber);
            ScriptVars.Add("tt", TransType);
            // Approval requests return to the approve list. Every other type returns to the
            // validate list.
            ScriptVars.Add("curl", GalriNo.Web.Utilities.MiWebHelper.ResolveServerUrl(TransType == AssessmentValidationTranStatus.ApprovalAssessment ? Core.PageRedirectionUrl.ApproveAssessments : Core.PageRedirectionUrl.ValidateAssessments));
            // Turned into a full server URL for the tax-returns notice report.
            ScriptVars.Add("rpturl", GalriNo.Web.Utilities.MiWebHelper.ResolveServerUrl(Core.PageRedirectionUrl.ReportTaxReturnsNoticePage));
        }

        protected string GetTaxPayerReferenceNumber
        {
            get
            {
                var prn = Request.GetQueryStringValue<string>(1);
                return prn;
            }
        }

        protected AssessmentValidationTranStatus TransType
        {
            get
            {
                return Request.GetQueryStringValue<AssessmentValidationTranStatus>(2);
            }
        }

        protected string GetCaption
        {
            get
            {
                // Only ValidateAssessAssessment yields "Interview Page". Every other value yields
                // "Authorization Page".
                return TransType == AssessmentValidationTranStatus.ValidateAssessAssessment
                    ? "Interview Page"
                    : "Authorization Page";
            }
        }

        protected bool IsApproval
        {
            get
            {
                return TransType == AssessmentValidationTranStatus.ApprovalAssessment;
            }
        }

        protected void LoadPayerInfo()
        {
            _payer = _entityManager.GetPayer(GetTaxPayerReferenceNumber);
        }

        protected Core.Domain.ViewModel.TaxPayerViewModel GetItem
        {
            // Falls back to an empty model when the payer was not loaded, so markup never binds to
            // null.
            get { return _payer ?? new Core.Domain.ViewModel.TaxPayerViewModel(); }
        }
    }
}
