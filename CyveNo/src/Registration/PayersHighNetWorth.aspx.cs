/*
 * Prepares the flagged high-net-worth taxpayer list page for its client script. Page_Load sets a
 * default caption, then passes the merchant code, user info and registration service URL through
 * ScriptVars before reading the query string.
 */
using System;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;
using System.Collections.Generic;
using static CyveNo.Global.Configs;

namespace CyveNo.Registration
{
    public class HighNetWorth : BasePage
    {
        public string PageCaption {get; set;}

        protected bool CanApprove => GetUserSettings.UserType.IsIn(UserType.HQStaff);

        protected bool IsAuthorizer => GetUserSettings.UserType.IsIn(UserType.HQStaff);
        
        protected void Page_Load(object sender, EventArgs e)
        {
            PageCaption = "List of Flagged HighNetworh TaxPayers";
            InitialiseServerVariables();

        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("rurl", ResolveUrl(PageRedirectionUrl.RegistrationServiceUrl));
            ManageQueryStrings();
        }

        private void ManageQueryStrings()
        {
            var mode = Request.GetQueryStringValue<string>(1);
            if (string.IsNullOrWhiteSpace(mode)) return;

            // The match ignores case, so "IA" works too. In this mode the caption switches to the
            // general active or inactive wording and no longer mentions high net worth.
            if (mode.ToLower() == "ia")
            {
                var ia = Request.GetQueryStringValue<int>(2);
                ScriptVars.Add("ia", ia);
                // ia of 1 gives "Active"; any other value, such as 0, gives "Inactive".
                PageCaption = $"List of {(ia == 1 ? "Active" : "Inactive")} TaxPayers";
            }
        }
    }
}
