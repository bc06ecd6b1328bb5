/*
 * Lists all assessments. On each load it passes the merchant code, service-user info, assessment
 * year list, assessment service URL and the id of last calendar year's assessment to client
 * script.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

using GalriNo.Extensions;

namespace CyveNo.Assessments
{
    public class ViewAll : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            var assessmentYears = _entityManager.GetAssessmentYears(false);
            // First throws when no year entry is named current year minus one.
            var assessmentId = assessmentYears.First(x => x.Name == DateTime.Today.Year - 1).Value;

            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("yrSr", assessmentYears);
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("id", assessmentId);

        }

        protected string PageCaption { get; set; }
        protected bool IsIndividual { get; set; }
    }
}
