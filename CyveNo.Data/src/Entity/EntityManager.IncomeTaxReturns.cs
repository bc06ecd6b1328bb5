/*
 * Creates and stores a tax assessment from a payer's submitted income tax return. The single
 * method first checks the payer, the fiscal period, student-assessment rights and any existing
 * valid assessment. It then maps each income and relief section of the view model into return item
 * entities and rejects the return when the recomputed gross income differs from the submitted
 * figure. Next it builds an Assessment with a numbered reference, attaches the items that qualify,
 * and hands a per-income-type summary to the assessment. Finally it attaches the documents saved
 * through the caller's callback, keyed by the new transaction id, and writes everything in one
 * SaveChanges call, reporting every outcome through the returned response.
 */
using GalriNo;
using GalriNo.Domain;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Exceptions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Validation;
using System.Linq;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
 #region ASSESSMENT

        /// <summary>
        /// Only the path that reaches SaveChanges sets Status to true. Each rejection returns early
        /// with just a StatusMessage, and exceptions thrown inside the try block become the message
        /// instead of propagating. The payer is looked up by input.TaxPayerReferenceNumber.
        /// </summary>
        public CyveNoResponse PostTaxPayerIncomeTaxReturns(string payerReferenceNumber, TaxPayerIncomeTaxReturnsViewModel input, ServiceUserInfo userInfo, Func<Guid,List<AssessmentDocItem>> saveDocumentsFunc)
        {
            var resp = new CyveNoResponse();
            try
            {
                // SingleOrDefault throws when more than one payer shares the reference. The
                // generic catch below turns that into the response message.
                var payer = _context.TaxPayers.SingleOrDefault(x => x.TaxPayerReferenceNumber == input.TaxPayerReferenceNumber);
                if (payer == null)
                {
                    resp.StatusMessage = "Unknown payer information";
                    return resp;
                }

                // If input.Period has no value, reading .Value throws InvalidOperationException,
                // which ends in the generic catch.
                var period =
                    _context.FiscalPeriods.SingleOrDefault(x =>
                        x.PeriodID == input.Period.Value);
                if (period == null)
                {
                    resp.StatusMessage = "Unknown assessment period";
                    return resp;
                }

                // The revenue-office check applies only to student assessments raised by users who
                // are not SuperAdmin. A null StudentAllowRevenueOffices list lets the request
                // through. Otherwise at least one listed office must be among the user's offices:
                // a list of {3, 5} with user offices {5} passes, but with {4} it is refused.
                if (input.IncomeSourceClassifyId == (int)IncomeSourceClassificationType.Student
                    && !userInfo.UserType.IsIn(UserType.SuperAdmin))
                {
                    if(input.StudentAllowRevenueOffices != null && !input.StudentAllowRevenueOffices.Any(n=>userInfo.RevenueOffices.Contains(n.Value)))
                    {
                        resp.StatusMessage = "You are not authorized to raise student assessment.";
                        resp.Status = false;
                        return resp;
                    }
                }

                // Employment returns may replace an earlier assessment for the same period, while
                // every other classification is refused if one already exists.
                bool isPartialReceiptAssessment = input.IncomeSourceClassifyId == (int)IncomeSourceClassificationType.Employment;

                Assessment existingAssessment = null;
                var incomeSrcClassId = 0;

                if (isPartialReceiptAssessment)
                {
                    var empAnnualReturn = _context.EmployeeAnnualReturns.FirstOrDefault(x =>
                        x.MerchantId == _merchant.MerchantId
                        && x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber
                        && x.PeriodID == period.PeriodID
                        && !x.IsDeleted
                    );

                    existingAssessment = _context.Assessments.FirstOrDefault(x =>
                        x.MerchantId == _merchant.MerchantId
                        && x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber
                        && x.PeriodID == period.PeriodID
                        && x.IsValid
                        && x.IncomeSourceClassifyId == (int)IncomeSourceClassificationType.Employment);
                    // The old employment assessment is only flagged here. The change is tracked by
                    // the context and is written by the same SaveChanges that stores the new
                    // assessment, so a failed save leaves the old one valid.
                    if (existingAssessment != null)
                    {
                        existingAssessment.IsValid = false;
                        existingAssessment.IsFresh = false;
                    }
                    

                    incomeSrcClassId = 7; //Annual return
                }
                else
                {
                    // Any valid, non-deleted assessment for this merchant, payer and period blocks
                    // a new one, whatever its income source classification.
                    var assessmentExist = _context.Assessments.Any(x =>
                        x.MerchantId == _merchant.MerchantId
                        && x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber
                        && x.PeriodID == period.PeriodID
                        && x.IsValid
                        && !x.IsDeleted
                    );
                    if (assessmentExist)
                    {
                        resp.StatusMessage = string.Format("Payer already assessed for year {0}", period.TaxYear);
                        return resp;
                    }
                    incomeSrcClassId = input.IncomeSourceClassifyId;
                }

                var businessItems =
                    input.BusinessIncome.MapToPayerReturnsBusinessItems();
                var employmentItems =
                    input.EmploymentIncome.MapToTaxPayerReturnsEmploymentInfo();
                var nonTaxableIncome =
                    input.NonTaxableIncome.MapToPayerReturnsNonTaxableIncomeItems();
                var incomeWithDeductionItems =
                    input.IncomeWithDeduction.MapToPayerReturnsIncomeWithDeductionItems();
                var otherIncomeItems =
                    input.OtherIncome.MapToPayerReturnsOtherIncomeItems();
                var childrenAllowanceItems =
                    input.ChildrenAllowance.MapToPayerReturnsChildrenAllowanceItems();
                var dependentRelativeItems =
                    input.DependentRelative.MapToPayerReturnsDependentRelativeItems();
                var lifeAssuranceItem = input.LifeAssurance.MapToPayerReturnsLifeAssuranceItem();
                var healthInsuranceItems =
                    input.Insurance.MapToPayerReturnsHealthInsuranceItems();
                var pensionItem = input.Pension.MapToPayerReturnsPensionItem();
                var housingFundItem = input.HousingFund.MapToPayerReturnsHousingFundItem();

                // Gross income counts only business net profit, employment detail amounts and
                // other income. For example, a net profit of 1000, employment details of 2000 and
                // 500, and other income of 300 give 3800.
                var grossIncomeFromPayerReturns = businessItems.Sum(x => x.NetProfit)
                                                  + employmentItems.Sum(k => k.PayerReturnsEmploymentItemDetails.Sum(x => x.Amount))
                                                  + otherIncomeItems.Sum(x => x.Amount);

                // Total income adds non-taxable income and the gross amounts of income with
                // deduction. Continuing the example, 200 non-taxable and 100 with deduction give
                // 4100, and this is the only stored figure computed here rather than copied from
                // TaxInfo.
                var totalIncomeFromPayerReturns = grossIncomeFromPayerReturns
                                                  + nonTaxableIncome.Sum(x => x.Amount)
                                                  + incomeWithDeductionItems.Sum(x => x.GrossAmount);

                LogExtensions.DebugFormat(CyveNoLog.Log,
                    "GrossIncome={grossIncome} AND CalculatedGrossIncome={grossIncome2}",
                    input.TaxInfo.GrossIncome, grossIncomeFromPayerReturns);
                // Both values go through the same RoundUp before comparison, so only differences
                // that survive rounding reject the return. This happens before any entity is built
                // or saved.
                if (grossIncomeFromPayerReturns.RoundUp() !=
                    input.TaxInfo.GrossIncome.RoundUp())

                {
                    resp.StatusMessage = "Gross Income Mismatch";
                    return resp;
                }

                // The value of the AssessmentFlow setting is stored on the assessment as
                // MaxApprovalCount.
                var maxApprovalCount = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum
                    .AssessmentFlow);
                // The next number is scoped to merchant, payer and period. It becomes the last
                // segment of AssessmentNo, so a count of 3 yields a number ending in "/3" after
                // the payer's UTIN and tax year.
                var assessmentCount =
                    _context.GetNextAssessmentNo(_merchant.MerchantId, payer.TaxPayerReferenceNumber,
                        input.Period.Value);
                // GrossIncome stores the submitted figure that passed the rounded check. Reliefs,
                // deductions, taxable income, credit and payable are taken from input.TaxInfo
                // without recomputation. RegMode records whether a self-service user or a tax
                // officer raised it.
                var assessment = new Assessment()
                {
                    MerchantId = _merchant.MerchantId,
                    AssessmentDate = DateTime.Now,
                    AssessmentYear = period.TaxYear,
                    AssessmentCount = assessmentCount,
                    AssessmentNo =
                        $"{payer.PayerUtin}/{period.TaxYear}/{assessmentCount}",
                    TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber,
                    PeriodID = period.PeriodID,
                    Months = 12,
                    TotalIncome = totalIncomeFromPayerReturns,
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
                    IncomeSourceClassifyId = incomeSrcClassId,
                    MaxApprovalCount = maxApprovalCount
                };
                // When no tax is required, the assessment is marked as payment-normalised and
                // takes its receipt number from the classification record. A missing
                // classification rejects the request. The lookup uses the submitted classification
                // id, not the value chosen above.
                if (!input.IsTaxRequired)
                {
                    var incSrc = _context.IncomeSourceClassifications.FirstOrDefault(x=>x.IncomeSourceClassifyId == input.IncomeSourceClassifyId);
                    if (incSrc == null)
                    {
                        resp.StatusMessage = "Unknown Income Source Classification";
                        return resp;
                    }
                    assessment.IsPaymentNormalise = true;
                    assessment.PaymentReceipt = incSrc.CustomReceiptNo;
                }
                // Every business item is attached. The type name is filled only for positive ids,
                // and the null-conditional leaves it null when no matching type exists.
                foreach (var item in businessItems)
                {
                    if (item.BusinessTypeId > 0)
                    {
                        item.BusinessTypeName = _context.BusinessTypes.Where(x => x.BusinessTypeId == item.BusinessTypeId).FirstOrDefault()?.BusinessTypeName;
                    }
                    assessment.PayerReturnsBusinessItems.Add(item);
                }

                // Employment items without an employer name, or without any positive detail
                // amount, are not attached. Their amounts still count in the gross income above
                // and in the summary below.
                foreach (var employment in
                         employmentItems
                             .Where(employment =>
                                 employment.EmployerName.IsNotNullOrWhiteSpace()))
                {
                    if (employment.PayerReturnsEmploymentItemDetails.Any(x => x.Amount > 0))
                    {
                        assessment.PayerReturnsEmploymentItems.Add(employment);
                    }
                }

                // Non-taxable, income-with-deduction, other income, children allowance and
                // dependent relative items are all attached without filtering.
                foreach (var item in
                         nonTaxableIncome)
                {
                    assessment.PayerReturnsNonTaxableIncomeItems.Add(item);
                }

                foreach (var incomeWithDeduction in incomeWithDeductionItems)
                {
                    assessment.PayerReturnsIncomeWithDeductionItems
                        .Add(incomeWithDeduction);
                }

                foreach (var otherIncome in
                         otherIncomeItems)
                {
                    assessment.PayerReturnsOtherIncomeItems.Add(otherIncome);
                }

                foreach (var childrenAllowance in
                    childrenAllowanceItems)
                {
                    assessment.PayerReturnsChildrenAllowanceItems
                        .Add(childrenAllowance);
                }

                foreach (var dependentRelative in
                    dependentRelativeItems)
                {
                    assessment.PayerReturnsDependentRelativeItems.Add(dependentRelative);
                }


                // Life assurance, pension and housing fund are single items and are attached only
                // when a name is present. Their amounts enter the summary whether or not they are
                // attached.
                if (lifeAssuranceItem.InsuranceName.IsNotNullOrWhiteSpace())
                {
                    assessment.PayerReturnsLifeAssuranceItems.Add(lifeAssuranceItem);
                }

                foreach (var healthInsurance in healthInsuranceItems)
                {
                    assessment.PayerReturnsHealthInsuranceItems.Add(healthInsurance);
                }

                if (pensionItem.ProviderName.IsNotNullOrWhiteSpace())
                {
                    assessment.PayerReturnsPensionItems.Add(pensionItem);
                }

                if (housingFundItem.ProviderName.IsNotNullOrWhiteSpace())
                {
                    assessment.PayerReturnsHousingFundItems.Add(housingFundItem);
                }

                // Each income type appears once with its total, so the dictionary initializer
                // cannot hit a duplicate-key exception. Single-item entries contribute their own
                // value, which may be zero when the section is empty.
                var summaryDictionary = new Dictionary<AssessmentIncomeTypeEnum, decimal>
                {
                    {
                        AssessmentIncomeTypeEnum.BusinessIncome,
                        businessItems.Sum(x => x.NetProfit)
                    },
                    {
                        AssessmentIncomeTypeEnum.Employment,
                        employmentItems.Sum(k => k.PayerReturnsEmploymentItemDetails.Sum(x => x.Amount))
                    },
                    {
                        AssessmentIncomeTypeEnum.NonTaxableIncome,
                        nonTaxableIncome.Sum(x => x.Amount)
                    },
                    {
                        AssessmentIncomeTypeEnum.IncomeWithDeduction,
                        incomeWithDeductionItems.Sum(x => x.GrossAmount)
                    },
                    {
                        AssessmentIncomeTypeEnum.OtherIncome,
                        otherIncomeItems.Sum(x => x.Amount)
                    },
                    {
                        AssessmentIncomeTypeEnum.ChildrenAllowance,
                        childrenAllowanceItems.Sum(x => x.Amount)
                    },
                    {
                        AssessmentIncomeTypeEnum.DependantRelativeExpense,
                        dependentRelativeItems.Sum(x => x.AmountSpent)
                    },
                    {
                        AssessmentIncomeTypeEnum.LifeAssurance,
                        lifeAssuranceItem.SumInsured
                    },
                    {
                        AssessmentIncomeTypeEnum.MedicalInsurance,
                        healthInsuranceItems.Sum(x => x.TotalDeductions)
                    },
                    {
                        AssessmentIncomeTypeEnum.PensionFund,
                        pensionItem.TotalContributions
                    },
                    {
                        AssessmentIncomeTypeEnum.HousingFund,
                        housingFundItem.TotalContributions
                    }
                };

                // The role passed on follows the same self-service test that set RegMode.
                var role = userInfo.IsSelfServiceUser
                    ? AssessmentUserRoleTypeEnum.SelfService
                    : AssessmentUserRoleTypeEnum.TaxOfficer;
                // The acting user is passed as a name formatted "Fullname<Username>" with the user
                // id as its value.
                assessment.ProcessAssessmentDetails(summaryDictionary, period, role,
                    new NameValue<long>
                        { Name = $"{userInfo.Fullname}<{userInfo.Username}>", Value = userInfo.UserId });

                // The callback runs before the save, using the transaction id generated for this
                // assessment. If the save later fails, nothing here undoes what the callback did.
                var docsResp =
                    saveDocumentsFunc.Invoke(assessment.TransactionId);

                // A null or empty result simply leaves the assessment without documents. Each
                // returned file path and file type becomes one AssessmentDocument.
                if (docsResp != null && docsResp.Any())
                {
                    LogExtensions.Debug(CyveNoLog.Log,docsResp);
                    foreach (var doci in docsResp)
                    {
                        assessment.AssessmentDocuments.Add(new AssessmentDocument
                        {
                            DocumentPath = doci.FilePath,
                            IncomeTypeId = doci.FileType
                        });
                    }
                }

                JsonConvert.SerializeObject(assessment);

                // Adding the root entity brings along its attached child items and documents.
                // SaveChanges writes them together with the flag changes on any replaced
                // assessment.
                _context.Assessments.Add(assessment);
                _context.SaveChanges();


                // On success the caller gets the payer reference and the new transaction id as a
                // string, the same id given to the document callback.
                resp.Status = true;
                resp.StatusMessage = "Transaction Successful";
                resp.ReferenceNumber = assessment.TaxPayerReferenceNumber;
                resp.ResponseObject = assessment.TransactionId.ToString();
            }
            catch (DbEntityValidationException ex)
            {
                // Entity validation failures are humanized and serialized to JSON. The same text
                // is both returned as the message and logged, followed by the full exception.
                var errMsg = ex.Humanize();
                resp.StatusMessage = errMsg.ToJsonString(true, true);
                LogExtensions.Error(CyveNoLog.Log,
                    errMsg.ToJsonString(true, true));
                LogExtensions.ErrorException(CyveNoLog.Log, "DbEntityValidationException Exception",
                    ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including one from SaveChanges, returns only the exception
                // message. The exception itself is logged.
                resp.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return resp;
        }

 #endregion
    }
}
