/*
 * Serves the assessment interview and authorization page. Each load first puts values into
 * ScriptVars for client script: the merchant code, service-user info, assessment service URL,
 * payer reference and transaction type, plus a return URL chosen by that type. It then loads the
 * payer through _entityManager.GetPayer. Query-string value 2 sets the mode, and IsApproval,
 * GetCaption and the return URL all derive from it. The markup reads the payer through GetItem and
 * the assessment through MasterAssessment. Both return an empty object rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Assessments
{
    public class ValidateDetails : BasePage
    {
        /// <summary>
        /// Each entry pairs an AssessYearIndexEnum slot (Value) with a year number (Name).
        /// Year1–Year3 look entries up by slot.
        /// </summary>
        private readonly List<NameValue<AssessYearIndexEnum, int>> _yearList = new List<NameValue<AssessYearIndexEnum, int>>();
        private MasterAssessmentDisplayItem _masterAssessmentDisplay;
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
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("pf", GetTaxPayerReferenceNumber);
            ScriptVars.Add("tt", TransType);
            // ApprovalAssessment sends the client back to the approve list. Every other type goes
            // to the validate list.
            ScriptVars.Add("curl", GalriNo.Web.Utilities.MiWebHelper.ResolveServerUrl(TransType == AssessmentValidationTranStatus.ApprovalAssessment ? Core.PageRedirectionUrl.ApproveAssessments : Core.PageRedirectionUrl.ValidateAssessments));
        }

        protected MasterAssessmentDisplayItem MasterAssessment
        {
            // Never null: an empty item stands in until _masterAssessmentDisplay is set.
            get { return _masterAssessmentDisplay ?? new MasterAssessmentDisplayItem(); }
        }

        protected void LoadAssessmentDetails()
        {
        }

        protected string GetTaxPayerReferenceNumber
        {
            get
            {
                // Taken as-is from query-string value 1, with no decoding.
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

        protected int Year1
        {
            get
            {
                // First throws InvalidOperationException if no entry has the Year1 slot. The same
                // holds for Year2 and Year3.
                var nameValue1 = _yearList.First(x => x.Value == AssessYearIndexEnum.Year1);
                return nameValue1.Name;
            }
        }

        protected int Year2
        {
            get
            {
                var nameValue2 = _yearList.First(x => x.Value == AssessYearIndexEnum.Year2);
                return nameValue2.Name;
            }
        }

        protected int Year3
        {
            get
            {
                var nameValue3 = _yearList.First(x => x.Value == AssessYearIndexEnum.Year3);
                return nameValue3.Name;
            }
        }

        protected void GetEditor()
        {
        }

        protected string GetCaption
        {

            get
            {
                // Only ValidateAssessAssessment gives "Interview Page". Every other type, approval
                // included, gives "Authorization Page".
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
            // Runs after the script variables are added, each time the page loads.
            _payer = _entityManager.GetPayer(GetTaxPayerReferenceNumber);
        }

        protected Core.Domain.ViewModel.TaxPayerViewModel GetItem
        {
            // Returns an empty model when no payer was loaded, so markup binding does not hit
            // null.
            get { return _payer ?? new Core.Domain.ViewModel.TaxPayerViewModel(); }
        }
    }
}
