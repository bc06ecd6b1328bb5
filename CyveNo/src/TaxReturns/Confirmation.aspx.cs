/*
 * Shows the outcome of a finished transaction. On each load it takes the confirmation data stored
 * in session under the success key, then removes that key and two others so the data is read only
 * once. The page markup reads the data through GetItem, StatusStyleClass and ShowPrint.
 */
using GalriNo.Domain;
using GalriNo.Web.Configuration;
using System;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Interfaces;
using CyveNo.Web;

namespace CyveNo.TaxReturns
{
    public partial class Confirmation : BasePage, IConfirmationPage
    {
        private PageConfirmationDto _confirmationDto;
        protected void Page_Load(object sender, EventArgs e)
        {
            Master.IsNotDevLibrary = true;

            // Falls back to an empty DTO when nothing is stored, so the getters below never
            // dereference null.
            _confirmationDto = SessionManager.Get<PageConfirmationDto>(CyveNoConfigs.TransactionSuccessfulKey, null) ?? new PageConfirmationDto();
            SessionManager.Remove(CyveNoConfigs.TransactionSuccessfulKey);
            SessionManager.Remove(CyveNoConfigs.ConfirmationPageKey);
            SessionManager.Remove(CyveNoConfigs.SelfServiceKey);
            SessionManager.Save("pid", _confirmationDto.ReferenceNumber);
        }

        protected PageConfirmationDto GetItem => _confirmationDto;

        protected string StatusStyleClass => GetItem.ResponseStatus ? "text-info" : "text-danger";

        protected bool ShowPrint => !string.IsNullOrWhiteSpace(GetItem.ActionUrl);


        public new Site Master => (Site)base.Master;

    }
}
