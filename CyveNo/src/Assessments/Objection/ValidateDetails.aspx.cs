/*
 * Renders one assessment objection for validation or approval. Its inputs are positional query
 * values: objection id, payer reference, user id, role and mode. On the first load the entity
 * manager fetches the details with them; the result is bound to the repeater, and its document
 * paths, reference and assessment id go to script. The mode also picks the post-back URL for
 * script and the submit button's caption and column width.
 */
using System;
using System.Web.UI.WebControls;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

using Core = CyveNo.Core;
using GalriNo.Extensions;
using GalriNo.Web.Utilities;

namespace CyveNo.Assessments.Objection
{
    public partial class ValidateDetails : BasePage
    {
        /// <summary>
        /// Set only by LoadObjectionDetails; it stays null on postbacks and when no details are
        /// found.
        /// </summary>
        private AssessmentObjectionDetailsViewModel _assessmentObjectionDetails;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, so the common script variables exist on postbacks too; the
            // detail variables are added on the first load only.
            InitialiseServerVariables();

            if (!IsPostBack)
            {
                LoadObjectionDetails();
            }
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("vurl", MiWebHelper.ResolveServerUrl(IsApproval
                                                    ? Core.PageRedirectionUrl.ApproveAssessmentObjection
                                                    : Core.PageRedirectionUrl.ValidateAssessmentObjection));
            ScriptVars.Add("prn", GetPayerReferenceNumber);
            ScriptVars.Add("ty", IsApproval);
            ScriptVars.Add("oid", ObjectionId);
            ScriptVars.Add("gur", GetUserRole);
        }

        protected bool IsApproval
        {
            get
            {
                // The mode is the fifth query value: "approve" in any letter case means approval,
                // while a missing value or other text means validation.
                var requestType = Request.GetQueryStringValue<string>(5);
                if (requestType.IsNullOrWhiteSpace())
                {
                    return false;
                }
                return requestType.ToUpper() == "APPROVE";
            }
        }

        /// <summary>
        /// Query values by position: 1 is the objection id, 2 the payer reference, 3 the user id, 4
        /// the role and 5 the mode.
        /// </summary>
        protected string GetPayerReferenceNumber
        {
            get { return Request.GetQueryStringValue<string>(2); }
        }

        protected int ObjectionId
        {
            get { return Request.GetQueryStringValue<int>(1); }
        }

        protected long GetUserId
        {
            get { return Request.GetQueryStringValue<long>(3); }
        }

        protected int GetUserRole
        {
            get { return Request.GetQueryStringValue<int>(4); }
        }

        protected AssessmentObjectionDetailsViewModel GetItem
        {
            // Never null: before loading, on postbacks and when nothing was found, markup gets an
            // empty model.
            get { return _assessmentObjectionDetails ?? new AssessmentObjectionDetailsViewModel(); }
        }

        protected void LoadObjectionDetails()
        {
            _assessmentObjectionDetails = _entityManager.GetAssessmentObjectionValidateDetails(ObjectionId, GetPayerReferenceNumber, GetUserId, IsApproval);
            
            // Without details the repeater stays unbound, and the "dp", "orn" and "aid" script
            // variables are never emitted.
            if (_assessmentObjectionDetails == null)
            {
                return;
            }

            //bind objection details
            rptObjectionDetails.DataSource = _assessmentObjectionDetails.ObjectionDetails;
            rptObjectionDetails.DataBind();

            ScriptVars.Add("dp", _assessmentObjectionDetails.DocumentPaths);
            ScriptVars.Add("orn", _assessmentObjectionDetails.ObjectionRefNo);
            ScriptVars.Add("aid", _assessmentObjectionDetails.AssessmentId);
        }

        protected string GetSubmitClass
        {
            get
            {
                // Validation gives the submit a full-width column; approval gives it a half-width
                // column.
                if (!IsApproval)
                {
                    return "col-md-12";
                }
                return "col-md-6";
            }
        }

        protected string GetSubmitCaption
        {
            get { return IsApproval ? "Approve" : "Submit"; }
        }

    }
}
