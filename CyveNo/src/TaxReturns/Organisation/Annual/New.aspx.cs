/*
 * Handles the organisation annual returns upload, where a tax agent picked in the page script, a
 * fiscal year and a return type are posted with an Excel file. The finish handler checks the
 * agent, copies it into the local store from the registration service when missing, checks its JTB
 * TIN, and saves the file under the merchant's upload folder. It then loads the rows into the
 * temporary annual returns table and queues AnnualTaxReturnService to process them in the
 * background. On success the confirmation is left in the session and the user is redirected; any
 * failure shows a message and stays on the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Hangfire;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;
using GalriNo.Web.Configuration;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;
using CyveNo.Service;
using CyveNo.Service.Organisation;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Annual
{
    public class New : BasePage
    {
        protected DropDownList ddlYear;
        protected DropDownList ddlReturnType;
        protected Button btnFinish;
        protected HiddenField hfSelectedAgent;
        protected HiddenField hfSelectedAgentUtin;

        /// <summary>
        /// Used only in the confirmation text; nothing here waits for or enforces this period.
        /// </summary>
        string notificationPeriod = "10 minutes";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on postbacks too, since the script values are collected anew for each request
            // and written out at pre-render.
            InitialiseServerVariables();
            if (!IsPostBack)
            {
                InitialisePage();
            }
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sa", GetUserSettings.IsSelfServiceUser ? GetUserSettings.ReferenceNumber : null);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            // The download base URL is made to end in '/', so a relative file path can be appended
            // directly.
            ScriptVars.Add("rurl", _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.DownloadedFileUrl).EnsureEndsWith('/'));
            // Client ids let the script find the finish button and fill the two hidden fields that
            // OnBtnFinish reads back as the agent reference and UTIN.
            ScriptVars.Add("fb", btnFinish.ClientID);
            ScriptVars.Add("hfsa", hfSelectedAgent.ClientID);
            ScriptVars.Add("hfsau", hfSelectedAgentUtin.ClientID);
        }
        protected void InitialisePage()
        {
            // The lists are bound only on the first request; on postback the handler reads the
            // posted selection.
            var years = _entityManager.GetFiscalYear(false);
            ddlYear.DataSource = years;
            ddlYear.DataBind();

            // Only two return types are offered, New (id 1) and Additional (id 3), and the
            // selected id reaches InsertAnnualReturnsTemp as returnType.
            var returnTypeList = new List<ReturnClassParameters>
            {
                new ReturnClassParameters {ReturnTypeName = "New Return",ReturnTypeId = 1},
                new ReturnClassParameters {ReturnTypeName = "Additional Return",ReturnTypeId = 3},
            };

            ddlReturnType.DataSource = returnTypeList;
            ddlReturnType.DataBind();

            // Without multipart encoding the browser would not send the file, and Request.Files
            // would be empty.
            Master.FormTag.Enctype = "multipart/form-data";
        }
        public class ReturnClassParameters
        {
            public int ReturnTypeId { get; set; }
            public string ReturnTypeName { get; set; }
        }
        /// <summary>
        /// Each check returns early after showing a message, so nothing is stored or queued unless
        /// the agent, file, agent lookup, JTB TIN and row count all pass, in that order.
        /// </summary>
        protected void OnBtnFinish(object sender, EventArgs e)
        {
            try
            {
                // Both the selected value and the displayed text of the year must convert to
                // integers; the pair is passed on as the period.
                var year = new NameValue<int, int>
                {
                    Value = ddlYear.SelectedValue.To<int>(),
                    Name = ddlYear.SelectedItem.Text.To<int>()
                };
                var returnType = ddlReturnType.SelectedValue.To<int>();
                var selectedTaxAgent = hfSelectedAgent.Value;
                var selectedTaxAgentUtin = hfSelectedAgentUtin.Value;
                
                if (selectedTaxAgent.IsNullOrWhiteSpace())
                {
                    ShowMessage("Field Required", "Unknown Tax Agent Detected. Please try again");
                    return;
                }

                var loggedInUser = new NameValue<long>()
                {
                    Value = GetUserSettings.UserId,
                    Name = GetUserSettings.Fullname
                };

                var file = GetUploadedFile(Context);
                if (file == null || file.ContentLength <= 0)
                {
                    ShowMessage("Error retrieving uploaded file. Please try again");
                    return;
                }

                // Looks the agent up by its reference number and, on success, returns the agent's
                // UTIN as ResponseObject for the JTB check below.
                var taxAgentResponse = HandlePayerLocalization(selectedTaxAgent);
                if (!taxAgentResponse.Status)
                {
                    ShowMessage(taxAgentResponse.StatusMessage);
                    return;
                }

                // The UTIN found above is what gets checked; the configuration flag decides
                // whether JTB validation is required.
                if (!_entityManager.PayerHasJtbTin("", Global.Configs.IsJtbValidationRequired, taxAgentResponse.ResponseObject))
                {
                    ShowMessage("Agent does not have Joint Tax Board TIN (JTB TIN). Kindly provide a valid one to continue or contact support team.");
                    return;
                }

                // A non-Excel file throws here, and the catch turns that into an Upload Failed
                // message.
                var uploadFilePath = UploadExcel(file);
                var uploadExcel = new ExcelClassManager(uploadFilePath);
                var fileResult = uploadExcel.TransformImportAnnualReturnsTemp<AnnualReturnsTempDto>();

                if (!fileResult.Any())
                {
                    ShowMessage("No Records to be uplaoded");
                    return;// if there are no records to upload, return. Note that there could be a case for deleting all records. Then this implementation should be changed.
                }

                string subOrg = GetUserSettings.IsSelfServiceUser ? "SS" : "TO";//SS- Self service, TO-TaxAgent Organisation                
                // Rows go to the temporary table tagged with agent, year, uploader, origin and
                // return type, and the ResponseObject of the result is handed unchanged to the
                // background job.
                var response = _entityManager.InsertAnnualReturnsTemp(fileResult, selectedTaxAgent, year, loggedInUser, subOrg, returnType);

                if (!response.Status)
                {
                    ShowMessage("Upload Failed", response.StatusMessage);
                    return;
                }
                // Hangfire stores the call with its arguments and runs it later on a worker, so
                // the request returns without waiting for the processing.
                BackgroundJob.Enqueue<AnnualTaxReturnService>(x => x.Run(GetUserSettings.MerchantCode, response.ResponseObject));
                var pageConfirmation = new PageConfirmationDto()
                {
                    ResponseStatus = response.Status,
                    ResponseMessage = response.StatusMessage,
                    ReturnUrl = ResolveUrl($"{PageRedirectionUrl.AnnualReturns}"),
                    ReferenceNumber = selectedTaxAgent,
                    Description = $"You will be notified within {notificationPeriod} by email with the result of the processing"
                };
                // The confirmation is kept in the session under TransactionSuccessfulKey so it
                // outlives the redirect below.
                SessionManager.Save(CyveNoConfigs.TransactionSuccessfulKey, pageConfirmation);
            }
            catch (Exception ex)
            {
                // Any exception, including the file type check, is shown with its message and
                // logged, and the page stays put.
                ShowMessage("Upload Failed", ex.Message);
                CyveNoLog.LogException(ex);
                return;
            }

            // This sits outside the try because Response.Redirect ends the response by throwing,
            // and the catch would otherwise report that as a failed upload.
            Response.Redirect(PageRedirectionUrl.OrganisationConfirmationPage);
        }
        /// <summary>
        /// Runs the same steps as OnBtnFinish except for the JTB TIN check, which this handler
        /// leaves out.
        /// </summary>
        protected void OnBtnFinishs(object sender, EventArgs e)
        {
            try
            {
                var year = new NameValue<int, int>
                {
                    Value = ddlYear.SelectedValue.To<int>(),
                    Name = ddlYear.SelectedItem.Text.To<int>()
                };
                var selectedTaxAgent = hfSelectedAgent.Value;
                var returnType = ddlReturnType.SelectedValue.To<int>();
                var selectedTaxAgentUtin = hfSelectedAgentUtin.Value;
                
                if (selectedTaxAgent.IsNullOrWhiteSpace())
                {
                    ShowMessage("Field Required", "Unknown Tax Agent Detected. Please try again");
                    return;
                }

                var loggedInUser = new NameValue<long>()
                {
                    Value = GetUserSettings.UserId,
                    Name = GetUserSettings.Fullname
                };

                var file = GetUploadedFile(Context);
                if (file == null || file.ContentLength <= 0)
                {
                    ShowMessage("Error retrieving uploaded file. Please try again");
                    return;
                }

                var taxAgentResponse = HandlePayerLocalization(selectedTaxAgent);
                if (!taxAgentResponse.Status)
                {
                    ShowMessage(taxAgentResponse.StatusMessage);
                    return;
                }

                var uploadFilePath = UploadExcel(file);
                var uploadExcel = new ExcelClassManager(uploadFilePath);
                var fileResult = uploadExcel.TransformImportAnnualReturnsTemp<AnnualReturnsTempDto>();

                if (!fileResult.Any())
                {
                    ShowMessage("No Records to be uplaoded");
                    return;// if there are no records to upload, return. Note that there could be a case for deleting all records. Then this implementation should be changed.
                }

                string subOrg = GetUserSettings.IsSelfServiceUser ? "SS" : "TO";//SS- Self service, TO-TaxAgent Organisation
                var response = _entityManager.InsertAnnualReturnsTemp(fileResult, selectedTaxAgent, year, loggedInUser, subOrg, returnType);

                if (!response.Status)
                {
                    ShowMessage("Upload Failed", response.StatusMessage);
                    return;
                }
                BackgroundJob.Enqueue<AnnualTaxReturnService>(x => x.Run(GetUserSettings.MerchantCode, response.ResponseObject));
                var pageConfirmation = new PageConfirmationDto()
                {
                    ResponseStatus = response.Status,
                    ResponseMessage = response.StatusMessage,
                    ReturnUrl = ResolveUrl($"{PageRedirectionUrl.AnnualReturns}"),
                    ReferenceNumber = selectedTaxAgent,
                    Description = $"You will be notified within {notificationPeriod} by email with the result of the processing"
                };
                SessionManager.Save(CyveNoConfigs.TransactionSuccessfulKey, pageConfirmation);
            }
            catch (Exception ex)
            {
                ShowMessage("Upload Failed", ex.Message);
                CyveNoLog.LogException(ex);
                return;
            }
            Response.Redirect(PageRedirectionUrl.OrganisationConfirmationPage);
        }

        /// <summary>
        /// Returns the first posted file whatever its form field, or null when the request carries
        /// none.
        /// </summary>
        private HttpPostedFile GetUploadedFile(HttpContext context)
        {
            HttpPostedFile hpf = null;
            var hfc = context.Request.Files;
            if (hfc.Count > 0)
            {
                hpf = hfc[0];
            }
            return hpf;
        }

        /// <summary>
        /// Returns null for an empty file and throws InvalidOperationException for any extension
        /// other than .xls or .xlsx. Otherwise it saves the file and returns its full server path.
        /// </summary>
        private string UploadExcel(HttpPostedFile file)
        {
            if (file.ContentLength <= 0)
            {
                return null;
            }

            // The extension is lowercased so that .XLS and .Xlsx pass too; a file with no
            // extension fails the check.
            string extension = Path.GetExtension(file.FileName)?.ToLowerInvariant();
            if (extension != ".xls" && extension != ".xlsx")
            {
                throw new InvalidOperationException("Only Excel files (.xls, .xlsx) can be uploaded");
            }

            string serverPath = Server
                .MapPath($"{CyveNoConfigs.DocumentTemplate.UploadEmployeeAnnualReturns}")
                .EnsureEndsWith('/');

            // Each file lands in a folder per merchant, prefixed with the current local time to
            // the second; Path.GetFileName drops any client-side folders from the posted name.
            string dirFullPath = $"{serverPath}{_merchantCode}/{DateTime.Now:yy-MM-dd HH-mm-ss}_{Path.GetFileName(file.FileName)}";
            dirFullPath.EnsureDirectoryExists();
            file.SaveAs(dirFullPath);
            return dirFullPath;
        }

        /// <summary>
        /// Makes sure the agent exists locally and yields its UTIN. A local record that has a UTIN
        /// is used as is; otherwise the registration service is asked, and the agents it returns
        /// are registered or updated locally.
        /// </summary>
        private CyveNoResponse HandlePayerLocalization(string agentReferenceNumber)
        {
            var refParam = new List<string>() { agentReferenceNumber };
            CyveNoResponse response = new CyveNoResponse()
            {
                Status = true
            };

            var localPayer = _entityManager.TaxAgentExist(refParam).FirstOrDefault();
            if (localPayer?.ResponseObject != null && !string.IsNullOrWhiteSpace(localPayer.ResponseObject.TaxAgentUtin))
            {
                response.ResponseObject = localPayer.ResponseObject.TaxAgentUtin;
                return response;
            }

            var taxAgentbulkResponse = new CyveNoServiceManager().GetAgentRegistrationData(_merchantCode, refParam, false);

            var agent = taxAgentbulkResponse.Where(x => x.Status).Select(x => x.ResponseObject).ToList();
            if (!agent.Any())
            {
                response.Status = false;
                // When no lookup succeeded, the first entry's message is reported, or a fixed text
                // if the service returned nothing.
                response.StatusMessage = taxAgentbulkResponse.FirstOrDefault()?.StatusMessage ?? "Unable to retrieve agent information";
                return response;
            }

            // The record is attributed to the current service user in the form Fullname<Username>,
            // and the status and message come from this call.
            response = _entityManager.RegisterOrUpdateTaxAgents(agent,
                $"{GetServiceUserInfoObject.Fullname}<{GetServiceUserInfoObject.Username}>");

            // ResponseObject is replaced with the first agent's UTIN, so the caller gets the same
            // shape as on the local path.
            response.ResponseObject = agent.FirstOrDefault()?.TaxAgentUtin;

            return response;
        }

        /// <summary>
        /// Hides Page.Master behind the Site type so that FormTag can be reached.
        /// </summary>
        public new Site Master
        {
            get { return (Site)base.Master; }
        }
    }
}
