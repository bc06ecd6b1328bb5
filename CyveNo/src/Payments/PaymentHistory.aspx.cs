/*
 * Fills ScriptVars with the payment history page's settings on every load, postbacks included. It
 * adds the merchant code, service user info, payer type choices, collection, registration and
 * exemption service URLs, and an individual-payer flag. The page does no server-side data binding.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Interfaces;
using CyveNo.Utils;

namespace CyveNo.Payments
{
    public class PaymentHistory : CyveNo.Web.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }
        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("pt", GetPayerTypeList());
            ScriptVars.Add("curl", ResolveUrl(Core.PageRedirectionUrl.CollectionServiceUrl));
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));
            // EnsureEndsWith makes sure the URL ends in '/', so relative paths can be appended
            // directly.
            ScriptVars.Add("exCurl", _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.ExemptionServiceUrl).EnsureEndsWith('/'));
            ScriptVars.Add("inp", IsIndividualUser);
        }


        public List<GalriNo.Utilities.NameValue> GetPayerTypeList()
        {
            var retVal = new List<GalriNo.Utilities.NameValue>
            {
                new GalriNo.Utilities.NameValue() {Name = "Individual Payer", Value = "I"},
                new GalriNo.Utilities.NameValue() {Name = "Organisation", Value = "O"},
            };

            return retVal;
        }

        /// <summary>
        /// True only for self-service users of type Payer; staff and self-service tax agents get
        /// false.
        /// </summary>
        private bool IsIndividualUser
        {
            get
            {
                var userSettings = GetUserSettings;

                return userSettings.IsSelfServiceUser && userSettings.UserType == Core.Domain.UserType.Payer;
            }
        }

    }


}
