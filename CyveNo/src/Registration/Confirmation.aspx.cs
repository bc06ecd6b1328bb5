/*
 * Handles a form posted to this page. On the first load it reads the posted fields, maps them into
 * a RegUserDetail kept in view state, and shows the confirmation form only when the message code
 * is "00". On Finish, the saved Utin and type decide whether payer or agent registration data is
 * fetched through CyveNoServiceManager. That data is then stored by the entity manager. On success
 * the success panel shows and the parent window's fancybox dialog closes. Read-only properties
 * expose the stored details to the markup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using CyveNo.Controllers;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;
using CyveNo.Service;
using CyveNo.Utils;
using CyveNo.Web;
using static CyveNo.Global.Configs;
using GalriNo.WebApi.Clients;

namespace CyveNo.Registration
{
    public class Confirmation : BasePageSelfService
    {
        /// <summary>
        /// Marked serializable because it is stored in ViewState between the first load and the
        /// Finish postback.
        /// </summary>
        [Serializable]
        public class RegUserDetail
        {
            public string PayerUtin { get; set; }
            public string PayerName { get; set; }
            public string PayerType { get; set; }
            public bool IsSuccessful { get; set; }
            public string StatusMessage { get; set; }
            public string TransactionType { get; set; }
        }

        /// <summary>
        /// Holds the posted form with lowercased keys, so lookups must use lowercase names. It is
        /// filled only in ValidateResponse, so it is unset on postbacks.
        /// </summary>
        private IDictionary<string, string> FormData;

        protected PlaceHolder phConfirmationForm;
        protected HtmlForm form1;
        protected Button btnFinish;
        protected PlaceHolder phConfirmationSuccessful;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Posted data is read on the first load only; on the Finish postback the details come
            // from view state instead.
            if (!IsPostBack)
            {
                InitialisePage();
                ValidateResponse();
            }
        }

        private void InitialisePage()
        {

        }

        private void ValidateResponse()
        {
            // Keys are lowercased so field names match regardless of the sender's casing. Two
            // posted fields that differ only in case would make ToDictionary throw.
            FormData = Request.Form.ToSafeDictionary().ToDictionary(x => x.Key.ToLower(), x => x.Value); ;
            CyveNoLog.Log.Debug(FormData);

            // "ind" becomes "I" and "org" becomes "O". Any other non-blank value stays lowercased,
            // and a blank or missing type becomes null, which OnBtnFinish rejects.
            var type = GetFormKeyValue("type")?.ToLower();
            if (type.IsNotNullOrWhiteSpace())
            {
                if (type == "ind") type = "I";
                if (type == "org") type = "O";
            }
            else
            {
                type = null;
            }


            // Success requires the exact code "00"; a missing code reads as null and counts as
            // failure.
            var obj = new RegUserDetail
            {
                PayerUtin = GetFormKeyValue("utin"),
                PayerName = GetFormKeyValue("name"),
                PayerType = type,
                IsSuccessful = GetFormKeyValue("message_code") == "00",
                StatusMessage = GetFormKeyValue("message"),
                TransactionType = GetFormKeyValue("transactiontype")
            };

            // Kept in ViewState so OnBtnFinish can read the details on postback, when FormData is
            // not filled.
            UserDetail = obj;
            CyveNoLog.Log.Debug(UserDetail);
            if (!obj.IsSuccessful)
            {
                ShowMessage("Transaction Not Successful", obj.StatusMessage, false);
            }
            // A failed response hides the confirmation form and shows the status message instead.
            phConfirmationForm.Visible = obj.IsSuccessful;
        }

        #region Properties
        protected string StatusStyleClass => !IsSuccessful ? "text-danger" : "text-success";

        public bool IsSuccessful => UserDetail.IsSuccessful;
        public string StatusMessage => UserDetail.StatusMessage;
        public string PayerUtin => UserDetail.PayerUtin;
        public string PayerName => UserDetail.PayerName;
        public string PayerType => UserDetail.PayerType;


        private T GetFormKeyValue<T>(string key)
        {
            // A missing key gives default(T), which is null for strings; a present value is
            // converted with To<T>.
            return (FormData.ContainsKey(key)) ? FormData[key].To<T>() : default(T);
        }

        private string GetFormKeyValue(string key)
        {
            return GetFormKeyValue<string>(key);
        }
        #endregion

        private bool ProcessRegistrationDownloadOld(string utin)
        {
            // Fetch the Remote Data


            var result = false;
            try
            {
                var url = _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RegistrationApiRemoteUrl);
                var svc = new MiHttpServiceWrapper(url);

                var payload = new List<RegistrationPullDto>
                {
                    new RegistrationPullDto { Utin = utin, MerchantCode = GetMerchantCode }
                };
                var r = svc.PostToRemoteService<List<RegistrationPullDto>, List<RegistrationResponseInfo<RegistrationPullResponse>>>("api/reg/fetchPayer/", payload);
                var successful = r.Where(x => x.IsSuccessful).Select(x => x.ResponseObject).ToList();
                if (successful.Any(x => x.PayerUtin == utin && x.MerchantCode == GetMerchantCode) == false)
                {
                    var msg = $"No Record found for {utin}";
                    ShowMessage("Transaction Not Sucessful", msg, false);
                    CyveNoLog.Log.Info(msg);
                    return false;
                }

                // Lets Convert
                CyveNoLog.Log.Debug(successful);
                foreach (var x in successful)
                {
                    x.TaxPayerReferenceNumber = GetMerchantCode.GenerateTaxPayerReferenceNumber();
                    x.RegMode = x.ChannelCode?.ToLower() == "bir" ? "TO" : "SS";
                    x.IsActive = true;

                    if (x.JtbTin.IsNullOrWhiteSpace()) x.JtbTin = null;

                    if (x.Photograph != null && x.Photograph.Length > 0)
                        x.PhotographFileName = SavePayerPicture(x);
                }

                var tsResult = _entityManager.RegisterOrUpdateTaxPayers(successful);
                result = tsResult.Status;
                if (!tsResult.Status)
                {
                    ShowMessage("Transaction Not Sucessful", tsResult.StatusMessage, false);
                }
                else
                {
                    ShowMessage("Transaction Sucessful", tsResult.StatusMessage, true);
                }

                phConfirmationSuccessful.Visible = tsResult.Status;
                phConfirmationForm.Visible = !tsResult.Status;

                CyveNoLog.Log.Info(tsResult);
            }
            catch (Exception exception)
            {
                CyveNoLog.LogException(exception);
            }

            return result;
        }

        private bool ProcessAgentRegistrationDownloadOld(string utin)
        {
            // Fetch the Remote Data

            var result = false;
            try
            {
                var url = _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RegistrationApiRemoteUrl);
                var svc = new MiHttpServiceWrapper(url);

                var payload = new List<RegistrationPullDto>
                {
                    new RegistrationPullDto { Utin = utin, MerchantCode = GetMerchantCode }
                };
                var r = svc.PostToRemoteService<List<RegistrationPullDto>, List<RegistrationResponseInfo<RegistrationPullResponseAgent>>>("api/reg/fetchAgent/", payload);
                var successful = r.Where(x => x.IsSuccessful).Select(x => x.ResponseObject).ToList();
                if (successful.Any(x => x.TaxAgentTIN == utin && x.MerchantCode == GetMerchantCode) == false)
                {
                    var msg = $"No Record found for {utin}";
                    ShowMessage("Transaction Not Sucessful", msg, false);
                    CyveNoLog.Log.Info(msg);
                    return false;
                }

                // Lets Convert
                CyveNoLog.Log.Debug(successful);
                foreach (var x in successful)
                {
                    x.TaxAgentReferenceNumber = GetMerchantCode.GenerateTaxPayerReferenceNumber();
                    x.RegMode = x.ChannelCode?.ToLower() == "bir" ? "TO" : "SS";
                    x.IsActive = true;
                    if (x.JtbTin.IsNullOrWhiteSpace()) x.JtbTin = null;
                }

                var tsResult = _entityManager.RegisterOrUpdateTaxAgents(successful);
                result = tsResult.Status;
                if (!tsResult.Status)
                {
                    ShowMessage("Transaction Not Sucessful", tsResult.StatusMessage, false);
                }
                else
                {
                    ShowMessage("Transaction Sucessful", tsResult.StatusMessage, true);
                }

                phConfirmationSuccessful.Visible = tsResult.Status;
                phConfirmationForm.Visible = !tsResult.Status;

                CyveNoLog.Log.Info(tsResult);
            }
            catch (Exception exception)
            {
                CyveNoLog.LogException(exception);
            }

            return result;
        }

        private string SavePayerPicture(RegistrationPullResponse payer)
        {
            var ext = Path.GetExtension(payer.FileName);
            var relPath = $"{GetMerchantCode}/{payer.TaxPayerReferenceNumber}{ext}";
            var filePath = Path.Combine(HttpContext.Current.Server.MapPath(CyveNoConfigs.ImageFolderPath), relPath);
            filePath.EnsureDirectoryExists();
            CyveNoCoreHelper.SaveBytesToFile(payer.Photograph, filePath);
            return $"{CyveNoConfigs.ImageFolderPath}{relPath}";
        }

        public RegUserDetail UserDetail
        {
            // Held under one ViewState key, so the details survive postbacks of this page; As
            // converts the stored object back.
            get => ViewState["reguserdetail"].As<RegUserDetail>();
            set => ViewState["reguserdetail"] = value;
        }

        protected void OnBtnFinish(object sender, EventArgs e)
        {
            var userObj = UserDetail;

            CyveNoLog.Log.Info(userObj);
            // Needs the Utin and type saved on the first load. Without them an error message is
            // shown and nothing is fetched.
            if (userObj == null || userObj.PayerUtin.IsNullOrWhiteSpace() || userObj.PayerType == null)
            {
                ShowMessage("Page Error", "Unable to retrieve user information", false);
                return;
            }

            // Upper-cased so "I" selects payer registration; every other type, such as "O", goes
            // to agent registration.
            userObj.PayerType = userObj.PayerType.ToUpper();
            var result = userObj.PayerType == "I" ? ProcessRegistrationDownload(userObj.PayerUtin) : ProcessAgentRegistrationDownload(userObj.PayerUtin);


            // Only a successful registration on a postback registers the startup script that
            // closes the parent window's fancybox instance.
            if (result && Page.IsPostBack)
            {
                CyveNoLog.Log.Info("Register Javascript Event");
                ClientScript.RegisterStartupScript(GetType(), "fancyBoxClose",
                    "$(function() { parent.jQuery.fancybox.getInstance().close(); });", true);
                return;
            }
        }



        private bool ProcessRegistrationDownload(string utin)
        {
            // Fetch the Remote Data


            var result = false;
            try
            {
                // Requests data for a single reference; only the response entry whose
                // ReferenceNumber equals the Utin is used.
                var response = new CyveNoServiceManager().GetPayerRegistrationData(GetMerchantCode, new List<string> { utin });
                var obj = response.FirstOrDefault(x => x.ReferenceNumber == utin);
                if (obj == null)
                {
                    var msg = $"No Record found for {utin}";
                    ShowMessage("Transaction Not Sucessful", msg, false);
                    CyveNoLog.Log.Info(msg);
                    return false;
                }

                var tp = obj.ResponseObject;
                tp.RevenueOfficeId = obj.ResponseObject.RevenueOfficeId;

                // Registers or updates the payer as a one-item list. The returned Status picks
                // both the message and which panel is visible.
                var tsResult = _entityManager.RegisterOrUpdateTaxPayers(new List<TaxPayerDto> { tp });
                result = tsResult.Status;
                if (!tsResult.Status)
                {
                    ShowMessage("Transaction Not Sucessful", tsResult.StatusMessage, false);
                }
                else
                {
                    ShowMessage("Transaction Sucessful", tsResult.StatusMessage, true);
                }

                // Success shows the success panel and hides the form; failure leaves the form
                // visible.
                phConfirmationSuccessful.Visible = tsResult.Status;
                phConfirmationForm.Visible = !tsResult.Status;

                CyveNoLog.Log.Info(tsResult);
            }
            catch (Exception exception)
            {
                // Any exception is logged and shown as a failed registration; the result stays
                // false, so the dialog remains open.
                CyveNoLog.LogException(exception);
                ShowMessage("Transaction Not Sucessful", "Unable to complete registration", false);
            }

            return result;
        }

        private bool ProcessAgentRegistrationDownload(string utin)
        {
            // Fetch the Remote Data

            var result = false;
            try
            {

                // Follows the payer flow but fetches agent data and stores it with
                // RegisterOrUpdateTaxAgents.
                var response = new CyveNoServiceManager().GetAgentRegistrationData(GetMerchantCode, new List<string> { utin });
                var obj = response.FirstOrDefault(x => x.ReferenceNumber == utin);
                if (obj == null)
                {
                    var msg = $"No Record found for {utin}";
                    ShowMessage("Transaction Not Sucessful", msg, false);
                    CyveNoLog.Log.Info(msg);
                    return false;
                }

                var att = obj.ResponseObject;
                att.RevenueOfficeId = obj.ResponseObject.RevenueOfficeId;

                var tsResult = _entityManager.RegisterOrUpdateTaxAgents(new List<TaxAgentDto> { att });
                result = tsResult.Status;
                if (!tsResult.Status)
                {
                    ShowMessage("Transaction Not Sucessful", tsResult.StatusMessage, false);
                }
                else
                {
                    ShowMessage("Transaction Sucessful", tsResult.StatusMessage, true);
                }

                phConfirmationSuccessful.Visible = tsResult.Status;
                phConfirmationForm.Visible = !tsResult.Status;

                CyveNoLog.Log.Info(tsResult);
            }
            catch (Exception exception)
            {
                CyveNoLog.LogException(exception);
                ShowMessage("Transaction Not Sucessful", "Unable to complete registration", false);
            }

            return result;
        }
    }

    /// <summary>
    /// Remote registration response that also carries the requested Utin and merchant code;
    /// IsSuccessful is true only when the status code is exactly "00".
    /// </summary>
    public class RegistrationResponseInfo<TEntity> : GalriNo.Domain.GalriNoResponseStatus<TEntity>
    {
        public string Utin { get; set; }
        public string MerchantCode { get; set; }
        public bool IsSuccessful => StatusCode == "00";
    }
}
