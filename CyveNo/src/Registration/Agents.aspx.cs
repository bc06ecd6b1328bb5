/*
 * Sets up the tax agent listing page by giving it a caption and passing the merchant code, service
 * user info and resolved registration service URL to page script through ScriptVars. An "ia" value
 * in the first query string slot also adds a state value and narrows the caption.
 */
using System;
using GalriNo.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Utils;

namespace CyveNo.Registration
{
    public partial class Agents : CyveNo.Web.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            PageCaption = "List of Registered TaxAgents";
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));
            ManageQueryStrings();
        }

        private void ManageQueryStrings()
        {
            var requestType = Request.GetQueryStringValue<string>(1);
            if (string.IsNullOrWhiteSpace(requestType))
                return;

            // The match ignores letter case, so "IA" also counts. Any other non-blank value keeps
            // the default caption.
            if (requestType.ToLower() == "ia")
            {
                var state = Request.GetQueryStringValue<int>(2);
                ScriptVars.Add("ia", state);

                // Only a state of exactly 1 gives Active. A state of 0, 2 or any other number
                // gives Inactive.
                PageCaption = $"List of {(state == 1 ? "Active" : "Inactive")} TaxAgents";
            }
        }

        public string PageCaption { get; set; }

        /// <summary>
        /// True only for Maintainer and TaxConsultant user types.
        /// </summary>
        protected bool CanRegister => GetUserSettings.UserType.IsIn(UserType.Maintainer, UserType.TaxConsultant);
    }
}
