/*
 * Runs assessment payment workflows against remote tax services and the local data context, and
 * checks whether a taxpayer qualifies for a clearance certificate. ConfirmManualAssessment posts
 * each pending assessment with its breakdowns to the tax admin service and stores the bill number
 * that comes back. CheckPendingPayments and UpdateMerchantAsValidated sweep validated assessments
 * whose payment deadline has passed, query their payment status and post the owning merchant to a
 * second service. The PAYE methods copy the tax deducted from an approved employee annual return
 * onto an assessment that has nothing paid. ValidateClearanceCertificate gathers every failed
 * eligibility rule as a TccValidationResult, and the application lookups pair a found application
 * with the current merchant.
 */
using GalriNo.Utilities;
using GalriNo.WebApi.Clients;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager
    {
        #region Assessments
        /// <summary>
        /// Returns Status true with RRR set to the bill number of the last assessment that received
        /// one. It returns the initial false response when no pending assessments exist or none got
        /// a bill number.
        /// </summary>
        public async Task<ResponseData<Core.Domain.Dto.GenerateInvoiceResponse>> ConfirmManualAssessment(string assessmentRefNo)
        {
            // create an instance of resSpnsedata 
            var resonse = new ResponseData<Core.Domain.Dto.GenerateInvoiceResponse>(false, new Core.Domain.Dto.GenerateInvoiceResponse());

            // create an instance of mihhttp service and initialize with tax Admin base url 
            var httpService = MiHttpFactory.GetMiHttpWrapper(TaxWebApiResources.TaxAdminWebApiBaseUrl);

            // Load the pending assessments for the reference number
            var thesessments = this.GetPendingAssessments(assessmentRefNo);
            // An empty result makes no remote call and falls through to the false response at the
            // end.
            if (thesessments.Any())
            {
                // Get assessment breakdowns with tax type data for all retrieved assessment
                var assessmentBreakDowns = this.GetAssessmentBreakDownsForAssessmentNos(thesessments);

                // Holds only the most recent non-empty bill number, so bills B1 then B2 give the
                // caller RRR B2.
                string generatedBillNo = null;
                // get updated assessments 
                foreach (var assessment in thesessments)
                {
                    // Get the selected asssessment breakdowns
                    var requestObj = new
                    {
                        assesementBreakDowns = assessmentBreakDowns.Where(w => w.AssessmentNo == assessment.AssessmentNo).ToList(),
                        Assesements = assessment
                    };

                    // send breakdowns to TaxAdmin
                    var response = await httpService.HttpClient.PostAsJsonAsync(TaxWebApiResources.GenerateAssessmentInvoiceEnpoint, requestObj);
                    // Declared outside the try so the catch can prefer the server message when the
                    // body was read but a later step failed.
                    Core.Domain.Response<GenerateInvoiceResponse> mResponse = null;
                    // The post sits outside this try, so a transport failure propagates to the
                    // caller instead of becoming a false response.
                    try
                    {
                        // A body that can't be read as the expected response type throws here and
                        // reaches the catch with mResponse still null.
                        mResponse = await response.Content.ReadAsAsync<Core.Domain.Response<GenerateInvoiceResponse>>();

                        // generate PRN and record
                        if (!string.IsNullOrEmpty(mResponse?.Data?.BillNo))// invoke tax admin service and pass in asseessment and the breakdowns for payment reference
                        {
                            // Reloads the tracked entity by number so the changes land on the
                            // context's copy and are persisted by SaveChangesAsync.
                            var assmt = this.GetBy<Assessment>(m => m.AssessmentNo == assessment.AssessmentNo);
                            // The same bill number is stored as both payment reference and
                            // receipt.
                            assmt.PaymentReferenceNo = mResponse.Data.BillNo;
                            assmt.PaymentReceipt = mResponse.Data.BillNo;
                            assmt.ValidPaymentDate = mResponse.Data.ValidPaymentDate;
                            // Validated status together with ValidPaymentDate is what the payment
                            // sweeps below select on.
                            assmt.Status = (short)TransactionStatus.validated;
                            generatedBillNo = mResponse?.Data?.BillNo;

                            // Saving per assessment keeps earlier assessments updated even if a
                            // later one fails and the method returns false.
                            await this.SaveChangesAsync();
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure stops the remaining assessments. The message prefers the
                        // server's ServerMsg over the exception text.
                        resonse.Message = mResponse?.Meta?.ServerMsg ?? ex.Message;
                        return resonse;
                    }

                }

                if (!string.IsNullOrEmpty(generatedBillNo))
                {
                    var merchantResponse = new Core.Domain.Dto.GenerateInvoiceResponse { RRR = generatedBillNo };
                    return new ResponseData<Core.Domain.Dto.GenerateInvoiceResponse>(true, merchantResponse);
                }


            }

            return resonse;
        }

        /// <summary>
        /// Sweeps at most 50 overdue assessments per call, oldest CreatedDate first. It always
        /// returns true, and failures on single items are skipped without a trace in the result.
        /// </summary>
        public async Task<MessageClass> CheckPendingPayments()
        {
            var response = new ResponseData<List<Core.Assesements>>();
            var httpService = MiHttpFactory.GetMiHttpWrapper(TaxWebApiResources.TaxAdminWebApiBaseUrl);
            httpService.Token = MiToken.Empty;

            // This is the start of yesterday. An assessment qualifies when ValidPaymentDate is at
            // or before it, so a run on the 10th uses the 9th at midnight as the cutoff.
            var cancelDate = DateTime.Today.AddDays(-1);

            // Get list pending assessments which have expired
            var pendingAssessments = this.GetBasicInformation<Assessment>(x => x.Status == (short)TransactionStatus.validated
                && x.IsDeleted == false && x.ValidPaymentDate <= cancelDate)
                .OrderBy(o => o.CreatedDate)
                .Take(50)
                .Select(m => new Core.Assesements
                {
                    AssessmentDate = m.CreatedDate.Value,
                    AssessmentYear = m.AssessmentYear,
                    PaymentReferenceNo = m.PaymentReferenceNo,
                    AssessmentNo = m.AssessmentNo,
                    MDA = m.MDA.Name.ToString(),
                })
                .ToList();

            // Check remita and update local DB if payment has been made
            foreach (var assessment in pendingAssessments)
            {
                try
                {
                    // Assessments whose MDA name maps to no revenue head code are left untouched
                    // on this run.
                    assessment.RevenueHeadCode = GetRevenueHeadCode(assessment.MDA);
                    if (assessment.RevenueHeadCode != null)
                    {

                        bool paid;
                        // A failed status lookup skips only this assessment, which stays
                        // selectable on a later sweep.
                        try
                        {
                            paid = await GetMerchantTransactionStatus(assessment);
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }
                        if (paid)
                        {
                            // Paid assessments are handed to ConfirmAssessmentPayment by their
                            // payment reference.
                            await ConfirmAssessmentPayment(assessment.PaymentReferenceNo);

                        }
                        else
                        {
                            var localAssessment = this.GetBy<Assessment>(x => x.AssessmentNo == assessment.AssessmentNo);
                            localAssessment.Status = (short)TransactionStatus.validated;

                            // update merchant 
                            var merchant = this.Get<Merchant>(localAssessment.MerchantId);
                            // Replaces the wrapper for the rest of the loop, so merchant posts go
                            // to the TaxiConnect base URL rather than the tax admin one.
                            httpService = MiHttpFactory.GetMiHttpWrapper(TaxWebApiResources.TaxiConnectWebApiBaseUrl);

                            // A merchant without an external MerchantID is not posted; only the
                            // local save follows.
                            if (!string.IsNullOrEmpty(merchant.MerchantID))
                            {
                                var respone = await httpService.HttpClient.PostAsJsonAsync(TaxWebApiResources.UpdateMerchantTransactionEndpoint, merchant);
                                var mResponse2 = await respone.Content.ReadAsAsync<Core.Domain.Response<GenerateInvoiceResponse>>();

                                // Merchant status changes only on a Success return status; any
                                // other result of the post is ignored.
                                if (mResponse2.Meta.RetStatus == ResponseStatus.Success)
                                {
                                    merchant.Status = (short)TransactionStatus.validated;
                                }
                            }

                            // Saves after each unpaid assessment, so a later exception doesn't
                            // undo earlier updates.
                            await this.SaveChangesAsync();


                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere in this item, including a null merchant or response,
                    // skips to the next one.
                    continue;
                }

            }
            // The count is the number of assessments selected, not the number found paid or
            // updated.
            return new MessageClass(true, $"Check passed, checked for {pendingAssessments.Count} transactions beyond payment time");
        }

        /// <summary>
        /// Uses the same selection as CheckPendingPayments but acts only on paid assessments. It
        /// updates their local status and posts their merchant instead of calling
        /// ConfirmAssessmentPayment.
        /// </summary>
        public async Task<MessageClass> UpdateMerchantAsValidated()
        {
            var response = new ResponseData<List<Core.Assesements>>();
            var httpService = MiHttpFactory.GetMiHttpWrapper(TaxWebApiResources.TaxAdminWebApiBaseUrl);
            httpService.Token = MiToken.Empty;

            var cancelDate = DateTime.Today.AddDays(-1);

            // Get list pending assessments which have expired
            var pendingAssessments = this.GetBasicInformation<Assessment>(x => x.Status == (short)TransactionStatus.validated
                && x.IsDeleted == false && x.ValidPaymentDate <= cancelDate)
                .OrderBy(o => o.CreatedDate)
                .Take(50)
                .Select(m => new Core.Assesements
                {
                    AssessmentDate = m.CreatedDate.Value,
                    AssessmentYear = m.AssessmentYear,
                    PaymentReferenceNo = m.PaymentReferenceNo,
                    AssessmentNo = m.AssessmentNo,
                    MDA = m.MDA.Name.ToString(),
                })
                .ToList();

            // Check remita and update local DB if payment has been made
            foreach (var assessment in pendingAssessments)
            {
                try
                {
                    assessment.RevenueHeadCode = GetRevenueHeadCode(assessment.MDA);
                    if (assessment.RevenueHeadCode != null)
                    {

                        bool paid;
                        try
                        {
                            paid = await GetMerchantTransactionStatus(assessment);
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }
                        if (paid)
                        {

                            // Unpaid assessments pass through unchanged, while paid ones get this
                            // local update.
                            var localAssessment = this.GetBy<Assessment>(x => x.AssessmentNo == assessment.AssessmentNo);
                            localAssessment.Status = (short)TransactionStatus.validated;

                            // update merchant 
                            var merchant = this.Get<Merchant>(localAssessment.MerchantId);
                            // From here on every iteration posts to the TaxiConnect base URL.
                            httpService = MiHttpFactory.GetMiHttpWrapper(TaxWebApiResources.TaxiConnectWebApiBaseUrl);

                            if (!string.IsNullOrEmpty(merchant.MerchantID))
                            {
                                var respone = await httpService.HttpClient.PostAsJsonAsync(TaxWebApiResources.UpdateMerchantTransactionEndpoint, merchant);
                                var mResponse2 = await respone.Content.ReadAsAsync<Core.Domain.Response<GenerateInvoiceResponse>>();

                                if (mResponse2.Meta.RetStatus == ResponseStatus.Success)
                                {
                                    merchant.Status = (short)TransactionStatus.validated;
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    continue;
                }
                // Runs for every item that didn't throw, including those with no revenue head code
                // or not paid. The catch's continue skips this save after an error.
                await this.SaveChangesAsync();

            }
            return new MessageClass(true, $"Check passed, checked for {pendingAssessments.Count} transactions beyond payment time");
        }


        /// <summary>
        /// Credits PAYE tax deducted to an assessment with nothing paid. Nothing changes when the
        /// assessment, a matching return or a positive deduction is missing.
        /// </summary>
        private async Task UpdateMyTaxCertificate(string assessmentRefNo)
        {
            // The using disposes the context obtained here when the method ends.
            using (var context = DataContextHelper.CurrentContext)
            {
                // The query already filters on TaxPaid of zero, so the second check only adds the
                // null test.
                var assessment = await context.Assessments.FirstOrDefaultAsync(x => x.AssessmentNo == assessmentRefNo && x.TaxPaid == 0M);
                if (assessment != null && assessment.TaxPaid == 0M)
                {
                    // Load Employee Payee for TaxPayer if the assessemtn is for MyTax certificate
                    var employeeInformation = await context.EmployeeAnnualReturns.FirstOrDefaultAsync(x =>
                        x.MerchantId == this._merchant.MerchantId &&
                        x.TaxPayerReferenceNumber == assessment.TaxPayerReferenceNumber &&
                        x.Year == assessment.AssessmentYear &&
                        x.IsApproved == true && !x.IsDeleted);
                    // A return matches on this merchant, the assessment's payer reference and
                    // year, and must be approved and not deleted. For example, a 2019 return with
                    // TaxDeducted 50,000 sets TaxCredit to 50,000 and the receipt to "PAYE 2019".
                    if (employeeInformation != null && employeeInformation.TaxDeducted > 0M)
                    {
                        assessment.TaxCredit = employeeInformation.TaxDeducted;
                        assessment.PaymentReceipt = string.Format("PAYE {0}", employeeInformation.Year);
                        await context.SaveChangesAsync();
                    }

                }
            }
        }

        #endregion Assessments

        #region Applications
        /// <summary>
        /// Status is false with an empty list when no application matches. Otherwise the list holds
        /// one entry pairing the application with the current merchant reloaded by id.
        /// </summary>
        public async Task<ResponseData<List<TaxPayerInfo>>> GetTaxPayersForApplication(string sentMerchantCode)
        {
            var applicationDetials = await this.SearchForTccApplication(sentMerchantCode);
            if (applicationDetials is null)
            {
                return new ResponseData<List<TaxPayerInfo>>(false, new List<TaxPayerInfo>());
            }
            else
            {
                var taxpayerInformation = new TaxPayerInfo()
                {
                    Merchant = this.Get<Merchant>(_merchant.MerchantId),
                    TccApplication = applicationDetials
                };
                return new ResponseData<List<TaxPayerInfo>>(true, new List<TaxPayerInfo> { taxpayerInformation });
            }

        }


        /// <summary>
        /// Gets the tax payers for application.
        /// </summary>
        /// <param name="approvedTccNo">The approved TCC no.</param>
        /// <returns></returns>
        public async Task<ResponseData<List<TaxPayerInfo>>> GetTaxPayersForApplicationApproval(string approvedTccNo)
        {
            // Whatever the search returns, null included, is wrapped with Status true.
            var applicationDetials = await this.SearchForApplicationApprovalByTccNo(approvedTccNo);

            var taxpayerInformation = new TaxPayerInfo()
            {
                Merchant = this.Get<Merchant>(_merchant.MerchantId),
                TccApplication = applicationDetials
            };

            return new ResponseData<List<TaxPayerInfo>>(true, new List<TaxPayerInfo> { taxpayerInformation });
        }

        #endregion Applications

        /// <summary>
        /// Applies the same PAYE credit rules as UpdateMyTaxCertificate, but reads
        /// DataContextHelper.CurrentContext at each use instead of holding one reference.
        /// </summary>
        public async Task ModifyAssessmentAsCompletlyPaid(string assessmentRefNo)
        {
            using (DataContextHelper.CurrentContext)
            {
                // Search for Assessments
                // Filter assessements
                var assessment = await DataContextHelper.CurrentContext.Assessments.FirstOrDefaultAsync(x => x.AssessmentNo == assessmentRefNo);
                // The lifted comparison is false when no assessment is found, so a null assessment
                // exits without querying returns.
                if (assessment?.TaxPaid == 0M)
                {

                    // Load Employee Payee for TaxPayer if the assessemtn is for MyTax certificate
                    var employeeInformation = await DataContextHelper.CurrentContext.EmployeeAnnualReturns.FirstOrDefaultAsync(x =>
                        x.MerchantId == this._merchant.MerchantId &&
                        x.TaxPayerReferenceNumber == assessment.TaxPayerReferenceNumber &&
                        x.Year == assessment.AssessmentYear &&
                        x.IsApproved == true && !x.IsDeleted);
                    if (employeeInformation != null && employeeInformation.TaxDeducted > 0M)
                    {
                        assessment.TaxCredit = employeeInformation.TaxDeducted;
                        assessment.PaymentReceipt = string.Format("PAYE {0}", employeeInformation.Year);
                        await DataContextHelper.CurrentContext.SaveChangesAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Validate if the taxpayer is eligible for Clearance Certificates
        /// </summary>
        /// <param name="periodId"></param>
        /// <returns>CyveNoResponse</returns>
        public async Task<CyveNoResponse<List<TccValidationResult>>> ValidateClearanceCertificate(string taxPayerReferenceNumber,
            int periodId)
        {

            List<TccValidationResult> targetList = null;
            #region Validate Taxpayer 

            //Default type
            TccType defaultTccType = TccType.ClearanceCertificate;
            // Only activated taxpayer rows are considered, so a deactivated taxpayer is reported
            // the same way as a missing one.
            var taxPayer = await _context.TaxPayers.Where(x => x.RowStatus == EnumStatus.Activated.GetHashCode()).FirstOrDefaultAsync(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
            if (taxPayer == null)
            {
                #region MSGCODE 15001 Not a Business
                //Taxpayer doesnt have a klocal presence as an entity
                targetList = new List<TccValidationResult>
                {
                    new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.TaxpayerNotImplemented,
                        Reason =  $"{((int)ValidationMessageCodes.TaxpayerNotImplemented)} - Taxpayer not found or has been deactivated",
                        TccType = defaultTccType,
                        Validated = false
                    }
                };

                // Returning here before the period checks means GetTaxpayerMSGStatus never
                // receives a null taxpayer.
                return new CyveNoResponse<List<TccValidationResult>>
                {
                    HasError = true,
                    Message = $"{((int)ValidationMessageCodes.TaxpayerNotImplemented)} - Taxpayer not found or has been deactivated",
                    Code = ResponseCodes.TaxpayerNotFound,
                    Data = targetList,
                    TargetValidatedData = () => TargetProcessedData(targetList)
                };
                #endregion MSGCODE 15001 Not a Business
            }




            #endregion Validate Taxpayer

            // Undeclared years (2015 and 2016) are considered as expired
            if (periodId == 2015 || periodId == 2016)
            {
                #region 2015 or 2016
                // Period 2015 puts 2018 in the message and period 2016 puts 2019. This branch
                // returns at once without rule checks and without TargetValidatedData.
                var tccDesc = (periodId == 2015) ? "2018" : "2019";

                return new CyveNoResponse<List<TccValidationResult>>
                {
                    HasError = true,
                    Message = $"Company or Self employeed persons who did not file returns for {tccDesc} cannot obtain a tax clearance certificate",
                    Code = ResponseCodes.NoReturns,
                    Data = new List<TccValidationResult>
                    {
                        new TccValidationResult
                        {
                            AssessmentNo = "",
                            AssessmentYear = 0,
                            MessageCode = (int)ValidationMessageCodes.NoReturns,
                            Reason = $"{((int)ValidationMessageCodes.NoReturns)} - Company or Self employeed persons who did not file returns for {tccDesc} cannot obtain a tax clearance certificate",
                            TccType = TccType.ClearanceCertificate,
                            Validated = false
                        }
                    }
                };
                #endregion 2015 or 2016
            }
            else
            {
                //Get TaxpayerMSG Status
                TaxpayerMSGStatus taxpayerMSGStatus = await GetTaxpayerMSGStatus(periodId, taxPayer);

                //Last declared year
                var latestReturnYear = taxpayerMSGStatus.MSGCodeStatuses.Where(x => taxpayerMSGStatus.IsNew || x.HasFiledReturns).OrderBy(x => x.ReturnForYear).LastOrDefault()?.ReturnForYear;
                // ReturnForYear is text, and the strings are sorted as strings, which matches
                // numeric order for four-digit years. The latest year counts statuses with filed
                // returns, or every status when the taxpayer is new. For example, filed 2016 and
                // 2018 with 2019 unfiled gives 2018.
                var latestReturnParsed = int.TryParse(latestReturnYear, out int latestReturnInt);

                #region MSG 15002 Company hasn’t filed returns or proposals for filing returns and not registered for PAYE ( it also take care of staff that isnt registered for PAYE )

                // No countable year, an unparsable one, or a year before 2017 adds the not-filed
                // result.
                if (!latestReturnParsed || latestReturnInt < 2017)
                {
                    // Each rule appends to the same list, so one call can report several failures
                    // in the order checked here.
                    targetList = targetList.EnsureList();
                    targetList.Add(new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.HasNotFiledReturns,
                        Reason = $"{((int)ValidationMessageCodes.HasNotFiledReturns)} - Company or SEP has not filed returns for 2016",
                        TccType = TccType.ClearanceCertificate,
                        Validated = false
                    });
                }

                #endregion 15002 Company hasn’t filed returns or proposals for filing returns and not registered for PAYE




                #region MSG 15003 Company less than 3 years old

                // A new taxpayer gets this result even when the filing check passed.
                if (taxpayerMSGStatus.IsNew)
                {
                    targetList = targetList.EnsureList();
                    targetList.Add(new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.IsNew,
                        Reason =
                            $"{((int)ValidationMessageCodes.IsNew)} - The company or the self employed persons is less than {NigeriaTaxLaws.LawsNewBusinessAgeYearRange} years (+{MiUtility.WarningMargin1} months), and has not filled returns for a period of at least {MiUtility.WarningYears1} years",
                        TccType = TccType.ClearanceCertificate,
                        Validated = false
                    });
                }
                #endregion 15003 Company less than 3 years old




                #region MSG 15004

                // The remaining flags come straight from the status object, and each adds its own
                // result independently.
                if (taxpayerMSGStatus.HasDefaultedTax)
                {
                    targetList = targetList.EnsureList();
                    targetList.Add(new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.HasDefaultedTax,
                        Reason = $"{((int)ValidationMessageCodes.HasDefaultedTax)} - Company or SEP has defaulted tax. Tax payment or Appeal is required to gain a TCC",
                        TccType = TccType.ClearanceCertificate,
                        Validated = false
                    });
                }

                #endregion // 15004




                #region MSG 15005 Tax Agency

                if (taxpayerMSGStatus.IsTaxAgency)
                {
                    targetList = targetList.EnsureList();
                    targetList.Add(new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.IsTaxAgency,
                        Reason = $"{((int)ValidationMessageCodes.IsTaxAgency)} - Company or Self Employee persons is an agent for two or more tax bodies",
                        TccType = TccType.ClearanceCertificate,
                        Validated = false
                    });
                }
                #endregion // 15005 Tax Agency




                #region MSG 15006

                if (taxpayerMSGStatus.IsMajorBusiness)
                {
                    targetList = targetList.EnsureList();
                    targetList.Add(new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.IsMajorBusiness,
                        Reason = $"{((int)ValidationMessageCodes.IsMajorBusiness)} - Company or self employed persons is a major business",
                        TccType = TccType.ClearanceCertificate,
                        Validated = false
                    });

                }
                #endregion // 15006 Major business


                #region MSG 15007


                if (taxpayerMSGStatus.HasAppealedTax)
                {
                    targetList = targetList.EnsureList();
                    targetList.Add(new TccValidationResult
                    {
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.HasAppealedTax,
                        Reason = $"{((int)ValidationMessageCodes.HasAppealedTax)} - Company or self employed persons has an appeal outstanding",
                        TccType = TccType.ClearanceCertificate,
                        Validated = false
                    });
                }
                #endregion // 15007 Appeal outstanding
            }



            //If something was found
            if (targetList != null && targetList.GetList().Count > 0)
            {
                // The response message is the reason of the first failure, i.e. the earliest rule
                // in the order above that failed.
                return new CyveNoResponse<List<TccValidationResult>>
                {
                    HasError = true,
                    Message = targetList.GetList()[0].Reason,
                    Code = ResponseCodes.TaxpayerWithErrors,
                    Data = targetList,
                    TargetValidatedData = () => TargetProcessedData(targetList)
                };
            }

            //Return positive response, since no rules was failed/broken
            return new CyveNoResponse<List<TccValidationResult>>
            {
                Code = ResponseCodes.TaxpayerOkForProcessing,
                Data = new List<TccValidationResult>
                {
                    new TccValidationResult
                    {
                        // HasError is not set on this path; the single result has Validated true.
                        AssessmentNo = null,
                        AssessmentYear = 2011,
                        MessageCode = (int)ValidationMessageCodes.TaxpayerSimpleOkForProcessing,
                        Reason = $"{((int)ValidationMessageCodes.TaxpayerSimpleOkForProcessing)} - Taxpayer Pass Validation 001",
                        TccType = TccType.ClearanceCertificate,
                        Validated = true
                    }
                },
                TargetValidatedData = () => TargetProcessedData(targetList)
            };

        }


        /// <summary>
        /// Converts the ResponseData from GetTaxPayersForApplication into a CyveNoResponse. Success
        /// gives SuccessfulResult with the data; otherwise the response has TaxpayerNotFound, the
        /// original message and no data.
        /// </summary>
        async Task<CyveNoResponse<List<TaxPayerInfo>>> SearchForGeneratedTCCNoUTINAsync(string sentMerchantCode)
        {
            var payer = await this.GetTaxPayersForApplication(sentMerchantCode);

            if (payer.Status)
            {
                return new CyveNoResponse<List<TaxPayerInfo>>
                {
                    Code = ResponseCodes.SuccessfulResult,
                    Message = "Taxpayer info retrieved",
                    Data = payer.Data,
                };
            }

            return new CyveNoResponse<List<TaxPayerInfo>>
            {
                HasError = true,
                Code = ResponseCodes.TaxpayerNotFound,
                Message = payer.Message
            };
        }


        /// <summary>
        /// Delegates to SearchForGeneratedTCCNoUTINAsync without adding anything.
        /// </summary>
        public async Task<CyveNoResponse<List<TaxPayerInfo>>> GetTaxPayersOrApplicantTaxInfoAsync(string sentMerchantCode)
        {

            //Search for Generated TaxClearanceCerticates with UTIN and TCC Numbers
            var validationResult = await SearchForGeneratedTCCNoUTINAsync(sentMerchantCode);
            return validationResult;
        }


    }
}
