using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalriNo;
using GalriNo.Domain;
using GalriNo.Exceptions;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Utilities;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using TaxPayerIndexType = CyveNo.Core.Domain.IncomeSourceClassifyId;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        public CyveNoResponse<TaxClearanceApplicationDetailsViewModel> GetTccApplicationValidationDetailsNew(string taxPayerReferenceNumber, long applicationId)
        {
            CyveNoResponse<TaxClearanceApplicationDetailsViewModel> response = new CyveNoResponse<TaxClearanceApplicationDetailsViewModel>();
            var record = _context.TccApplications.
                SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.TccApplicationId == applicationId);

            if (record == null)
            {
                response.StatusMessage = "Unknown Application Details";
                return response;
            }

            var periodListNameValues = _context.GetCurrentTccAssessmentYearList(record.PeriodID);
            var periodList = periodListNameValues.Select(x => x.Value);
            var availableValidAssessments = _context.Assessments.
                Where(x => x.MerchantId == _merchant.MerchantId 
                && x.TaxPayerReferenceNumber == taxPayerReferenceNumber 
                && x.IsApproved == true 
                && x.IsValid 
                && !x.IsDeleted 
                && periodList.Contains(x.PeriodID)).
                MapToAssessmentViewModels(AssessmentValidationTranStatus.Validated).ToList();

            //Get TotalIncome from Ground truth database and attach to the corresponding assessment
            var assList = availableValidAssessments.Select(x => x.AssessmentId).ToList();
            var groundTruthTotalIncome = GetTotalIncomeBatch(assList);
            foreach (var ass in availableValidAssessments.Where(x => !x.TotalIncome.HasValue))
            {
                // On this clause, we check if there are ground truth values for this assessment
                groundTruthTotalIncome.TryGetValue(ass.AssessmentId, out decimal groundTruthValue);
                // set teh correct value
                ass.TotalIncome = groundTruthValue > 0 ? groundTruthValue : ass.GrossIncome;
            }

            if (!availableValidAssessments.Any())
            {
                response.StatusMessage = "No valid assessment available for the application period";
                return response;
            }

            var leastYear = availableValidAssessments.Select(x => x.AssessmentYear).OrderBy(x => x).First();
            var payments = _context.PaymentNormalisations.Where(x => x.MerchantId == _merchant.MerchantId
                                                                    && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                                                    && x.PaymentDate.Year >= leastYear).MapToPaymentNormDto().ToList();

            response.Status = true;
            response.ResponseObject = new TaxClearanceApplicationDetailsViewModel
            {
                Assessments = availableValidAssessments,
                Payments = payments
            };

            return response;
        }

        public CyveNoResponse<List<TccApprovalDetails>> GetTccApprovalDetails(long applicationId)
        {
            CyveNoResponse<List<TccApprovalDetails>> response = new CyveNoResponse<List<TccApprovalDetails>>();

            var record = _context.TccApprovalDetails.Where(x => x.TccApplicationId == applicationId).MapToApprovalDetails().ToList();

            response.ResponseObject = record;
            response.Status = record.Any();

            return response;
        }

        public CyveNoResponse<TaxClearanceApplicationViewModel> GetTccStatusDetails(string taxPayerReferenceNumber, bool forTccStatus, string applicationNo = null)
        {
            return GetTccApplicationDetail(taxPayerReferenceNumber, null, forTccStatus, applicationNo);
        }

        public CyveNoResponse ProcessTccApplicationValidationDetails(TaxCertificateApplicationDto input, ServiceUserInfo userInfo)
        {
            CyveNoResponse response = new CyveNoResponse();
            try
            {
                var model = _context.TccApplications.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId
                && x.TaxPayerReferenceNumber == input.ReferenceNumber && x.TccApplicationId == input.AppId && x.IsValidated == null);
                if (model == null)
                {
                    response.StatusMessage = "Unknown Application";
                    return response;
                }

                response = _context.ProcessTaxCertificates(_merchant.MerchantId, model, userInfo);
                if (!response.Status)
                {

                    return response;
                }

                response.Status = false;

                model.TccNo = response.ResponseObject;
                model.ValidatorComments = input.Comments;
                model.IsValidated = true;
                model.ValidatedDate = DateTime.Now;
                model.ValidatedBy = userInfo.Fullname + "<" + userInfo.Username + ">";

                _context.SaveChanges();

                response.Status = true;
            }
            catch (DbEntityValidationException ex)
            {
                var messages = ex.Humanize();
                response.StatusMessage = messages.ToJsonString(true);
                CyveNoLog.Log.Error(messages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                ex.LogException();
            }


            return response;
        }

        public CyveNoResponse ProcessTccApplicationValidationDetailsNew(TaxCertificateApplicationDto input, ServiceUserInfo userInfo)
        {
            CyveNoResponse response = new CyveNoResponse();
            try
            {
                var model = _context.TccApplications.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId
                && x.TaxPayerReferenceNumber == input.ReferenceNumber && x.TccApplicationId == input.AppId && x.IsValidated == null);
                if (model == null)
                {
                    response.StatusMessage = "Unknown Application";
                    return response;
                }

                // Save Approval info in database for update
                TccApprovalDetail approvalInfo = new TccApprovalDetail()
                {
                    MerchantId = _merchant.MerchantId,
                    ApprovalStatus = true,
                    ApprovedDate = DateTime.Now,
                    ApprovedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                    Comments = input.Comments,
                    UserId = userInfo.UserId,
                    ApprovalType = 1,
                    ItemRefNo = model.ApplicationNo
                };

                model.TccApprovalDetails.Add(approvalInfo);

                // update the application's approval count
                model.ApprovalCount += 1;
                if (model.MaxApprovalCount == model.ApprovalCount)
                {
                    // Check to ensure a valid assessment is available for the period
                    var availableValidAssessments = _context.GetAssessmentsForTccProcessing(_merchant.MerchantId, input.ReferenceNumber, model.PeriodID).ToList();
                    
                    if(availableValidAssessments.SingleOrDefault(x=>x.PeriodID == model.PeriodID)==null)
                    {
                        response.StatusMessage = "Unable to find any valid assessment for [UTIN = " + model.PayerUtin + " ], Please contact the administrator.";
                        response.Status = false;

                        return response;
                    }

                    bool corporatePayerClass = false;
                    foreach (var ass in availableValidAssessments)
                    {
                        corporatePayerClass = ((IncomeSourceClassificationType)ass.IncomeSourceClassifyId.Value).IsIn(IncomeSourceClassificationType.Corporate, IncomeSourceClassificationType.LimitedLiability);
                        if (corporatePayerClass)
                        {
                            break;
                        }
                    }

                    if (corporatePayerClass)
                    {
                        ValidateTccRequirements(input.ReferenceNumber, model.PeriodID);
                    }

                    response = _context.ProcessTaxCertificates(_merchant.MerchantId, model, userInfo);
                    if (!response.Status)
                    {
                        return response;
                    }


                    model.TccNo = response.ResponseObject;
                    model.ValidatorComments = approvalInfo.Comments;
                    model.IsValidated = true;
                    model.ValidatedDate = approvalInfo.ApprovedDate;
                    model.ValidatedBy = approvalInfo.ApprovedBy;

                    response.Status = false;
                }

                _context.SaveChanges();
                response.Status = true;
            }
            catch (DbEntityValidationException ex)
            {
                var messages = ex.Humanize();
                response.StatusMessage = messages.ToJsonString(true);
                CyveNoLog.Log.Error(messages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                ex.LogException();
            }


            return response;
        }


        public async Task<ResponseData<GenerateInvoiceResponse>> PostAssessmentForPaymentCodeAsync()
        {
            ResponseData<GenerateInvoiceResponse> response = new ResponseData<GenerateInvoiceResponse>();
            var newAssessments = _context.Assessments.Where(x => x.IsValid && x.IsApproved == true && x.IsUploaded == false).ToList();

            foreach (var xdesc in newAssessments)
            {
                try
                {
                    response = await PostAssessmentForPaymentCodeAsync(xdesc.AssessmentNo);

                    if (response.Status)
                    {
                        response.Status = true;
                        response.StatusMessage = "Transaction Completed";
                        xdesc.IsUploaded = true;
                        _context.SaveChanges();
                    }
                    else
                    {
                        response.Status = false;
                        response.ResponseObject = null;
                        response.StatusMessage = response.ApiResponseMessage ?? response.StatusMessage;

                        CyveNoLog.GenericLog.Error($"Payment code request Error : {response.StatusMessage}");

                    }
                }
                catch (Exception ex)
                {
                    response.Status = false;
                    response.ResponseObject = null;
                    response.StatusMessage = ex.Message;
                    CyveNoLog.Log.Error(ex.Message);
                    ex.LogException();
                }
            }
            return response;

        }


        public async Task<ResponseData<GenerateInvoiceResponse>> SendMailOnlyAsync(string assessmentRefNo)
        {
            ResponseData<GenerateInvoiceResponse> response = new ResponseData<GenerateInvoiceResponse>();
            MemoryStream strm = new MemoryStream();
            var dbassessment = _context.Assessments.SingleOrDefault(x => x.AssessmentNo == assessmentRefNo);

            var assessmentIncomeSource = dbassessment == null ? null : _context.GetAssessmentIncomeSourceByAssessmentId(dbassessment.AssessmentId);

            var mailTemplateHelper = new TaxPayerTemplateReader();
            string headerImagePath = mailTemplateHelper.GetServicePath
                 (Constants.MailTemplateFolders.Base
                 + "/" + Constants.MailTemplateFolders.HeaderImages + "/" + TemplateStorageAttribute.DefaultHeaderImage);
            string watermarkImagePath = mailTemplateHelper.GetServicePath
                   (Constants.MailTemplateFolders.Base
                   + "/" + Constants.MailTemplateFolders.WatermarkPicPath + "/" + TemplateStorageAttribute.DefaultWatermarkImage);

            if (assessmentIncomeSource == null)
            {
                response.StatusMessage = "Unknown Assessment Document";
                return response;
            }

            var updatedAssessment = GetAssessment(assessmentRefNo, watermarkImagePath, headerImagePath);

            IDocumentGenerator<Assessment, MemoryStream> docGenerator;
            var ass = new
            {
                FilePath = "~/Rdl/Assessment_PensionerV1.rdl",
                DataSourceName = "DsAssessment",
                DataSource = "Dataset1",
                ReportServerPath = updatedAssessment.AssessmentNo,
                ReportHeader = "Overall Assessment",
                ReportType = BatchHeader.PENSIONER_ASSESSMENT.GetDescription(),
                RenderFormat = "PDF",
                ParameterName = "AssessmentId",
                ParameterValue = updatedAssessment.AssessmentId
            };


            var preQueryRequestDto = new PreQueryRequestDto
            {
                FilePath = ass.FilePath,
                ReportHeader = ass.ReportHeader.DbEncodeString(),

                Parameter = new RequestParameter
                {
                    Name = ass.ParameterName,
                    Value = ass.ParameterValue
                },
                RequestFormat = (FormParameters)Enum.Parse(typeof(FormParameters), ass.RenderFormat)
            };

            #region IF IndexType and AssessType is Pensioner

            if (assessmentIncomeSource.AssessmentTypeId == (int)IncomeSourceClassificationType.Pension && dbassessment.IndexType == (short?)TaxPayerIndexType.Pensioner)
            {
                assessmentIncomeSource = _context.setPensionersGrossIncome(assessmentIncomeSource);

                assessmentIncomeSource = _context.SetTaxInformationAfterRelief(assessmentIncomeSource);


                decimal? computedTax = _context.GetComputePayeIncomeTaxAmount(assessmentIncomeSource);
                if (computedTax != null)
                {
                    assessmentIncomeSource.IsApproved = false;
                    assessmentIncomeSource.TaxOnAssessment = computedTax ?? 0;
                }
            }
            #endregion
            #region Generate Reports

            response = _context.GenerateTaxPayerReport<Assessment>(updatedAssessment, out docGenerator, preQueryRequestDto);

            if (response.ResponseObject != null)
            {
                strm = response.ResponseObject as MemoryStream;
            }

            #endregion Generate Reports
            #region Get Taxpayer Information

            var taxPayer = _context.TaxPayers.SingleOrDefault(x => x.TaxPayerReferenceNumber == dbassessment.TaxPayerReferenceNumber);

            var taxPayerAddress = _context.TaxPayers.Where(x => x.MerchantId == dbassessment.MerchantId && x.TaxPayerReferenceNumber == dbassessment.TaxPayerReferenceNumber)
                .Join(
                    _context.Addresses,
                    t => t.AddressId,
                    a => a.AddressId,
                    (t, a) => new PayerBillDeliveryAddress
                    {
                        StateId = a.GeostateId,
                        LGAId = a.GeotownId,
                        TaxOffice = null,
                        TaxOfficeName = null,
                        AddressId = a.AddressId,
                        Email = t.Email,
                        AddressLine1 = a.AddressLine1,
                        AddressLine2 = a.AddressLine2
                    }
                    ).FirstOrDefault();

            if(taxPayer == null || taxPayerAddress == null)
            {
                throw new KnownException("Payer Addresses cannot be null to send mail.");
            }

            if (string.IsNullOrEmpty(taxPayer.Email))
            {
                throw new KnownException("Payer Email cannot be null to send mail.");
            }

            #endregion
            #region Send Mail
            if (!string.IsNullOrEmpty(taxPayer.Email))
            {
                var invoiceNo = dbassessment.PaymentCode;

                #region Get MessageClass From GenerateMail()

                response = TaxPayerExtensions.GenerateMail(taxPayerAddress, response, assessmentRefNo, taxPayer.Email,
                                            taxPayer.TaxPayerName, false, dbassessment.TaxPayerReferenceNumber, strm, invoiceNo);

                #endregion
                #region  If MessageClass.Status => Send Mail
                if (response.MessageClass.Status == true)
                {
                    var mailLogInfo = new MailLog
                    {
                        Comments = assessmentRefNo,
                        WalletPlatformClient = Constants.CyveNoEmail,
                        EmailBody = response.MessageClass.MailMessage,
                        RecipientAddress = response.MessageClass.PayerEmail,
                        SenderFullName = response.MessageClass.FromName,
                        SenderAddress = response.MessageClass.From,
                        Subject = response.MessageClass.Subject
                    };

                    _context.MailLogs.Add(mailLogInfo);

                    if (response.MessageClass.Attachments != null)
                    {
                        DataExtensions.SendMailWithAttachments(response.MessageClass.PayerEmail, response.MessageClass.From, response.MessageClass.Subject, response.MessageClass.MailMessage, response.MessageClass.Attachments,
                            response.MessageClass.FromName);
                        CyveNoLog.CloudStorageMailLog.Information($"Payment Code Mail was attempted for {response.MessageClass.PayerEmail}");
                    }
                    else
                    {
                        DataExtensions.SendMail(response.MessageClass.PayerEmail, response.MessageClass.From, response.MessageClass.Subject, response.MessageClass.MailMessage, response.MessageClass.FromName);
                        CyveNoLog.CloudStorageMailLog.Information($"{"MyTax Subscriber"} [Direct]=[{response.Status}],[{response.StatusMessage}]");
                    }

                    _context.SaveChanges();

                    await UpdateAssessmentUploadAndEmailStatus(response.MessageClass.AssessmentNo, response.MessageClass.InvoiceNo, response.MessageClass.Status);

                }
                #endregion If MessageClass.Status => Send Mail
            }

            #endregion
            #region Update server response
            await UpdateAssessmentUploadAndEmailStatus(response.MessageClass.AssessmentNo, response.MessageClass.InvoiceNo, response.MessageClass.Status);
            #endregion
            return response;

        }

        public async Task<ResponseData<GenerateInvoiceResponse>> PostAssessmentForPaymentCodeAsync(string assessmentRefNo)
        {
            ResponseData<GenerateInvoiceResponse> response = new ResponseData<GenerateInvoiceResponse>();
            MemoryStream strm = new MemoryStream();
            var dbassessment = _context.Assessments.SingleOrDefault(x => x.AssessmentNo == assessmentRefNo);

            var assessmentIncomeSource = dbassessment == null ? null : _context.GetAssessmentIncomeSourceByAssessmentId(dbassessment.AssessmentId);

            var mailTemplateHelper = new TaxPayerTemplateReader();
            string headerImagePath = mailTemplateHelper.GetServicePath
                 (Constants.MailTemplateFolders.Base
                 + "/" + Constants.MailTemplateFolders.HeaderImages + "/" + TemplateStorageAttribute.DefaultHeaderImage);
            string watermarkImagePath = mailTemplateHelper.GetServicePath
                   (Constants.MailTemplateFolders.Base
                   + "/" + Constants.MailTemplateFolders.WatermarkPicPath + "/" + TemplateStorageAttribute.DefaultWatermarkImage);

            if (assessmentIncomeSource == null)
            {
                response.StatusMessage = "Unknown Assessment Document";
                return response;
            }

            var updatedAssessment = GetAssessment(assessmentRefNo, watermarkImagePath, headerImagePath);

            IDocumentGenerator<Assessment, MemoryStream> docGenerator;
            #region Report parameters
            var ass = new
            {
                FilePath = "~/Rdl/Assessment_PensionerV1.rdl",
                DataSourceName = "DsAssessment",
                DataSource = "Dataset1",
                ReportServerPath = updatedAssessment.AssessmentNo,
                ReportHeader = "Overall Assessment",
                ReportType = BatchHeader.PENSIONER_ASSESSMENT.GetDescription(),
                RenderFormat = "PDF",
                ParameterName = "AssessmentId",
                ParameterValue = updatedAssessment.AssessmentId
            };


            var preQueryRequestDto = new PreQueryRequestDto
            {
                FilePath = ass.FilePath,
                ReportHeader = ass.ReportHeader.DbEncodeString(),
                Parameter = new RequestParameter
                {
                    Name = ass.ParameterName,
                    Value = ass.ParameterValue
                },
                RequestFormat = (FormParameters)Enum.Parse(typeof(FormParameters), ass.RenderFormat)
            };
            #endregion

            #region IF IndexType and AssessType is Pensioner

            if (assessmentIncomeSource.AssessmentTypeId == (int)IncomeSourceClassificationType.Pension && dbassessment.IndexType == (short?)TaxPayerIndexType.Pensioner)
            {
                assessmentIncomeSource = _context.setPensionersGrossIncome(assessmentIncomeSource);

                assessmentIncomeSource = _context.SetTaxInformationAfterRelief(assessmentIncomeSource);


                decimal? computedTax = _context.GetComputePayeIncomeTaxAmount(assessmentIncomeSource);
                if (computedTax != null)
                {
                    assessmentIncomeSource.IsApproved = false;
                    assessmentIncomeSource.TaxOnAssessment = computedTax ?? 0;
                }
            }
            #endregion

            #region Generate Reports and Convert Reports to bytes to send along with message
           
            //Generates report for UploadAssessment
            response = _context.GenerateTaxPayerReport<Assessment>(updatedAssessment, out docGenerator, preQueryRequestDto);

            if (response.ResponseObject != null)
            {
                strm = response.ResponseObject as MemoryStream;
            }

            #endregion

            #region Push to MyTax Platform

            var taxPayer = _context.TaxPayers.SingleOrDefault(x => x.TaxPayerReferenceNumber == dbassessment.TaxPayerReferenceNumber);

            var taxpayerAddress = _context.TaxPayers.Where(x => x.MerchantId == dbassessment.MerchantId && x.TaxPayerReferenceNumber == dbassessment.TaxPayerReferenceNumber)
                .Join(
                    _context.Addresses,
                    t => t.AddressId,
                    a => a.AddressId,
                    (t, a) => new PayerBillDeliveryAddress
                    {
                        StateId = a.GeostateId,
                        LGAId = a.GeotownId,
                        TaxOffice = null,
                        TaxOfficeName = null,
                        AddressId = a.AddressId,
                        Email = t.Email,
                        AddressLine1 = a.AddressLine1,
                        AddressLine2 = a.AddressLine2
                    }
                    ).FirstOrDefault();

            if (taxPayer == null || string.IsNullOrEmpty(taxPayer.Email))
            {
                response.MessageClass = new MessageClass
                {
                    Event = dbassessment.AssessmentNo,
                    StatusMessage = "Receipient email is not available, Please update payer profile.",
                    Status = false,
                    PayerEmail = null,
                    MailMessage = null,
                    PayerName = taxPayer?.TaxPayerName,
                    PayerReferenceNo = dbassessment.TaxPayerReferenceNumber,
                    PdfAttachment = null
                };

            }
            else if (IsValidEmailAddress(taxPayer.Email))
            {
                var invoiceNo = dbassessment.PaymentCode;

                #region Get MessageClass From GenerateMail()

                response = TaxPayerExtensions.GenerateMail(taxpayerAddress, response, assessmentRefNo, taxPayer.Email, taxPayer.TaxPayerName, false, dbassessment.TaxPayerReferenceNumber, strm, invoiceNo);

                #endregion
                #region  If MessageClass.Status => Send Mail
                if (response.MessageClass.Status == true)
                {
                    var mailLogInfo = new MailLog
                    {
                        Comments = assessmentRefNo,
                        WalletPlatformClient = Constants.CyveNoEmail,
                        EmailBody = response.MessageClass.MailMessage,
                        RecipientAddress = response.MessageClass.PayerEmail,
                        SenderFullName = response.MessageClass.FromName,
                        SenderAddress = response.MessageClass.From,
                        Subject = response.MessageClass.Subject
                    };

                    _context.MailLogs.Add(mailLogInfo);

                    if(response.MessageClass.Attachments != null)
                    {
                        DataExtensions.SendMailWithAttachments(response.MessageClass.PayerEmail, response.MessageClass.From, response.MessageClass.Subject, response.MessageClass.MailMessage, response.MessageClass.Attachments, 
                            response.MessageClass.FromName);
                        CyveNoLog.CloudStorageMailLog.Information($"Payment Code Mail was attempted for {response.MessageClass.PayerEmail}");
                    }
                    else
                    {
                        DataExtensions.SendMail(response.MessageClass.PayerEmail, response.MessageClass.From, response.MessageClass.Subject, response.MessageClass.MailMessage, response.MessageClass.FromName);
                    }
                    
                    _context.SaveChanges();

                    await UpdateAssessmentUploadAndEmailStatus(response.MessageClass.AssessmentNo, response.MessageClass.InvoiceNo, response.MessageClass.Status);
                }
                #endregion If MessageClass.Status => Send Mail
            }

            #endregion Push To MyTax

            #region Update server response
            CyveNoLog.GenericLog.Information($"MyTax File Assessment [AssessmentNo={response.MessageClass.AssessmentNo}, UTIN={response.MessageClass.PayerUTIN} [Response Code={response.ApiResponseCode}], [Message={response.ApiResponseMessage ?? "Null"}]].");
            #endregion

            return response;

        }

        public static bool IsValidEmailAddress(string email)
        {
            const string pattern = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";

            if (string.IsNullOrEmpty(email))
            {
                return false;
            }

            return Regex.IsMatch(email, pattern);
        }

        public IQueryable<NameValue> GetIncomeSource()
        {
            return _context.BusinessTypes.Where(x => x.BusinessClassId == (int)BusinessClassification.IncomeSource).Select(x => new NameValue
            {
                Name = x.BusinessTypeName,
                Value = x.BusinessTypeId.ToString()
            }).OrderBy(x => x.Name);
        }

        public CyveNoResponse GetPayerAddress(string taxPayerReferenceNumber)
        {
            CyveNoResponse response = new CyveNoResponse();

            try
            {
                var record = _context.TaxPayers.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId
                                                        && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsActive);
                if (record == null)
                {
                    response.StatusMessage = "Unknown payer information";
                    return response;
                }

                var address = _context.Addresses.SingleOrDefault(x => x.AddressId == record.AddressId);

                if (address == null)
                {
                    response.StatusMessage = "No Information Provider";
                    return response;
                }

                var add = $"{address.HouseNo} {address.AddressLine1} {address.AddressLine2}.";

                response.Status = true;
                response.StatusMessage = "Tranaction Successful.";
                response.ResponseObject = add;
            }
            catch (DbEntityValidationException ex)
            {
                var messages = ex.Humanize();
                response.StatusMessage = messages.ToJsonString(true);
                CyveNoLog.Log.Error(messages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                ex.LogException();
            }


            return response;
        }

        



        public async Task<Response<string>> SendApprovedDirectAssessmentToRecipentEmailAsync(string payerIdentifier = null, string assTypeId = null)
        {
            Response<string> response = new Response<string>();
            try
            {
                var result = _context.GetDirectAssessmentDataToSendForPaymentCode(payerIdentifier, assTypeId);

                if (result != null)
                {
                    response = await SendApprovedReportToRecipentEmail(result);
                }

                if (result == null || result.Count == 0)
                {
                    response.StatusMessage = "There are currently no new assessment generated.";
                    response.Status = true;
                }
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                ex.LogException();
            }

            return response;
        }

        public async Task<Response<string>> SendApprovedAssessmentToRecipentEmailAsync(string payerIdentifier = null, string assTypeId = null)
        {
            Response<string> response = new Response<string>();
            try
            {
                var agencyAssessments = _context.GetAgencyAssessmentsToSendForPaymentCode(payerIdentifier, assTypeId);

                if (agencyAssessments != null)
                {
                    response = await SendApprovedReportToRecipentEmail(agencyAssessments);
                }

                if (agencyAssessments == null || agencyAssessments.Count == 0)
                {
                    response.StatusMessage = "There are currently no new assessment generated.";
                    response.Status = true;
                }
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                ex.LogException();
            }

            return response;
        }

        public async Task<MessageClass> SendApprovedAssessmentToRecipentEmails(string payerIdentifier = null)
        {
            var messageClass = new MessageClass();

            if (string.IsNullOrEmpty(payerIdentifier))
            {
                return messageClass;
            }

            return messageClass;
        }

        public async Task<MessageClass> PushApprovedAssessmentToRepository(string merchantCode)
        {
           
            var messageClass = new MessageClass();
            return messageClass;
        }

        public async Task<Assessment> UpdateAssessmentUploadAndEmailStatus(string assessRefNo, string invoiceNo = null, bool isMailSent = false)
        {
            var dbassessment = new Assessment();
            using (var context = DataContextHelper.CurrentContext)
            {
                dbassessment = context.Assessments.SingleOrDefault(x => x.AssessmentNo == assessRefNo);
                if (dbassessment == null)
                {
                    return null;
                }

                dbassessment.IsUploaded = true;
                dbassessment.IsMailSent = isMailSent;

                if (!string.IsNullOrEmpty(invoiceNo))
                {
                    dbassessment.PaymentCode = invoiceNo;
                }

                await context.SaveChangesAsync();

            }

            return dbassessment;
        }
    }
}
