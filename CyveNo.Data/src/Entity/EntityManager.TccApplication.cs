/*
 * Covers the tax clearance certificate flow for the current merchant. It runs pre-checks before an
 * application, creates applications and builds the queue of applications awaiting a reviewer. It
 * also fetches single applications and lists, gathers certificate data for printing, and collects
 * approved assessments with linked payments for validation. Most queries go through the shared
 * _context filtered by _merchant.MerchantId, usually with the payer reference as a second key.
 * Small helpers decode URL-safe Base64, build an HTML notice for empty PDFs and check that a
 * background template file exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using System.Text;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.Entity.Core.Objects;
using System.Net.Http;
using System.Net.Http.Formatting;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;
using Newtonsoft.Json;
using GalriNo.Utilities;
using GalriNo.Domain;
using Z.EntityFramework.Plus;
using CyveNo.Core;
using CyveNo.Core.Extensions;
using CyveNo.Core.Domain.ViewModel;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using CyveNo.Core.Domain.Dto;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : GalriNo.DisposableObject
    {
        #region Private Method
        /// <summary>
        /// Runs the pre-application checks in order and returns at the first failure with Status
        /// false. The payer must be active for the merchant, the period must exist and no valid
        /// application may already exist for that payer and period. When the merchant's
        /// VerifyTcTinOnAssessmentValidation setting is true, the external TIN result must also
        /// report VERIFIED. Only when all checks pass is Status set to true.
        /// </summary>
        public async Task<CyveNoResponse<List<TccValidationResult>>> ValidateTccRequirements(string taxPayerReferenceNumber,
            int periodId)
        {
            var response = new CyveNoResponse<List<TccValidationResult>>();
            var validationTresult = new List<TccValidationResult>();

            //perform all validation here
            //1. Validate tax payer existence
            var payer =
                _context.TaxPayers.SingleOrDefault(x =>
                    x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    x.IsActive);

            if (payer == null)
            {
                response.StatusMessage = "Unknown payer information";
                return response;
            }

            //2. Validate Period
            var period = _context.FiscalPeriods.SingleOrDefault(x => x.PeriodID == periodId);

            if (period == null)
            {
                response.StatusMessage = "Unknown TCC Period";
                return response;
            }

            //3.A valid application should not already exist
            if (_context.TccApplications.Any(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.PeriodID == periodId && x.IsValid))
            {
                response.StatusMessage = "Application for Tax Clearance Certificate already exist for " +
                                         payer.PayerName;
                return response;
            }

            //5. TIN validation
                var tinValidationSettings = _context.LocalSettings.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.EnumId == (long)MerchantLocalSettingEnum.VerifyTcTinOnAssessmentValidation);
                // BoolValue == true treats a null flag like false, so the TIN check runs only when
                // the setting row exists and is explicitly true.
                if (tinValidationSettings != null && tinValidationSettings.BoolValue == true)
                {                 
                    //ccheck status of the TP
                   var tinDetailsRes= await _context.GetTinValidationResult(taxPayerReferenceNumber);

                   // GetTinValidationResult returns a pair: Item2 holds the parsed result, and
                   // Item1 the message shown when Item2 is null.
                   var tinVResult = tinDetailsRes.Item2;

                    if (tinVResult == null)
                    {
                        response.StatusMessage = tinDetailsRes.Item1; ;
                        return response;
                    }
                    else
                    {
                        // The comparison is exact and case-sensitive, so any status text other
                        // than "VERIFIED" fails.
                        if (tinVResult.data.status != "VERIFIED")
                        {
                            response.StatusMessage = $"TIN Validation Failed. Status is {tinVResult.data.status}";
                            return response;
                        }
                    }
                }

            if (validationTresult.Any())
            {

                response.StatusMessage = "You need to satisfy the following requirements for TCC application";
                response.ResponseObject = validationTresult;
                return response;
            }

            try
            {
                //Begin of Status True...................
                response.Status = true;
                response.StatusMessage = "Your application is ready for submission";

                //End of Status True...................
            }
            catch (Exception ex)
            {
                response.StatusMessage = "Unable to process your request now, please try again later";
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// Sets the assessment's TaxCreditFromEmployer to the sum of its TopEarner tax credits,
        /// matching reference numbers after trimming trailing spaces. The cast to decimal? makes
        /// Sum yield null instead of throwing when no rows match, and GetValueOrDefault turns that
        /// into 0. Cleared assessments are skipped, but SaveChangesAsync still runs and commits any
        /// other pending changes on _context.
        /// </summary>
        private async Task UpdateTaxCreditFromEmployerAsync(string assessmentRefNo)
        {

            var asssesmentRef = _context.Assessments.Where(x => x.AssessmentRefNo == assessmentRefNo && x.IsCleared != true)
                .FirstOrDefault();

            if (asssesmentRef != null)
            {
                var taxCreditFromEmp = _context.TaxCredits.Where(x => x.AssessmentRefNo.TrimEnd() == assessmentRefNo.TrimEnd())
                    .Where(x => x.TransactionType == "TopEarner")
                    .Sum(x => (decimal?)x.TaxcrAmt);

                asssesmentRef.TaxCreditFromEmployer = taxCreditFromEmp.GetValueOrDefault();
            }

            await _context.SaveChangesAsync();
        }

       

        #endregion

        /// <summary>
        /// Repeats the payer, period and duplicate checks from ValidateTccRequirements without
        /// calling it. The application number joins the payer UTIN, the adjusted tax year and a
        /// random part from RandomHelper.GenerateNumber(5) with slashes; on success it is returned
        /// in ResponseObject. The application starts valid with ApprovalCount 0.
        /// </summary>
        public CyveNoResponse ProcessTaxClearanceApplication(TaxCertificateApplicationDto input,
            ServiceUserInfo userInfo)
        {
            var response = new CyveNoResponse();

            try
            {
                var payer =
                    _context.TaxPayers.SingleOrDefault(x =>
                        x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == input.ReferenceNumber && x.IsActive);

                if (payer == null)
                {
                    response.StatusMessage = "Unknown payer information";
                    return response;
                }
                //Validate Period
                var period = _context.FiscalPeriods.SingleOrDefault(x => x.PeriodID == input.PeriodId);

                if (period == null)
                {
                    response.StatusMessage = "Unknown TCC Period";
                    return response;
                }

                // This adjusted year, not the period's own year, is stored on the application and
                // used in its number.
                var taxYear = period.TaxYear + 1; //The Tcc is valid for subsequent year

                //A valid application should not already exist
                if (_context.TccApplications.Any(x => x.TaxPayerReferenceNumber == input.ReferenceNumber && x.PeriodID == input.PeriodId && x.IsValid))
                {
                    response.StatusMessage = "Application for Tax Clearance Certificate already exist for " +
                                             payer.PayerName;
                    return response;
                }

                // The approval threshold is read from merchant settings and copied onto the
                // application when it is created.
                var tccMaxApproval = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.TccMaxApprovalCount);
                var appNo = $"{payer.PayerUtin}/{taxYear}/{RandomHelper.GenerateNumber(5)}";
                var newApplication = new TccApplication()
                {
                    MerchantId = _merchant.MerchantId,
                    ApplicationNo = appNo,
                    ApplicationDate = DateTime.Now,
                    TaxPayerReferenceNumber = input.ReferenceNumber,
                    PeriodID = input.PeriodId,
                    TaxYear = taxYear,
                    PayerName = payer.PayerName,
                    PayerUtin = payer.PayerUtin,
                    RequestedBy = $"{userInfo.Fullname}<{userInfo.Username}>",
                    UserId = userInfo.UserId,
                    IsValid = true,
                    MaxApprovalCount = tccMaxApproval,
                    ApprovalCount = 0
                };

                _context.TccApplications.Add(newApplication);
                _context.SaveChanges();

                response.Status = true;
                response.StatusMessage = "Tranaction Successful.";
                response.ResponseObject = appNo;

            }
            catch(DbEntityValidationException ex)
            {
                var errResult = ex.Humanize();
                response.StatusMessage = errResult.ToJsonString();
                CyveNoLog.Log.Error(errResult.ToJsonString());

                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        #region TCC Approval Workflow
        /// <summary>
        /// Returns the queue of applications a reviewer can still act on. Each must be valid and
        /// not yet validated (IsValidated null), belong to a payer in one of the user's revenue
        /// offices, and have no approval detail recorded by this user. When the merchant has
        /// IsUserPlatformRelations set, the application must also have been raised by a maker the
        /// user supervises. The supervisor list is loaded first so its Contains becomes an SQL IN
        /// list.
        /// </summary>
        public IQueryable<TaxClearanceApplicationViewModel> TaxClearanceValidateApplication(ServiceUserInfo userInfo)
        {
            var assessmentViewModel = new TaxClearanceApplicationViewModel();
            var response = new CyveNoResponse<TaxClearanceApplicationViewModel>();
            var userlist = _context.PlatformUserApprovalRelations
                    .Where(x => x.SupervisorUserId == userInfo.UserId)
                    .ToList()
                    .Select(x => x.MakerUserId)
                    .ToList();

            Merchant merchant = _context.Merchants.Where(x => x.MerchantId == _merchant.MerchantId).FirstOrDefault();

            var revenueOffices = userInfo.RevenueOffices;
            if (merchant.IsUserPlatformRelations)
            {
                // RevenueOfficeId.Value is translated to SQL here, so a payer with no office fails
                // the Contains test and drops out instead of throwing.
                return _context.TccApplications
                .Where(x => x.MerchantId == _merchant.MerchantId && x.IsValid && x.UserId.HasValue && userlist.Contains(x.UserId.Value)
                    && revenueOffices.Contains(x.TaxPayer.RevenueOfficeId.Value) && x.IsValidated == null
                    && x.TccApprovalDetails.All(y => y.UserId != userInfo.UserId))
                .MapToTaxClearanceApplicationViewModels();
            }
            else
            {
                return _context.TccApplications
                .Where(x => x.MerchantId == _merchant.MerchantId && x.IsValid
                    && revenueOffices.Contains(x.TaxPayer.RevenueOfficeId.Value) && x.IsValidated == null
                    && x.TccApprovalDetails.All(y => y.UserId != userInfo.UserId))
                .MapToTaxClearanceApplicationViewModels();
            }

        }


        /// <summary>
        /// Chooses one of three lookups. With forTccStatus and an application number, it matches
        /// that number. With forTccStatus, a payer reference and no number, it takes the payer's
        /// application whose IsApproved is still null. Otherwise it matches by application ID and
        /// requires IsValid. Every branch uses SingleOrDefault, so more than one match throws, and
        /// forTccStatus with both reference and number empty falls to the ID branch.
        /// </summary>
        public CyveNoResponse<TaxClearanceApplicationViewModel> GetTccApplicationDetail(string taxPayerReferenceNumber, long? applicationId
            , bool forTccStatus = false, string applicationNo = null)
        {
            var response = new CyveNoResponse<TaxClearanceApplicationViewModel>();
            TaxClearanceApplicationViewModel tccApp = new TaxClearanceApplicationViewModel();

            if (forTccStatus && !string.IsNullOrEmpty(applicationNo))
            {
                tccApp = _context.TccApplications
                  .Where(x => x.MerchantId == _merchant.MerchantId && x.ApplicationNo == applicationNo
                  && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
                  .MapToTaxClearanceApplicationViewModels()
                  .SingleOrDefault();
            }
            else if (forTccStatus && !string.IsNullOrEmpty(taxPayerReferenceNumber) && string.IsNullOrEmpty(applicationNo))
            {
                tccApp = _context.TccApplications
                  .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                    && x.IsApproved == null)      //forTccStatus check
                  .MapToTaxClearanceApplicationViewModels()
                  .SingleOrDefault();
            }
            else
            {
                tccApp = _context.TccApplications
                  .Where(x => x.MerchantId == _merchant.MerchantId && x.TccApplicationId == applicationId
                   && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsValid)
                  .MapToTaxClearanceApplicationViewModels()
                  .SingleOrDefault();
            }

            if (tccApp == null)
            {
                response.StatusMessage = "Unknown Application Details";
                return response;
            }

            response.ResponseObject = tccApp;
            response.Status = true;
            return response;
        }

        /// <summary>
        /// The four branches cover the combinations of validOnly and whether applicationNo is
        /// given: validOnly adds an IsValid filter, and a non-empty applicationNo narrows to that
        /// number. Example: validOnly false with applicationNo "A1" takes the last branch and
        /// returns every application numbered "A1" for the payer, valid or not.
        /// </summary>
        public CyveNoResponse<List<TaxClearanceApplicationViewModel>> GetTccApplicationList(string taxPayerReferenceNumber, 
            string applicationNo = null, bool validOnly = false)
        {
            var response = new CyveNoResponse<List<TaxClearanceApplicationViewModel>>();

            var tccViewModels = new List<TaxClearanceApplicationViewModel>();

            if (validOnly && !string.IsNullOrEmpty(applicationNo))
            {
                tccViewModels = _context.TccApplications
                .Where(x => x.MerchantId == _merchant.MerchantId && x.ApplicationNo == applicationNo && x.TaxPayerReferenceNumber == taxPayerReferenceNumber 
                && x.IsValid).MapToTaxClearanceApplicationViewModels().ToList();
            }

            else if (validOnly && string.IsNullOrEmpty(applicationNo))
            {
                tccViewModels = _context.TccApplications
               .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsValid)
               .MapToTaxClearanceApplicationViewModels().ToList();
            }

            else if(!validOnly && string.IsNullOrEmpty(applicationNo))
            {
                tccViewModels = _context.TccApplications
              .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
              .MapToTaxClearanceApplicationViewModels().ToList();
            }
            else
            {
                tccViewModels = _context.TccApplications
               .Where(x => x.MerchantId == _merchant.MerchantId && x.ApplicationNo == applicationNo && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
               .MapToTaxClearanceApplicationViewModels().ToList();

            }

             if (tccViewModels == null)
            {
                response.StatusMessage = "Unknown Application Details";
                return response;
            }

            response.ResponseObject = tccViewModels;
            response.Status = true;
            return response;
        }


        /// <summary>
        /// Requests the certificate rows and the listed layout settings from GetTaxCertificateFull,
        /// treating a null result or a null first item as an unknown certificate. The four tuple
        /// items become the rows, configuration, signature and photograph path of the printing
        /// model.
        /// </summary>
        public CyveNoResponse<PrintingTccInfo> GetTccDetailsForPrinting(string tccNo, string payerReference)
        {
            var response = new CyveNoResponse<PrintingTccInfo>();
            var taxDetails = new PrintingTccInfo();
            var localSettings = new List<MerchantLocalSettingEnum>
            {
                MerchantLocalSettingEnum.TccConfigTemplate,
                MerchantLocalSettingEnum.TccConfigHeader,
                MerchantLocalSettingEnum.TccConfigOfficeAddress,
                MerchantLocalSettingEnum.TccConfigCertificateType,
                MerchantLocalSettingEnum.TccConfigInformationText,
                MerchantLocalSettingEnum.TccConfigResidentStatusText,
                MerchantLocalSettingEnum.TccConfigRestriction,
                MerchantLocalSettingEnum.TccConfigBackgroundTemplateImage,
                MerchantLocalSettingEnum.TccInvalidationText
            };

            var qList = GetTaxCertificateFull(tccNo, payerReference, localSettings);

            if (qList?.Item1 == null)
            {
                response.Status = false;
                response.StatusMessage = $"Unknown Tcc Information Detected: TccNo. {tccNo}";
                return response;
            }

            CyveNoLog.Log.Info(qList);

            taxDetails.TccDtos = qList.Item1;
            taxDetails.TccConfig = qList.Item2;
            taxDetails.TccSign = qList.Item3;
            taxDetails.PhotographPath = qList.Item4;

            response.ResponseObject = taxDetails;
            response.Status = true;
            response.StatusMessage = $"Tcc Information Found: TccNo. {tccNo}";
            return response;
        }

        protected string GetTccConfig(MerchantLocalSettingEnum configEnum)
        {
            var qry = new Dictionary<MerchantLocalSettingEnum, string>();

            if (qry == null || !qry.Any())
            {
                return string.Empty;
            }

            return !qry.TryGetValue(configEnum, out var result) ? string.Empty : result;
        }

        /// <summary>
        /// Wraps the message in a minimal HTML page under an "Attention!!!" heading and appends ".
        /// Thanks." after it. A null or empty message is replaced by the default notice.
        /// </summary>
        public static string DisplayEmptyPdfMessage(string message = null)
        {
            StringBuilder sBuilder = new StringBuilder();
            if (string.IsNullOrEmpty(message))
            {
                message = "No Valid Record to Display for your request. If otherwise kindly contact the administrator";
            }

            sBuilder
             .Append(
                    $@"
                <html>
                    <head>
                    </head>
                    <body>
                        <br><br><br><br><br><br>
                        <div class='header'><h1>Attention!!!</h1></div>
                            <div class='firstheader'>
                           {message}");
            sBuilder.Append(". Thanks.");
            sBuilder.Append(
                        $@"
                            </div>
                        </body>
                </html>"
                   );

            return sBuilder.ToString();
        }

        /// <summary>
        /// Decodes the URL-safe Base64 variant: '_' and '-' are mapped back to '/' and '+', and
        /// padding dropped by the encoder is restored before decoding the bytes as UTF-8. Example:
        /// a 6-character input has remainder 2 and gets "==", a 7-character one gets "=", and
        /// lengths divisible by 4 are used as they are. Null or whitespace input returns null,
        /// while input that still fails to decode is logged and returns an empty string.
        /// </summary>
        public string DecodeEncodeString(string encodeString)
        {
            string result = string.Empty;

            try
            {
                //check null
                if (encodeString.IsNullOrWhiteSpace())
                {
                    return null;
                }

                //adjust encode string
                string incoming = encodeString.Replace('_', '/').Replace('-', '+');
                // The original length gives the same remainder as incoming because each
                // replacement swaps one character for one. A remainder of 1 gets no padding and
                // makes FromBase64String throw into the catch.
                switch (encodeString.Length % 4)
                {
                    case 2:
                        incoming += "==";
                        break;
                    case 3:
                        incoming += "=";
                        break;
                }

                return Encoding.UTF8.GetString(Convert.FromBase64String(incoming));

            }
            catch (Exception ex)
            {
                CyveNoLog.Log.Info(encodeString);
                CyveNoLog.LogException(ex);
                return result;
            }
        }

        /// <summary>
        /// True only when a URL is given and the file at the path returned by
        /// CyveNoCoreHelper.GetAppMapPath exists on disk.
        /// </summary>
        protected bool IsBackgroundTemplateValid(string url)
        {
            return !string.IsNullOrWhiteSpace(url) && File.Exists(CyveNoCoreHelper.GetAppMapPath(url));
        }

        /// <summary>
        /// Gathers what a reviewer needs to validate an application. It collects the payer's
        /// approved, valid, undeleted assessments for the current TCC assessment years, plus the
        /// payments linked to the non-reversed tax payment assessment for the application's period.
        /// Both lists are deferred with Future, so Z.EntityFramework.Plus sends them in one round
        /// trip when the assessments are materialised.
        /// </summary>
        public CyveNoResponse<TaxClearanceApplicationDetailsViewModel> GetTccApplicationValidationDetails(string taxPayerReferenceNumber, long applicationId)
        {
            var response = new CyveNoResponse<TaxClearanceApplicationDetailsViewModel>();

            var tccApplication = _context.TccApplications
                .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                      && x.TccApplicationId == applicationId);

            if (tccApplication == null)
            {
                response.StatusMessage = "Unknown Application Details";
                return response;
            }

            //Get Assessment Years
            var assessmentYears = _context.GetCurrentTccAssessmentYearList();
            var periodList = assessmentYears.Select(x => x.Value);

            var assessments = _context.Assessments
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsApproved == true && x.IsValid && !x.IsDeleted
                            && periodList.Contains(x.PeriodID))
                .MapToAssessmentViewModels()
                .Future();

            var taxPaymentAssessment = _context.TaxPaymentAssessments
                    .SingleOrDefault(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.PeriodID == tccApplication.PeriodID && !x.IsReversed);

            var paymentIds = new List<long>();
            if (taxPaymentAssessment != null)
            {
                // Payment IDs come from the logs of that tax payment assessment; with no such
                // record the list stays empty and the payment query matches nothing.
                paymentIds = taxPaymentAssessment.TaxPaymentAssessmentLogs.Select(x => x.PaymentId).ToList();
            }

            var payment = _context.PaymentNormalisations
                    .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && paymentIds.Contains(x.PaymentId))
                    .MapToPaymentNormDto()
                    .Future();

            var assessmentList = assessments.ToList();

            var assessmentIDs = assessmentList.Select(x => x.AssessmentId).ToList();
            // Assessments without a stored TotalIncome get one from GetTotalIncomeBatch, fetched
            // once for all IDs. When the batch has no value above zero for an ID, GrossIncome is
            // used instead. Example: a missing or zero batch value yields GrossIncome, while
            // 150000 yields 150000.
            var incomeBatch = GetTotalIncomeBatch(assessmentIDs);

            foreach (var item in assessmentList.Where(x => !x.TotalIncome.HasValue))
            {
                var ofAmount = incomeBatch.TryGetValue(item.AssessmentId, out var tIncome);
                item.TotalIncome = tIncome > 0 ? tIncome : item.GrossIncome;
            }

            response.Status = true;
            response.ResponseObject = new TaxClearanceApplicationDetailsViewModel { Assessments = assessmentList, Payments = payment.ToList() };
            return response;
        }
        #endregion TCC Approval Workflow
    }
}
