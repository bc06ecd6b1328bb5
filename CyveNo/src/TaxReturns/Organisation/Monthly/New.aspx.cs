/*
 * Handles the organisation monthly returns upload, with a period in place of the annual page's
 * year and return type. The script fills hidden fields with the agent reference, its UTIN and the
 * period. The finish handler checks these and the Excel file, makes sure the agent is registered
 * locally, loads the rows into the temporary monthly returns table and queues
 * AnnualTaxReturnService on the result. There is no JTB TIN check here, and an unsupported file
 * type is reported as a message rather than an exception.
 */
using Hangfire;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.Web.Configuration;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;
using CyveNo.Service;
using CyveNo.Service.Organisation;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Monthly
{
    public partial class New : BasePage
    {
        /// <summary>
        /// Appears only in the confirmation text.
        /// </summary>
        private string notificationPeriod = "10 minutes";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request so the script values exist on postbacks as well.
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
            // This page gives the script the merchant base URL, forced to end in '/'.
            ScriptVars.Add("rurl", _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.MerchantBaseUrl).EnsureEndsWith('/'));
            ScriptVars.Add("fb", btnFinish.ClientID);
            ScriptVars.Add("hfsa", hfSelectedAgent.ClientID);
            ScriptVars.Add("hfsau", hfSelectedAgentUtin.ClientID);
            // The period field's id is added here, and GetMonthYear parses whatever the script
            // writes into that field.
            ScriptVars.Add("hfp", hfPeriod.ClientID);
        }

        protected void InitialisePage()
        {
            // Multipart encoding is what makes the chosen file arrive in Request.Files.
            Master.FormTag.Enctype = "multipart/form-data";
        }

        /// <summary>
        /// Each failed step shows a message and returns, so rows are stored and the job queued only
        /// when every check passes. The raw period text is kept alongside its parsed form.
        /// </summary>
        protected void OnBtnFinish(object sender, EventArgs e)
        {
            try
            {
                var monthYear = GetMonthYear(hfPeriod.Value);
                var period = hfPeriod.Value;
                var selectedAgentUtin = hfSelectedAgentUtin.Value;
                var selectedAgentRefNo = hfSelectedAgent.Value;
                // Both the agent reference and its UTIN must be present.
                if (selectedAgentRefNo.IsNullOrWhiteSpace() || selectedAgentUtin.IsNullOrWhiteSpace())
                {
                    this.ShowMessage("Field Required", "Unknown Tax Agent Detected. Please try again", false);
                    return;
                }
                var serviceUser = new NameValue<long>
                {
                    Value = GetUserSettings.UserId,
                    Name = GetUserSettings.Fullname
                };
                var file = GetUploadedFile(Context);
                if (file == null || file.ContentLength <= 0)
                {
                    this.ShowMessage("Error retrieving uploaded file. Please try again", false);
                    return;
                }
                // This lookup is given the UTIN, not the reference number.
                var agentVerification = HandlePayerLocalization(selectedAgentUtin);
                if (!agentVerification.Status)
                {
                    this.ShowMessage(agentVerification.StatusMessage, false);
                    return;
                }
                // UploadExcel returns null for an empty file or a non-Excel extension, so both
                // cases end in this message.
                var uploadedFileName = UploadExcel(file);
                if (uploadedFileName == null)
                {
                    this.ShowMessage("Only Excel files (.xls, .xlsx) can be uploaded", false);
                    return;
                }
                var excelMonthlyReturns = new ExcelClassManager(uploadedFileName).TransformImportMonthlyReturnsTemp();
                if (!excelMonthlyReturns.Any())
                {
                    this.ShowMessage("No Records to be uplaoded", false);
                    return;
                }
                
                // The agent reference, the parsed period and the period text as posted travel
                // together to the insert.
                var agentReturnsInfo = new AgentReturnsInfoDto
                {
                    TaxAgentReferenceNumber = selectedAgentRefNo,
                    Period = monthYear,
                    PeriodValue = period
                };
                var response = _entityManager.InsertMonthlyReturnsTemp(excelMonthlyReturns, agentReturnsInfo, GetServiceUserInfoObject);
                if (!response.Status)
                {
                    this.ShowMessage("Upload Failed", response.StatusMessage, false);
                    return;
                }
                // Queues the same background service as the annual page, with the insert's
                // ResponseObject as its argument.
                BackgroundJob.Enqueue<AnnualTaxReturnService>(x => x.Run(GetUserSettings.MerchantCode, response.ResponseObject));

                var confirmationDto = new PageConfirmationDto
                {
                    ResponseStatus = response.Status,
                    ResponseMessage = response.StatusMessage,
                    ReturnUrl = ResolveUrl($"{PageRedirectionUrl.MonthlyReturns}"),
                    ReferenceNumber = selectedAgentRefNo,
                    Description = $"You will be notified within {notificationPeriod} by email with the result of the processing"
                };
                // Kept in the session so the confirmation survives the redirect.
                SessionManager.Save(CyveNoConfigs.TransactionSuccessfulKey, confirmationDto);
            }
            catch (Exception ex)
            {
                this.ShowMessage("Upload Failed", ex.Message, false);
                CyveNoLog.LogException(ex);
                return;
            }
            // This sits outside the try so that the exception Response.Redirect uses to end the
            // response isn't caught as an upload failure.
            Response.Redirect(PageRedirectionUrl.OrganisationConfirmationPage);
        }

        /// <summary>
        /// Returns the first posted file, or null when there is none.
        /// </summary>
        private HttpPostedFile GetUploadedFile(HttpContext context)
        {
            HttpPostedFile file = null;
            var uploadedFileCollection = context.Request.Files;
            if (uploadedFileCollection.Count != 0)
            {
                file = uploadedFileCollection[0];
            }
            return file;
        }

        private string UploadExcel(HttpPostedFile file)
        {
            var extension = Path.GetExtension(file.FileName);
            // The extension match ignores case, so .XLSX passes; a file with no extension fails.
            if (file.ContentLength <= 0 || (!string.Equals(extension, ".xls", StringComparison.OrdinalIgnoreCase) && !string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }
            var baseDirectory = Server.MapPath(CyveNoConfigs.DocumentTemplate.UploadEmployeeMonthlyReturns);
            // Files go into one folder per merchant, and each name is prefixed with the local time
            // to the second and stripped of client folders.
            var uploadedFileName = $"{baseDirectory.EnsureEndsWith('/')}{_merchantCode}/{DateTime.Now:yy-MM-dd HH-mm-ss}_{Path.GetFileName(file.FileName)}";
            uploadedFileName.EnsureDirectoryExists();
            file.SaveAs(uploadedFileName);
            return uploadedFileName;
        }

        /// <summary>
        /// Splits on '/' and needs exactly two parts, with the first becoming Value and the second
        /// Name, so "3/2024" gives Value 3 and Name 2024. A blank or differently shaped input
        /// leaves the pair as newly constructed.
        /// </summary>
        public NameValue<int, int> GetMonthYear(string periodValue)
        {
            var period = new NameValue<int, int>();
            if (!string.IsNullOrWhiteSpace(periodValue))
            {
                var periodValues = periodValue.Split('/');
                if (periodValues.Any() && periodValues.Count() == 2)
                {
                    period.Name = periodValues[1].To<int>();
                    period.Value = periodValues[0].To<int>();
                }
            }
            return period;
        }

        /// <summary>
        /// Keeps the agent registered locally: a local record with a UTIN means success at once.
        /// Otherwise the registration service is asked, its successful results are registered or
        /// updated under the current user, and that call's response is returned, with no UTIN
        /// handed back.
        /// </summary>
        private CyveNoResponse HandlePayerLocalization(string agentUtin)
        {
            var agentUtins = new List<string>() { agentUtin };
            var response = new CyveNoResponse { Status = true };

            var agentExist = _entityManager.TaxAgentExist(agentUtins).FirstOrDefault();
            if (agentExist?.ResponseObject != null && !string.IsNullOrWhiteSpace(agentExist.ResponseObject.TaxAgentUtin))
            {
                return response;
            }
            var taxAgentsReg = new CyveNoServiceManager()
                .GetAgentRegistrationData(_merchantCode, agentUtins, false);
            var agents = taxAgentsReg
                .Where(x => x.Status)
                .Select(x => x.ResponseObject)
                .ToList();
            // When nothing succeeded, the first entry's message, or a fixed text, is reported.
            if (!agents.Any())
            {
                response.Status = false;
                response.StatusMessage = taxAgentsReg.FirstOrDefault()?.StatusMessage ?? "Unable to retrieve agent information";
                return response;
            }
            response = _entityManager.RegisterOrUpdateTaxAgents(agents, $"{GetServiceUserInfoObject.Fullname}<{GetServiceUserInfoObject.Username}>");
            return response;
        }

        /// <summary>
        /// Gives typed access to the Site master so that FormTag can be reached.
        /// </summary>
        public new Site Master => (Site)base.Master;
    }
}
