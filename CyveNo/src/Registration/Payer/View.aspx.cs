/*
 * Loads one tax payer for display by the Base64 reference number at request value 1. When none is
 * found, an empty TaxPayerViewModel takes its place, so GetItem and GetUtin are not null. Request
 * value 2 equal to "1" marks profile mode, which the edit handler checks.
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

namespace CyveNo.Registration.Payer
{
    public class View : CyveNo.Web.BasePage
    {

        private TaxPayerViewModel payer;
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadPayer();
        }

        protected void LoadPayer()
        {
            payer = _entityManager.GeTaxPayer(GetPayerReferenceNumber) ?? new TaxPayerViewModel();
        }

        protected TaxPayerViewModel GetItem => payer ;
        protected string GetPayerReferenceNumber => Request.GetQueryStringValue<string>(1).FromBase64String();
        protected bool IsUserProfile => Request.GetQueryStringValue<string>(2) == "1";
        protected string UserProfile => Request.GetQueryStringValue<string>(2);

        /// <summary>
        /// Outside profile mode, the decoded reference is encoded to Base64 again and passed to the
        /// NewPayer page. In profile mode the click does nothing.
        /// </summary>
        protected void OnBtnEditClick(object sender, EventArgs e)
        {
            if (!this.IsUserProfile)
                Response.Redirect(FriendlyUrl.Href(PageRedirectionUrl.NewPayer, GetPayerReferenceNumber.ToBase64String()));

        }

        protected string GetUtin => GetItem.PayerUtin;
        protected bool CanRegister => GetUserSettings.UserType.IsIn(Core.Domain.UserType.Admin, Core.Domain.UserType.TssAdmin);

    }
}
