/*
 * Records a tax payer's annual income tax return as a new assessment and reads assessments back,
 * always scoped to the merchant held in _merchant. The posting method finds the payer and fiscal
 * period. It then either invalidates a prior valid assessment (pay simplification classification)
 * or rejects a second one for the year. It maps each return section to item entities, checks the
 * recomputed gross income against the declared one, builds and fills the assessment, attaches
 * documents saved by a caller-supplied function, and commits everything in one SaveChanges. The
 * posting method reports failures through the response's StatusMessage instead of throwing, while
 * the query methods return entities or deferred IQueryable view models.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using Newtonsoft.Json;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager
    {
        #region Assessment Management

        /// <summary>
        /// Status stays false on every early return and on caught exceptions; only a completed save
        /// sets it true and puts the new TransactionId string in ResponseObject. saveDocumentsFunc
        /// receives that TransactionId with the uploaded document details and returns the stored
        /// items to attach.
        /// </summary>
        public CyveNoResponse PostSelfServiceTaxPayerIncomeTaxReturns(string payerReferenceNumber, DirectTaxPayerIncomeTaxReturnsViewModel input, ServiceUserInfo userInfo, Func<Guid, List<DocumentUploadDetails>, List<AssessmentDocItem>> saveDocumentsFunc)
        {
            var response = new CyveNoResponse();

            try
            {
                // The reference number from the caller overrides any value in the body, so the
                // payer lookup and the saved assessment both use it.
                input.TaxPayerReferenceNumber = payerReferenceNumber;

                // SingleOrDefault throws if several payers share the reference number; that
                // exception is caught below and its message becomes the StatusMessage.
                var payer = _context.TaxPayers.SingleOrDefault(x => x.TaxPayerReferenceNumber == input.TaxPayerReferenceNumber);
                if (payer == null)
                {
                    response.StatusMessage = "Unknown payer information sent from self service: " + input.TaxPayerReferenceNumber;
                    return response;
                }

                // The period is turned into a year with Convert.ToInt32 and matched to
                // FiscalPeriods.TaxYear; a value it cannot convert throws and is reported by the
                // general catch.
                var fiscalYear = Convert.ToInt32(input.TaxFiscalPeriod);
                var period = _context.FiscalPeriods.SingleOrDefault(x => x.TaxYear == fiscalYear);
                if (period == null)
                {
                    response.StatusMessage = "Unknown assessment period";
                    return response;
                }

                // If submitting from Income Source Classification, invalidate prior assessment created.

                var isPaymentNormaliseProcged = input.IncomeSourceClassifyId == (int)IncomeSourceClassificationEnum.PaySimplification;
                // Only assigned on the pay simplification path, where it holds the prior valid
                // assessment of the same classification.
                Assessment assessment = null;
                if (isPaymentNormaliseProcged)
                {
                    var empAnnualReturn = _context.EmployeeAnnualReturns.FirstOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber && x.PeriodID == period.PeriodID && !x.IsDeleted);
                    // The found entity is tracked by the context, so clearing IsValid is written
                    // by the SaveChanges at the end together with the new assessment.
                    assessment = _context.Assessments.FirstOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber && x.PeriodID == period.PeriodID && x.IsValid && x.IncomeSourceClassifyId == (int)input.IncomeSourceClassifyId);

                    //Invalidate previous assessment done
                    if (assessment != null)
                        assessment.IsValid = false;

                }
                else
                {
                    // For other classifications only one valid, undeleted assessment per merchant,
                    // payer and period is allowed, so a second post for the year is rejected.
                    var isAssmt = _context.Assessments.Any(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber && x.PeriodID == period.PeriodID && x.IsValid && !x.IsDeleted);
                    if (isAssmt)
                    {
                        response.StatusMessage = $"Payer already assessed for year {period.TaxYear}";
                        return response;
                    }

                }

                // Each return section is mapped to its own item list or single item; the totals,
                // the income check and the attach loops below all work on these mapped objects.
                var businessItems = input.BusinessIncome.MapToPayerReturnsBusinessItems();

                var employmentItems = input.EmploymentIncome.MapToTaxPayerReturnsEmploymentInfo();

                var nonTaxableIncomeItems = input.NonTaxableIncome.MapToPayerReturnsNonTaxableIncomeItems();

                var incomeWithDeductionItems = input.IncomeWithDeduction.MapToPayerReturnsIncomeWithDeductionItems();

                var otherIncomeItems = input.OtherIncome.MapToPayerReturnsOtherIncomeItems();

                var assuranceItem = input.LifeAssurance.MapToPayerReturnsLifeAssuranceItem();

                var healthInsuranceItems = input.Insurance.MapToPayerReturnsHealthInsuranceItems();

                var pensionItem = input.Pension.MapToPayerReturnsPensionItem();

                var housingItem = input.HousingFund.MapToPayerReturnsHousingFundItem();

                // Gross income is business net profit plus every employment detail amount plus
                // other income, e.g. 100,000 + 250,000 + 10,000 = 360,000.
                var calcGrossIncome = businessItems.Sum(x => x.NetProfit) +
                                      employmentItems.Sum(x => x.PayerReturnsEmploymentItemDetails.Sum(k => k.Amount)) +
                                      otherIncomeItems.Sum(x => x.Amount);

                // Non-taxable and income-with-deduction gross amounts are added on top, e.g.
                // 360,000 + 5,000 + 20,000 = 385,000, stored as TotalIncome while the gross income
                // fields take the declared value.
                var totalIncome = calcGrossIncome +
                                  nonTaxableIncomeItems.Sum(x => x.Amount) +
                                  incomeWithDeductionItems.Sum(x => x.GrossAmount);

                LogExtensions.DebugFormat(CyveNoLog.Log, "GrossIncome={grossIncome} AND CalculatedGrossIncome={grossIncome2}", input.TaxInfo.GrossIncome, calcGrossIncome);

                // Both figures are rounded with RoundUp(0) before comparing, so the declared value
                // must agree at whole-number precision; a computed 360,000 against a declared
                // 359,000 rejects the return.
                if (calcGrossIncome.RoundUp(0) != input.TaxInfo.GrossIncome.RoundUp(0))
                {
                    response.StatusMessage = $"Gross Income {calcGrossIncome.RoundUp(0)} Mismatch with Tax Info Gross Income {input.TaxInfo.GrossIncome.RoundUp(0)}";
                    return response;
                }

                // The merchant's configured maximum approval count is copied onto the assessment
                // as MaxApprovalCount.
                var maxAppprovalCount = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.CyveNoAssessmentMaxApprovals);
                // The sequence number for this merchant, payer and period becomes AssessmentCount
                // and the last segment of AssessmentNo.
                var assessmentCount = _context.GetNextAssessmentNo(_merchant.MerchantId, payerReferenceNumber, period.PeriodID);

                // AssessmentNo is PayerUtin/TaxYear/count, e.g. UTIN U, year 2023 and count 2 give
                // U/2023/2. Months is fixed at 12 and RegMode is SS for self-service users, TO
                // otherwise.
                var newAssessment = new Assessment
                {
                    MerchantId = _merchant.MerchantId,
                    AssessmentDate = DateTime.Now,
                    AssessmentYear = period.TaxYear,
                    AssessmentCount = assessmentCount,
                    AssessmentNo = $"{payer.PayerUtin}/{period.TaxYear}/{assessmentCount}",
                    TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber,
                    PeriodID = period.PeriodID,
                    Months = 12,
                    TotalIncome = totalIncome,
                    GrossIncomeSelf = input.TaxInfo.GrossIncome,
                    GrossIncome = input.TaxInfo.GrossIncome,
                    TotalReliefs = input.TaxInfo.TotalReliefs,
                    TotalDeductions = input.TaxInfo.TotalDeductions,
                    TaxableIncome = input.TaxInfo.TaxableIncome,
                    TaxCredit = input.TaxInfo.TaxCredit,
                    TaxPayable = input.TaxInfo.TaxPayable,
                    TransactionId = Guid.NewGuid(),
                    CreatedBy = userInfo.Fullname,
                    UserId = userInfo.UserId,
                    CreatedDate = DateTime.Now,
                    IsValid = true,
                    IsFresh = true,
                    RegMode = userInfo.IsSelfServiceUser ? "SS" : "TO",
                    RevenueOfficeId = payer.RevenueOfficeId.To<int>(),
                    IncomeSourceClassifyId = (int)input.IncomeSourceClassifyId,
                    PaymentCode = input.TaxInfo.PaymentCode,
                    MaxApprovalCount = maxAppprovalCount
                };

                // When no tax is required the classification must exist; its CustomReceiptNo
                // becomes PaymentReceipt and the assessment is flagged IsPaymentNormalise.
                if (!input.IsTaxRequired)
                {
                    var inc = _context.IncomeSourceClassifications.FirstOrDefault(x => x.IncomeSourceClassifyId == input.IncomeSourceClassifyId);
                    if (inc == null)
                    {
                        response.StatusMessage = "Unknown Income Source Classification";
                        return response;
                    }

                    newAssessment.IsPaymentNormalise = true;
                    newAssessment.PaymentReceipt = inc.CustomReceiptNo;

                }

                foreach (var item in businessItems)
                {
                    if (item.BusinessTypeId > 0 || Convert.ToString(item.BusinessTypeId) != null)
                    {
                        // A business type with no matching row leaves BusinessTypeName null
                        // through the null-conditional access.
                        item.BusinessTypeName = _context.BusinessTypes.Where(x => x.BusinessTypeId == item.BusinessTypeId).FirstOrDefault()?.BusinessTypeName;

                    }
                    newAssessment.PayerReturnsBusinessItems.Add(item);
                }

                // Only items with a non-blank employer name and at least one positive detail
                // amount are attached; their amounts are counted in the gross income check above
                // either way.
                foreach (var item in employmentItems)
                {
                    if (item.EmployerName.IsNotNullOrWhiteSpace() &&
                        item.PayerReturnsEmploymentItemDetails.Any(x => x.Amount > decimal.Zero))
                        newAssessment.PayerReturnsEmploymentItems.Add(item);
                }

                foreach (var item in nonTaxableIncomeItems)
                {
                    newAssessment.PayerReturnsNonTaxableIncomeItems.Add(item);
                }

                foreach (var item in incomeWithDeductionItems)
                {
                    newAssessment.PayerReturnsIncomeWithDeductionItems.Add(item);
                }

                foreach (var item in otherIncomeItems)
                {
                    newAssessment.PayerReturnsOtherIncomeItems.Add(item);
                }

                // Life assurance, pension and housing fund are single items and are attached only
                // when their name field is non-blank.
                if (assuranceItem.InsuranceName.IsNotNullOrWhiteSpace())
                {
                    newAssessment.PayerReturnsLifeAssuranceItems.Add(assuranceItem);
                }

                foreach (var item in healthInsuranceItems)
                {
                    newAssessment.PayerReturnsHealthInsuranceItems.Add(item);
                }

                if (pensionItem.ProviderName.IsNotNullOrWhiteSpace())
                {
                    newAssessment.PayerReturnsPensionItems.Add(pensionItem);
                }

                if (housingItem.ProviderName.IsNotNullOrWhiteSpace())
                {
                    newAssessment.PayerReturnsHousingFundItems.Add(housingItem);
                }

                // Per income type totals handed to ProcessAssessmentDetails; life assurance uses
                // SumInsured, health uses TotalDeductions, and pension and housing use
                // TotalContributions, all taken from the mapped items.
                var valid = new Dictionary<AssessmentIncomeTypeEnum, decimal>
                {
                    {AssessmentIncomeTypeEnum.Business, businessItems.Sum(x => x.NetProfit)},
                    {AssessmentIncomeTypeEnum.Employment, employmentItems.Sum(m => m.PayerReturnsEmploymentItemDetails.Sum(x => x.Amount))},
                    {AssessmentIncomeTypeEnum.NonTaxable, nonTaxableIncomeItems.Sum(x => x.Amount)},
                    {AssessmentIncomeTypeEnum.Deduction, incomeWithDeductionItems.Sum(x => x.GrossAmount)},
                    {AssessmentIncomeTypeEnum.OtherIncome, otherIncomeItems.Sum(x => x.Amount)},
                    {AssessmentIncomeTypeEnum.LifeAssurance, assuranceItem.SumInsured},
                    {AssessmentIncomeTypeEnum.Health, healthInsuranceItems.Sum(x => x.TotalDeductions)},
                    {AssessmentIncomeTypeEnum.Pension, pensionItem.TotalContributions},
                    {AssessmentIncomeTypeEnum.Housing, housingItem.TotalContributions}
                };

                // Chosen from the same IsSelfServiceUser flag that sets RegMode.
                var type = userInfo.IsSelfServiceUser ? AssessmentUserRoleTypeEnum.SelfService : AssessmentUserRoleTypeEnum.TaxStaff;

                // The NameValue carries the user's display text in the form FullName<Username> and
                // the user id.
                newAssessment.ProcessAssessmentDetails(valid, period, type, new NameValue<long>
                {
                    Name = userInfo.Fullname + "<" + userInfo.Username + ">",
                    Value = userInfo.UserId
                });
                // TransactionId was set in the initializer, so the function can key stored files
                // by it before the insert; a null or empty result attaches no documents.
                var savedDocumentItems = saveDocumentsFunc(newAssessment.TransactionId, input.DocumentUploadDetails);
                if (savedDocumentItems != null && savedDocumentItems.Any())
                {
                    LogExtensions.Debug(CyveNoLog.Log, savedDocumentItems);
                    foreach (var m in savedDocumentItems)
                    {
                        // Each stored item's FilePath and FileType become the document's
                        // DocumentPath and IncomeTypeId.
                        newAssessment.AssessmentDocuments.Add(new AssessmentDocument { DocumentPath = m.FilePath, IncomeTypeId = m.FileType });
                    }
                }
                var j = JsonConvert.SerializeObject(newAssessment);
                _context.Assessments.Add(newAssessment);

                // One SaveChanges commits the new assessment, its child items and documents, and
                // any prior assessment's IsValid change.
                _context.SaveChanges();

                response.Status = true;
                response.StatusMessage = "Transaction Successful";
                response.ReferenceNumber = newAssessment.TaxPayerReferenceNumber;
                response.ResponseObject = $"{newAssessment.TransactionId}";

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException entityValidationException)
            {
                // Entity validation failures are turned into readable messages, serialized to JSON
                // for the StatusMessage and logged with the exception.
                var messages = entityValidationException.Humanize();

                response.StatusMessage = messages.ToJsonString(true, true);
                LogExtensions.Error(CyveNoLog.Log, messages.ToJsonString(true, true));
                LogExtensions.ErrorException(CyveNoLog.Log, "DbEntityValidationException Exception", entityValidationException);
            }
            catch (Exception exception)
            {
                // Only the message of any other exception reaches the caller; the full exception
                // goes to the log.
                response.StatusMessage = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return response;
        }

        /// <summary>
        /// Returns null when the id is not found under the current merchant.
        /// </summary>
        public Assessment GetAssessment(long assessmentId)
        {
            var assmt = _context.Assessments.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.AssessmentId == assessmentId);
            return assmt;
        }

        /// <summary>
        /// Looks up by the TransactionId that the posting method returns in ResponseObject.
        /// </summary>
        public Assessment GetAssessment(Guid transactionId)
        {
            var assmt = _context.Assessments.SingleOrDefault(x =>
                x.MerchantId == _merchant.MerchantId && x.TransactionId == transactionId);
            return assmt;
        }

        /// <summary>
        /// Matches only an approved, undeleted assessment that has no payment code yet; otherwise
        /// returns null.
        /// </summary>
        public Assessment GetAssessmentWithoutPaymentCode(Guid transactionId)
        {
            var assmt = _context.Assessments.SingleOrDefault(x =>
                x.MerchantId == _merchant.MerchantId && x.TransactionId == transactionId && x.PaymentCode == null && x.IsApproved == true && x.IsDeleted == false);
            return assmt;
        }

        /// <summary>
        /// Self-service users see only their own reference number; staff see assessments whose
        /// payer's revenue office is in input.RevenueOffices. The query runs only when the caller
        /// enumerates it.
        /// </summary>
        public IQueryable<AssessmentViewModel> GetAssessments(AssessmentSearchInput input)
        {
            var data = _context.Assessments
                .Where(x => x.MerchantId == _merchant.MerchantId);

            if (input.IsSelfServiceUser)
            {
                data = data.Where(x => x.TaxPayerReferenceNumber == input.ReferenceNumber);
            }
            else
            {
                data = data.Where(x => input.RevenueOffices.Contains(x.TaxPayer.RevenueOfficeId.Value));
            }

            var url = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.CyveNoHandoverSiteUrl).EnsureEndsWith('/') +
                    PageRedirectionUrl.AssessmentRepoServiceMethod;

            return data.MapToAssessmentViewModels();
        }

        /// <summary>
        /// Applies the same visibility rules as GetAssessments and returns a deferred query.
        /// </summary>
        public IQueryable<AssessmentViewModel> GetAllAssessments(AssessmentSearchInput input)
        {
            var data = _context.Assessments
                .Where(x => x.MerchantId == _merchant.MerchantId);

            if (input.IsSelfServiceUser)
            {
                data = data.Where(x => x.TaxPayerReferenceNumber == input.ReferenceNumber);
            }
            else
            {
                data = data.Where(x => input.RevenueOffices.Contains(x.TaxPayer.RevenueOfficeId.Value));
            }

            return data.MapToAssessmentViewModels();
        }

        /// <summary>
        /// Returns at most three valid, undeleted assessments, newest assessment year first.
        /// </summary>
        public IQueryable<AssessmentViewModel> ValidAssessments(string taxPayerReferenceNumber, string assessmentRefNo = null, string fiscalPeriod = null)
        {
            var data = _context.Assessments
                .Where(x => x.MerchantId == _merchant.MerchantId && x.IsValid && !x.IsDeleted);

            // A given assessment number alone selects the rows and the payer reference is ignored;
            // otherwise the payer filter applies, narrowed to one year when fiscalPeriod is
            // supplied.
            if (!string.IsNullOrEmpty(assessmentRefNo))
            {
                data = data.Where(x => x.AssessmentNo.ToString().Equals(assessmentRefNo));
            }
            else
            {
                if (!string.IsNullOrEmpty(fiscalPeriod))
                {
                    // A fiscal period that Convert.ToInt32 cannot convert throws here, since this
                    // method catches nothing.
                    var fiscalYear = Convert.ToInt32(fiscalPeriod);
                    data = data.Where(x => x.AssessmentYear.Equals(fiscalYear) && x.TaxPayerReferenceNumber.Equals(taxPayerReferenceNumber));
                }
                else
                {
                    data = data.Where(x => x.TaxPayerReferenceNumber.Equals(taxPayerReferenceNumber));
                }
            }

            return data.OrderByDescending(x => x.AssessmentYear).Take(3).MapToAssessmentViewModels();
        }

        /// <summary>
        /// An assessment number takes precedence over the payer reference; the Dispute status is
        /// passed to the mapper and the first mapped row, or null, is returned.
        /// </summary>
        public AssessmentViewModel GetAssessmentStatus(string taxPayerReferenceNumber = null, string assessmentRefNo = null)
        {
            var data = _context.Assessments
                .Where(x => x.MerchantId == _merchant.MerchantId);

            if (!string.IsNullOrEmpty(assessmentRefNo))
            {
                data = data.Where(x => x.AssessmentNo == assessmentRefNo);
            }
            else
            {
                data = data.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
            }

            return data.MapToAssessmentViewModels(AssessmentValidationTranStatus.Dispute).FirstOrDefault();
        }
        #endregion
    }
}
