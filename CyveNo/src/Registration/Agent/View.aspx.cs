/*
 * Loads one tax agent for display, keyed by the Base64 reference number at request value 1. When
 * no agent is found, an empty TaxAgentViewModel takes its place, so GetItem and GetUtin read empty
 * values instead of hitting null. CanRegister holds only for Admin and TssAdmin.
 */
using Microsoft.AspNet.FriendlyUrls;
using System;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Interfaces;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Utils;

namespace CyveNo.Registration.Agent
{
    public class View : CyveNo.Web.BasePage
    {

        private TaxAgentViewModel _agent;


        protected void Page_Load(object sender, EventArgs e)
        {
            LoadAgent();
        }

        protected void LoadAgent()
        {
            _agent = _entityManager.GeTaxAgent(GetPayerReferenceNumber) ?? new TaxAgentViewModel();
        }

        protected TaxAgentViewModel GetItem => _agent;

        protected string GetPayerReferenceNumber => Request.GetQueryStringValue<string>(1).FromBase64String();

        protected void OnBtnEditClick(object sender, EventArgs e)
        {


        }

        protected string GetUtin => GetItem.TaxAgentUtin;
        protected bool CanRegister => GetUserSettings.UserType.IsIn(Core.Domain.UserType.Admin, Core.Domain.UserType.TssAdmin);
    }
}
