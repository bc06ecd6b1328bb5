/*
 * Records one reviewer's decision on an assessment. The payer and the live-assessment count are
 * checked first, and then the assessment is found for the validation or approval stage. Next, one
 * detail row is built for each submitted income source, tagged with the reviewer's role. An
 * accepted review with changed taxable income updates gross income and tax. The approval counter
 * and the validated or approved flag are then updated, and a refusal soft-deletes the assessment.
 * The details are saved with one SaveChanges call, and any exception is returned as the response's
 * StatusMessage instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Records the validator's (or approver's) figures and comments on one assessment and moves it on: a validation
        /// counts towards the assessment's MaxApprovalCount, then the assessment waits for approval; an approval posts it
        /// to the general ledger. Changed taxable income is taxed again through <paramref name="calculateTax"/> (income, tax year).
        /// A refusal at either stage ends the assessment. ResponseObject is the TransactionId of an assessment passed on.
        /// </summary>
        public CyveNoResponse<Guid> PostAssessmentDisplayDetailsForValidation(AssessmentDisplayDetailsResponse input, string payerReferenceNumber,
            AssessmentValidationTranStatus transType, ServiceUserInfo userInfo, Func<decimal, int, decimal> calculateTax)
        {
            var result = new CyveNoResponse<Guid>();
            CyveNoLog.Log.Debug(input);
            try
            {
                // The payer must be active and belong to the current merchant. SingleOrDefault
                // throws when two rows match, and that exception ends up as the returned message
                // through the general catch.
                var entity = _context.TaxPayers.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsActive);
                if (entity == null)
                {
                    result.StatusMessage = "Unknown Payer Information";
                    return result;
                }

                // The Name of each entry in the current TCC assessment year list becomes the year
                // filter. A null list gives an empty filter, so the count below is zero.
                var years = (_context.GetCurrentTccAssessmentYearList() ?? new List<NameValue<int, int>>()).Select(x => x.Name).ToList();
                var liveAssessmentCount = _context.Assessments.Count(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber
                                                                          && x.IsValid && !x.IsDeleted && years.Contains(x.AssessmentYear));
                // Up to three live assessments in those years are allowed. A fourth one stops the
                // call before anything is changed.
                if (liveAssessmentCount > 3)
                {
                    result.StatusMessage = "Inconsistent Assessments Count. Kindly refresh the page and try again";
                    return result;
                }

                // The boolean tells GetAssessmentsForValidation whether this is the approval
                // stage. The match also requires the same payer reference and assessment id.
                var assessmentId = input.AssessmentItem?.AssessmentId;
                var assessment = GetAssessmentsForValidation(transType == AssessmentValidationTranStatus.Approval)
                    .SingleOrDefault(x => x.TaxPayerReferenceNumber == payerReferenceNumber && x.AssessmentId == assessmentId);
                if (assessment == null)
                {
                    result.StatusMessage = "Unknown Assessment Information";
                    return result;
                }

                var userRole = transType == AssessmentValidationTranStatus.Approval ? AssessmentUserRoleTypeEnum.Approver : AssessmentUserRoleTypeEnum.Validator;
                // Built in the form Fullname<Username>. It is stamped on every detail row and, on
                // refusal, on DeletedBy.
                var createdBy = userInfo.Fullname + "<" + userInfo.Username + ">";
                var incomeSources = input.IncomeSources ?? new List<AssessmentDisplayDetailsItemResponse>();
                // Every row carries the overall input.Status as its ItemStatus and the reviewer's
                // role as an int. This keeps one audit line per income source for each review
                // round.
                var assessmentDetails = incomeSources.Select(x => new AssessmentDetail
                {
                    IncomeTypeId = x.IncomeTypeId,
                    AssessmentId = assessment.AssessmentId,
                    PeriodID = assessment.PeriodID,
                    AssessmentYear = assessment.AssessmentYear,
                    Amount = x.Income,
                    Comments = x.Comments,
                    CreatedDate = DateTime.Now,
                    CreatedBy = createdBy,
                    ItemStatus = input.Status,
                    UserRoleType = (int)userRole,
                    UserId = userInfo.UserId
                }).ToList();

                // A null or empty income-source list fails here, before the assessment is touched.
                // Nothing is saved in that case.
                if (!assessmentDetails.Any())
                {
                    result.StatusMessage = "Assessment Validation Failed";
                    return result;
                }

                // Only Business, Employment and OtherIncome count towards gross income. Other
                // income types are stored as detail rows but are not summed.
                var taxableIncomes = incomeSources.Where(x => x.IncomeTypeEnum.IsIn(AssessmentIncomeTypeEnum.Business, AssessmentIncomeTypeEnum.Employment,
                    AssessmentIncomeTypeEnum.OtherIncome)).ToList();
                // Take incomes of 500,000 and 200,000 against a stored GrossIncome of 650,000. The
                // sum of 700,000 replaces the stored value, and TaxPayable is recomputed for the
                // assessment year. A refusal, or a sum equal to the stored value, skips
                // calculateTax.
                if (input.Status && taxableIncomes.Any())
                {
                    var grossIncome = taxableIncomes.Sum(x => x.Income);
                    if (grossIncome != assessment.GrossIncome)
                    {
                        assessment.GrossIncome = grossIncome;
                        assessment.TaxPayable = calculateTax(grossIncome, assessment.AssessmentYear);
                    }
                }

                // Incremented on every review, whether it is a validation, an approval or a
                // refusal.
                assessment.ApprovalCount += 1;
                switch (userRole)
                {
                    case AssessmentUserRoleTypeEnum.Validator:
                        if (!input.Status)
                        {
                            assessment.IsValidated = false;
                        }
                        else if (assessment.ApprovalCount >= Math.Max(assessment.MaxApprovalCount, 1))
                        {
                            // Math.Max treats a MaxApprovalCount of zero or less as 1, so one
                            // accepted validation is then enough. With MaxApprovalCount 2, the
                            // first acceptance gives count 1 and leaves IsValidated unchanged, and
                            // the second gives 2 and sets it true.
                            assessment.IsValidated = true;
                        }
                        break;
                    case AssessmentUserRoleTypeEnum.Approver:
                        // The approver's decision is copied directly, so a refusal stores false.
                        assessment.IsApproved = input.Status;
                        break;
                }

                if (!input.Status)
                {
                    // A refusal at either stage soft-deletes the assessment and records who
                    // deleted it and when.
                    assessment.IsValid = false;
                    assessment.IsDeleted = true;
                    assessment.DeletedBy = createdBy;
                    assessment.DeletedDate = DateTime.Now;
                }
                else if (userRole == AssessmentUserRoleTypeEnum.Approver)
                {
                    // Only an accepted approval reaches the ledger call. It runs before
                    // SaveChanges.
                    _context.PostToGeneralLedger(new List<Assessment> { assessment }.MapToGeneralLedgerDto(createdBy, DateTime.Now, PayerType.Corporate));
                }

                _context.AssessmentDetails.AddRange(assessmentDetails);
                // Persists the new detail rows together with any tracked changes to the assessment
                // in one call.
                _context.SaveChanges();
                result.Status = true;
                result.ReferenceNumber = entity.TaxPayerReferenceNumber;
                result.StatusMessage = "Transaction Successful";
                // A refusal returns Guid.Empty even though Status is true.
                result.ResponseObject = input.Status ? assessment.TransactionId : Guid.Empty;
            }
            catch (DbEntityValidationException dbEx)
            {
                // Entity validation errors are turned into readable text and returned as indented
                // JSON in StatusMessage. They are also logged.
                var errors = dbEx.Humanize();
                result.StatusMessage = errors.ToJsonString(true, true);
                CyveNoLog.Log.Error(errors.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", dbEx);
            }
            catch (Exception ex)
            {
                result.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return result;
        }
    }
}
