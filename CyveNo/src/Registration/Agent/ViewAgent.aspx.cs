/*
 * Shows one registered tax agent. On each load it removes the master form's data-toggle attribute
 * and adds the merchant code, registration URL, revenue office choices and CanRegister flag to
 * ScriptVars. It then looks up the agent's basic record by the Base64 reference number at request
 * value 1 and fetches full registration data by its UTIN from CyveNoServiceManager. "pk" and "pv"
 * are added only when both lookups succeed; otherwise GetItem and GetItemDetails fall back to
 * empty DTOs.
 */
using Microsoft.AspNet.FriendlyUrls;
using Microsoft.AspNet.FriendlyUrls.Resolvers;
using GalriNo.Domain;
using GalriNo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Interfaces;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Service;
using CyveNo.Utils;
using Westwind.Web;

namespace CyveNo.Registration.Agent
{
    public class ViewAgent : CyveNo.Web.BasePage
    {
        private TaxAgentDto _agent;
        private TaxAgentBasicInfoDto _agentBasic;
  

        protected void Page_Load(object sender, EventArgs e)
        {
            Master.FormTag.Attributes.Remove("data-toggle");
            InitialiseServerVariables();
            LoadAgentFromServer();

        

        }

        /// <summary>
        /// The cast throws if the page's master is not a Site.
        /// </summary>
        public Site Master => (Site)this.Page.Master;
        protected string GetPayerReferenceNumber => Request.GetQueryStringValue<string>(1).FromBase64String();

        protected void LoadAgentFromServer()
        {
            _agentBasic = _entityManager.GetTaxAgentBasicInfo(GetPayerReferenceNumber);

            if (_agentBasic == null) { return; }

            var responseList = new CyveNoServiceManager().GetAgentRegistrationData(_merchantCode, new List<string>() { _agentBasic.TaxAgentUtin }, false);
            // Only the response whose ReferenceNumber equals the requested UTIN is used.
            var itemResponse = responseList.FirstOrDefault(x => x.ReferenceNumber == _agentBasic.TaxAgentUtin);

            if (itemResponse == null || itemResponse.ResponseObject == null) { return; }

            _agent = itemResponse.ResponseObject;

            ScriptVars.Add("pk", GetItemDetails.TaxAgentReferenceNumber);
            // A null office becomes -1, the value of the "-- No Revenue Office --" entry placed
            // first in "rv".
            ScriptVars.Add("pv", GetItemDetails.RevenueOfficeId ?? -1);

        }

        protected TaxAgentDto GetItem => _agent ?? new TaxAgentDto();
        protected TaxAgentBasicInfoDto GetItemDetails => _agentBasic ?? new TaxAgentBasicInfoDto();
        protected bool IsUserProfile => Request.GetQueryStringValue<string>(2) == "1";
        protected bool CanRegister => GetUserSettings.UserType.IsIn(Core.Domain.UserType.Admin, Core.Domain.UserType.TssAdmin); 

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));

            var items = _entityManager.GetRevenueOffice(GetServiceUserInfoObject.RevenueOffices);
            var retVal = items.OrderBy(x => x.Name).Select(x => new { x.Name, x.Value }).ToList();
            // The value -1L keeps the inserted anonymous object the same type as the projected
            // offices, which Insert requires.
            retVal.Insert(0, new { Name = "-- No Revenue Office --", Value = -1L });

            ScriptVars.Add("rv", retVal);

            ScriptVars.Add("cr", CanRegister);
        }
    }
}
