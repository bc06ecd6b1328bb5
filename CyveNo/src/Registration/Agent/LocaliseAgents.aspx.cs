/*
 * Sets the caption and ScriptVars values for the page listing registered businesses. These are the
 * merchant code, service user info, registration and export service URLs, and the revenue offices
 * limited to the user's own and sorted by name. CanRegister holds only for Admin and TssAdmin
 * users.
 */
using System;
using System.Linq;
using GalriNo.Extensions;
using CyveNo.Core.Domain;

namespace CyveNo.Registration.Agent
{
    public class LocaliseAgents :CyveNo.Web.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            PageCaption = "List of Registered Businesses/Organisations in the State";

            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));
            // A trailing '/' is ensured so paths can be appended.
            ScriptVars.Add("rsurl", _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RegistrationExportServiceUrl).EnsureEndsWith('/'));
            ScriptVars.Add("rv", _entityManager.GetRevenueOffice(GetServiceUserInfoObject.RevenueOffices).OrderBy(x => x.Name));
        }

        public string PageCaption { get; set; }
        protected bool CanRegister => GetUserSettings.UserType.IsIn(Core.Domain.UserType.Admin, Core.Domain.UserType.TssAdmin);

    }
}
