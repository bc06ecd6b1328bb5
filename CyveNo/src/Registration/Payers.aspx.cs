/*
 * Prepares the registered-taxpayer list page for its client script. Page_Load sets a default
 * caption, then adds the merchant code, payer types, user info and registration service URL to
 * ScriptVars, and reads the query string last. If the first query value is "ia", the page adds an
 * "ia" value and replaces the caption, so the default must be set first.
 */
using System;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;
using static CyveNo.Global.Configs;

namespace CyveNo.Registration
{
    public class Payers : BasePage
    {
        public string PageCaption {get; set;}
        public static string NewRegistration = Global.Configs.NewRegistration;
        protected bool CanRegister => GetUserSettings.UserType.IsIn(UserType.CTCManager, UserType.SystemOwner);
    
        protected void Page_Load(object sender, EventArgs e)
        {
            PageCaption = "List of Registered TaxPayers";
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("pt", _entityManager.GetTaxPayerTypes());
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("rurl", ResolveUrl(PageRedirectionUrl.RegistrationServiceUrl));
            ManageQueryStrings();
        }

        private void ManageQueryStrings()
        {
            var mode = Request.GetQueryStringValue<string>(1);
            if (string.IsNullOrWhiteSpace(mode)) return;

            if (mode.ToLower() == "ia")
            {
                var ia = Request.GetQueryStringValue<int>(2);
                ScriptVars.Add("ia", ia);
                // Any value other than 1 gives the Inactive caption, so 0 yields "List of Inactive
                // TaxPayers".
                PageCaption = $"List of {(ia == 1 ? "Active" : "Inactive")} TaxPayers";
            }
        }
    }
}
