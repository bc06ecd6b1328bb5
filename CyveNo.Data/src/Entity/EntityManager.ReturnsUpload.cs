/*
 * Stages uploaded returns before they become permanent records, and checks single uploaded rows.
 * The two Insert methods write one EmployeeAnnualReturnsTempSummary with its child rows in a
 * single save. They tag every row of a call with one shared batch id and a fresh transaction id,
 * and on success return the new summary id. Monthly uploads use the same staging types, marked
 * with ReturnsType Monthly. The remaining methods load a summary with its rows, write a detached
 * summary back with its processed count, validate one uploaded row, and fold an existing return's
 * gross income into a row.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Stages an annual batch for the given tax year. The period lookup runs before the
        /// empty-list check, and a year with no fiscal period yields PeriodID 0 from
        /// FirstOrDefault, which is stored on the summary and every row without an error.
        /// </summary>
        public CyveNoResponse<long> InsertAnnualReturnsSelfServiceTemp(List<AnnualReturnsSelfServiceTempDto> annualReturns,
            string taxAgentReferenceNumber, int period, string user, string regMode)
        {
            int periodID = _context.FiscalPeriods.Where(x => x.TaxYear == period).Select(x => x.PeriodID).FirstOrDefault();

            var response = new CyveNoResponse<long>();

            // A null or empty list returns at once with a message and without Status being set to
            // true; nothing is written.
            if (annualReturns == null || !annualReturns.Any())
            {
                response.StatusMessage = "User list cannot be empty";
                return response;
            }

            try
            {
                // RecordCount holds the uploaded row count and ProcessedCount starts at 0;
                // UpdateEmployeeAnnualReturnsTempSummary later sets it from the row count.
                var employeesSummary = new EmployeeAnnualReturnsTempSummary
                {
                    TaxAgentReferenceNumber = taxAgentReferenceNumber,
                    PeriodID = periodID,
                    Year = period,
                    RecordCount = annualReturns.Count,
                    ProcessedCount = 0,
                    CreatedBy = user,
                    CreatedDate = DateTime.Now,
                    ReturnsType = (int)EmployeeReturnsType.Annual
                };

                // One 32-character hex id in "N" format is shared by all rows of this upload,
                // while each row gets its own TransactionId Guid; the Process methods copy both
                // onto the saved returns.
                string batchId = Guid.NewGuid().ToString("N");
                employeesSummary.EmployeeAnnualReturnsTemps = annualReturns.Select(item => new EmployeeAnnualReturnsTemp
                {
                    TaxAgentReferenceNumber = taxAgentReferenceNumber,
                    BatchId = batchId,
                    Utin = item.Utin,
                    Surname = item.Surname,
                    Othernames = item.Othernames,
                    StaffId = item.StaffId,
                    Months = item.Months,
                    Income = item.Income,
                    PeriodID = periodID,
                    Year = period,
                    TaxDeducted = item.TaxDeducted,
                    BenefitInKind = item.BenefitInKind,
                    Pension = item.Pension,
                    HealthInsurance = item.HealthInsurance,
                    HousingFund = item.HousingFund,
                    LifeAssurance = item.LifeAssurance,
                    RegMode = regMode,
                    CreatedDate = employeesSummary.CreatedDate,
                    CreatedBy = employeesSummary.CreatedBy,
                    TransactionId = Guid.NewGuid(),
                    MerchantId = _merchant.MerchantId,
                    ReturnsType = (int)EmployeeReturnsType.Annual
                }).ToList();

                // Adding only the summary is enough, because the rows in its collection are
                // inserted with it in the same SaveChanges.
                _context.EmployeeAnnualReturnsTempSummaries.Add(employeesSummary);

                _context.SaveChanges();

                response.Status = true;
                response.StatusMessage = "Annual Returns Submitted Successfully";
                // Read after SaveChanges, so the caller gets the saved summary's id for a later
                // GetEmployeeAnnualReturnsTempSummary call.
                response.ResponseObject = employeesSummary.EmployeeTempSummaryId;

            }
            catch (DbEntityValidationException ex)
            {
                // Validation errors are serialised for both the response and the log; the general
                // catch below returns only the exception message.
                List<NameValue> errors = ex.Humanize();
                response.StatusMessage = errors.ToJsonString();
                CyveNoLog.Log.Error(errors.ToJsonString());
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }

            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// Stages a monthly batch: the rows in annualReturns go into the same staging summary and
        /// row types as annual uploads, told apart by ReturnsType Monthly.
        /// </summary>
        public CyveNoResponse<long> InsertMonthlyReturnsTemp(List<MonthlyReturnsTempDto> annualReturns, AgentReturnsInfoDto agentInfo, ServiceUserInfo userInfo)
        {
            var response = new CyveNoResponse<long>();

            if (annualReturns == null || !annualReturns.Any())
            {
                response.StatusMessage = "User list cannot be empty";
                return response;
            }

            try
            {
                // The month comes from Period.Value and the year from Period.Name; the year
                // selects the fiscal period, and the month is stored on each row as its Months
                // text, so month 3 becomes "3".
                int month = agentInfo.Period.Value;
                int year = agentInfo.Period.Name;

                // SingleOrDefault returns null when no fiscal period has this tax year, which is
                // handled just below, and throws when more than one does, which the general catch
                // turns into a failed response.
                FiscalPeriod fiscalPeriod = _context.FiscalPeriods.SingleOrDefault(x => x.TaxYear == year);

                if (fiscalPeriod == null)
                {
                    response.StatusMessage = "Unknown Returns Period";
                    return response;
                }

                // Creator label in the form Fullname<Username>, stored on the summary and every
                // row.
                string user = userInfo.Fullname + "<" + userInfo.Username + ">";

                var employeesSummary = new EmployeeAnnualReturnsTempSummary
                {
                    TaxAgentReferenceNumber = agentInfo.TaxAgentReferenceNumber,
                    PeriodID = fiscalPeriod.PeriodID,
                    Year = fiscalPeriod.TaxYear,
                    RecordCount = annualReturns.Count,
                    ProcessedCount = 0,
                    CreatedBy = user,
                    CreatedDate = DateTime.Now,
                    ReturnsType = (int)EmployeeReturnsType.Monthly
                };

                string batchId = Guid.NewGuid().ToString("N");
                // Period takes agentInfo.PeriodValue, and RegMode is "SS" for self-service users
                // and "TO" otherwise, whereas the annual method takes RegMode from its caller.
                employeesSummary.EmployeeAnnualReturnsTemps = annualReturns.Select(item => new EmployeeAnnualReturnsTemp
                {
                    TaxAgentReferenceNumber = agentInfo.TaxAgentReferenceNumber,
                    BatchId = batchId,
                    Utin = item.Utin,
                    Surname = item.Surname,
                    Othernames = item.Othernames,
                    StaffId = item.StaffId,
                    Income = item.Income,
                    Months = $"{month}",
                    Period = agentInfo.PeriodValue,
                    PeriodID = fiscalPeriod.PeriodID,
                    Year = fiscalPeriod.TaxYear,
                    TaxDeducted = item.TaxDeducted,
                    BenefitInKind = item.BenefitInKind,
                    Pension = item.Pension,
                    HealthInsurance = item.HealthInsurance,
                    HousingFund = item.HousingFund,
                    LifeAssurance = item.LifeAssurance,
                    RegMode = userInfo.IsSelfServiceUser ? "SS" : "TO",
                    CreatedDate = employeesSummary.CreatedDate,
                    CreatedBy = employeesSummary.CreatedBy,
                    TransactionId = Guid.NewGuid(),
                    MerchantId = _merchant.MerchantId,
                    ReturnsType = (int)EmployeeReturnsType.Monthly
                }).ToList();

                _context.EmployeeAnnualReturnsTempSummaries.Add(employeesSummary);

                _context.SaveChanges();

                response.Status = true;
                response.StatusMessage = "Monthly Returns Submission Successful";
                response.ResponseObject = employeesSummary.EmployeeTempSummaryId;

            }
            catch (DbEntityValidationException ex)
            {
                List<NameValue> errors = ex.Humanize();
                response.StatusMessage = errors.ToJsonString();
                CyveNoLog.Log.Error(errors.ToJsonString());
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }

            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// Eager-loads the tax agent and the staged rows, so EmployeeAnnualReturnsTemps is already
        /// populated on the result; returns null when no summary has the id.
        /// </summary>
        public EmployeeAnnualReturnsTempSummary GetEmployeeAnnualReturnsTempSummary(long employeeTempSummaryId)
        {
            return _context.EmployeeAnnualReturnsTempSummaries.Where(x => x.EmployeeTempSummaryId == employeeTempSummaryId)
                .Include(x => x.TaxAgent).Include(x => x.EmployeeAnnualReturnsTemps).SingleOrDefault();
        }

        /// <summary>
        /// Writes back a summary obtained outside this context. Attach starts tracking it, and
        /// setting its state to Modified makes SaveChanges update every scalar column of the
        /// summary row; related rows reached by Attach are not marked modified.
        /// </summary>
        public CyveNoResponse UpdateEmployeeAnnualReturnsTempSummary(EmployeeAnnualReturnsTempSummary employeeAnnualReturnsTempSummary)
        {
            var response = new CyveNoResponse();

            try
            {
                // Attach throws if another instance with the same key is already tracked; the
                // general catch reports that as a failed response.
                _context.EmployeeAnnualReturnsTempSummaries.Attach(employeeAnnualReturnsTempSummary);
                _context.Entry(employeeAnnualReturnsTempSummary).State = EntityState.Modified;
                // Set after the state change but still saved, because the whole entity is marked
                // Modified; a null row collection throws here and is caught below.
                employeeAnnualReturnsTempSummary.ProcessedCount = employeeAnnualReturnsTempSummary.EmployeeAnnualReturnsTemps.Count;

                _context.SaveChanges();

                response.Status = true;
            }
            catch (DbEntityValidationException ex)
            {
                List<NameValue> errors = ex.Humanize();
                response.StatusMessage = errors.ToJsonString();
                CyveNoLog.Log.Error(errors.ToJsonString());
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }

            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return response;
        }

        /// <summary>
        /// Looks up the payer for the row's Utin through the supplied function. When the payer
        /// exists and already has a non-deleted annual return for this merchant and year, the row's
        /// Income text is replaced in place by its own amount plus that return's GrossIncome, so
        /// 500 plus 1200 gives 1700, and the same row is returned. In every other case a new empty
        /// EmployeeAnnualReturnsTemp is returned and the input is left unchanged.
        /// </summary>
        public EmployeeAnnualReturnsTemp CheckAnnualReturnsUploadType(EmployeeAnnualReturnsTemp annualReturns, int year, Func<string, TaxPayerDto> isPayerValidFunc)
        {
            TaxPayerDto payerDto = null;
            var responseData = new EmployeeAnnualReturnsTemp();
            payerDto = isPayerValidFunc(annualReturns.Utin);

            if (payerDto != null)
            {
                var employeeAnnualReturn = _context.EmployeeAnnualReturns.FirstOrDefault(
                    x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerDto.TaxPayerReferenceNumber
                         && x.Year == year && x.IsDeleted == false);

                if (employeeAnnualReturn != null)
                {
                    annualReturns.Income = (annualReturns.Income.ToDecimalOrDefault() + employeeAnnualReturn.GrossIncome.ToDecimalOrDefault()).ToString();
                    responseData = annualReturns;
                }
            }

            return responseData;
        }

        /// <summary>
        /// Validates one uploaded row and stores the result on it. Each failed check appends a line
        /// starting with a newline to a single message, so all problems are reported together
        /// rather than stopping at the first. A null row returns null; otherwise the same instance
        /// comes back with ResponseMessage and ResponseStatus set.
        /// </summary>
        public EmployeeAnnualReturnsTemp ProcessAnnualReturnsUpload(EmployeeAnnualReturnsTemp annualReturns,
            string taxAgentReferenceNumber, int year, Func<string, TaxPayerDto> isPayerValidFunc)
        {
            if (annualReturns == null) return null;

            string errorMsg = string.Empty;

            if (string.IsNullOrWhiteSpace(annualReturns.Utin))
            {
                errorMsg += "\nUtin is required";
            }

            TaxPayerDto payerDto = null;
            if (!string.IsNullOrWhiteSpace(annualReturns.Utin))
            {
                // A found payer fills in TaxPayerReferenceNumber, which ProcessAnnualReturns later
                // copies onto the saved return.
                payerDto = isPayerValidFunc(annualReturns.Utin);

                if (payerDto == null)
                {
                    errorMsg += "\nUtin [" + annualReturns.Utin + "] does not exist";
                }
                else
                {
                    annualReturns.TaxPayerReferenceNumber = payerDto.TaxPayerReferenceNumber;
                }
            }

            if (string.IsNullOrWhiteSpace(annualReturns.StaffId))
            {
                errorMsg += "\nStaff ID is required";
            }

            // Additional returns need an earlier return for the same payer and year. The row fails
            // if this agent already has a return for the staff id, if the payer has no earlier
            // return, if that return is awaiting approval, or if the months of both returns
            // together pass 13.
            if (annualReturns.ReturnsClass == (int)EmployeeReturnsClass.Additional)
            {
                var employeeAnnualReturn = _context.EmployeeAnnualReturns.FirstOrDefault(
                x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.Year == year
                     && x.StaffId == annualReturns.StaffId && x.IsDeleted == false);

                if (employeeAnnualReturn != null)
                {
                    errorMsg += "\nReturns already exist [" + employeeAnnualReturn.StaffId + " - " +
                                employeeAnnualReturn.PayerName + "]";
                }

                // Only looked up when the payer was found, so a non-null previousReturn always
                // means payerDto is set and the messages below can read it.
                EmployeeAnnualReturn previousReturn = null;

                if (payerDto != null)
                {
                    previousReturn = _context.EmployeeAnnualReturns.FirstOrDefault(
                                        x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerDto.TaxPayerReferenceNumber
                                             && x.Year == year && x.IsDeleted == false);
                }

                if (previousReturn == null && payerDto != null)
                {
                    errorMsg += $"\nNo Previous Returns found for this payer [{payerDto.PayerUtin} - {payerDto.PayerName}]. Kindly file a return before filling for Additional Returns.";
                }

                // Only an explicit false counts as awaiting approval; a previous return with
                // IsApproved null passes this check.
                if (previousReturn != null && !previousReturn.IsDeleted && previousReturn.IsApproved == false)
                {
                    errorMsg += $"\nPrevious Returns found for this payer [{payerDto.PayerUtin} - {payerDto.PayerName}] but awaiting approval . Kindly seek for approval to continue.";
                }

                // Months are added across both returns: 7 and 6 give 13 and pass, while 8 and 6
                // give 14 and fail.
                if (previousReturn != null && (previousReturn.Months.To<int>() + annualReturns.Months.To<int>()) > 13)
                {
                    errorMsg = $"{errorMsg}\nPrevious month - {previousReturn.Months.To<int>()} added with current month - {annualReturns.Months.To<int>()} exceeded the required months for this payer [{payerDto.PayerUtin} - {payerDto.PayerName}].";
                }
            }


            // Duplicate check by merchant, agent, year and staff id: annual rows match any return
            // for the year, while other types also match on the month below.
            if (annualReturns.ReturnsType == (int)EmployeeReturnsType.Annual)
            {
                var employeeAnnualReturn = _context.EmployeeAnnualReturns.FirstOrDefault(
                   x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.Year == year
                        && x.StaffId == annualReturns.StaffId && x.IsDeleted == false);

                if (employeeAnnualReturn != null)
                {
                    errorMsg += "\nReturns already exist [" + employeeAnnualReturn.StaffId + " - " +
                                employeeAnnualReturn.PayerName + "]";
                }
            }
            else
            {
                // Months is parsed here for the MonthId match, ahead of its own checks further
                // down.
                int month = annualReturns.Months.To<int>();
                var employeeMonthlyReturn = _context.EmployeeMonthlyReturns.FirstOrDefault(
                   x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.Year == year
                        && x.MonthId == month && x.StaffId == annualReturns.StaffId && x.IsDeleted == false);

                if (employeeMonthlyReturn != null)
                {
                    errorMsg += "\nReturns already exist [" + employeeMonthlyReturn.StaffId + " - " +
                                employeeMonthlyReturn.PayerName + "]";
                }
            }


            if (string.IsNullOrWhiteSpace(annualReturns.Surname))
            {
                errorMsg += "\nSurname is required";
            }

            if (string.IsNullOrWhiteSpace(annualReturns.Othernames))
            {
                errorMsg += "\nOther names is required";
            }

            // Months must be present and must be an integer that passes IsBetween(1, 12), whatever
            // the returns type.
            if (string.IsNullOrWhiteSpace(annualReturns.Months))
            {
                errorMsg += "\nMonth is required";
            }
            else if (!annualReturns.Months.IsInteger() || !annualReturns.Months.To<int>().IsBetween(1, 12))
            {
                errorMsg += "\nMonth must be an integer between 1 and 12";
            }

            // Income and TaxDeducted are mandatory, must parse as decimals, and must not be below
            // zero.
            if (string.IsNullOrWhiteSpace(annualReturns.Income))
            {
                errorMsg += "\nIncome is required";
            }
            else if (!annualReturns.Income.IsDecimal() || annualReturns.Income.ToDecimalOrDefault() < 0)
            {
                errorMsg += "\nInvalid income amount";
            }
            if (string.IsNullOrWhiteSpace(annualReturns.TaxDeducted))
            {
                errorMsg += "\nTotal Tax Deducted is required";
            }
            else if (!annualReturns.TaxDeducted.IsDecimal() || annualReturns.TaxDeducted.ToDecimalOrDefault() < 0)
            {
                errorMsg += "\nInvalid total tax deducted amount";
            }

            // The five optional amounts are checked only when filled in, and only for decimal
            // format; unlike Income, a negative value is not rejected here.
            if (!string.IsNullOrWhiteSpace(annualReturns.BenefitInKind) && !annualReturns.BenefitInKind.IsDecimal())
            {
                errorMsg += "\nInvalid benefit in kind amount";
            }
            if (!string.IsNullOrWhiteSpace(annualReturns.Pension) && !annualReturns.Pension.IsDecimal())
            {
                errorMsg += "\nInvalid pension amount";
            }
            if (!string.IsNullOrWhiteSpace(annualReturns.HealthInsurance) && !annualReturns.HealthInsurance.IsDecimal())
            {
                errorMsg += "\nInvalid health insurance amount";
            }
            if (!string.IsNullOrWhiteSpace(annualReturns.HousingFund) && !annualReturns.HousingFund.IsDecimal())
            {
                errorMsg += "\nInvalid housing fund amount";
            }
            if (!string.IsNullOrWhiteSpace(annualReturns.LifeAssurance) && !annualReturns.LifeAssurance.IsDecimal())
            {
                errorMsg += "\nInvalid life assurance amount";
            }

            // ResponseStatus is derived from the message just stored, so any appended error makes
            // it false.
            annualReturns.ResponseMessage = errorMsg;
            annualReturns.ResponseStatus = string.IsNullOrWhiteSpace(annualReturns.ResponseMessage);

            return annualReturns;
        }
    }
}
