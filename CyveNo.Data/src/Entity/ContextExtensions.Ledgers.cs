/*
 * These extension methods turn assessments and payments into ledger DTOs and post those DTOs as
 * general or tax agent ledger rows with running balances. They also reverse the annual returns and
 * assessments behind an approved Tcc application. The Map methods build GeneralLedgerDto or
 * TaxAgentLedgerDto lists. The posting methods read the last stored balance per reference number
 * once and then carry it in a dictionary, so several entries in one call chain on each other.
 * PostToGeneralLedger, PostToTaxAgentLedger, UpdatePaymentNormalisationAmountUsed and
 * NormaliseAssessments only change tracked entities and leave SaveChanges to the caller.
 * PostReemsRecordToGeneralLedger and ReversedEmployeeAnnualReturns save themselves.
 */
using GalriNo.Utilities;
using System;
using GalriNo.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Core.Sms;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {

        /// <summary>
        /// Picks the current fiscal period, or the one found for periodId, and returns pairs of tax
        /// year and PeriodID for that year and the two before it. For a TaxYear N, the years are N,
        /// N-1 and N-2. Every FiscalPeriods row with one of those tax years is returned, so a year
        /// with several periods yields several pairs.
        /// </summary>
        public static List<NameValue<int, int>> GetCurrentTccAssessmentYearList(this CyveNoSuiteDataContext context, int? periodId = null)
        {
            FiscalPeriod fiscalYear = new FiscalPeriod();
            if (periodId == null)
            {
                fiscalYear = GetCurrentFiscalYear(context);
            }
            else
            {
                fiscalYear = GetCurrentFiscalYearForTheApplicationId(context, periodId);
            }

            // When the chosen lookup yields null, the method returns null rather than an empty
            // list, so callers must handle both.
            if (fiscalYear == null) return null;
            var assessmentYears = new List<int>();

            var startYear = fiscalYear.TaxYear;
            // Convert.ToInt32(3) is just 3, so the loop adds startYear, startYear - 1 and
            // startYear - 2.
            for (var i = 0; i < Convert.ToInt32(3); i++)
            {
                assessmentYears.Add(startYear - i);
            }


            // The query has no OrderBy, so the pairs come back in whatever order the database
            // returns them.
            return context.FiscalPeriods.Where(x => assessmentYears.Contains(x.TaxYear)).Select(x => new NameValue<int, int>
            {
                Name = x.TaxYear,
                Value = x.PeriodID
            }).ToList();
        }

        /// <summary>
        /// Adds one AssessmentDetail per income type whose amount is above zero. Zero and negative
        /// entries are skipped, and an empty dictionary adds nothing. Details are only appended to
        /// the assessment's collection; nothing is saved.
        /// </summary>
        public static void ProcessAssessmentDetails(this Assessment assessment, Dictionary<AssessmentIncomeTypeEnum, decimal> items, FiscalPeriod period, AssessmentUserRoleTypeEnum roleTypeEnum, NameValue<long> user)
        {
            foreach (var item in items.Where(x => x.Value > decimal.Zero))
            {
                assessment.AssessmentDetails.Add(CreateAssessmentDetails(period, item.Key, item.Value, roleTypeEnum, user));
            }
        }

        /// <summary>
        /// Builds an active detail row (ItemStatus true) stamped with the period's id and tax year,
        /// the user's name as CreatedBy and the user's id as UserId. Comments stays null when this
        /// is called from ProcessAssessmentDetails.
        /// </summary>
        private static AssessmentDetail CreateAssessmentDetails(FiscalPeriod period, AssessmentIncomeTypeEnum incomeTypeEnum,
            decimal amount, AssessmentUserRoleTypeEnum roleTypeEnum, NameValue<long> user, string comments = null)
        {
            return new AssessmentDetail
            {
                IncomeTypeId = (int)incomeTypeEnum,
                PeriodID = period.PeriodID,
                AssessmentYear = period.TaxYear,
                Amount = amount,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                ItemStatus = true,
                UserRoleType = (int)roleTypeEnum,
                Comments = comments,
                UserId = user.Value
            };
        }

        /// <summary>
        /// Sets a property by name through reflection and reports whether it was found. An unknown
        /// name returns false and leaves obj unchanged. The lookup is case-sensitive, and SetValue
        /// throws for a value whose type doesn't fit or for a property with no setter.
        /// </summary>
        public static bool SetObjectProperty<TObject, TValue>(this TObject obj, string propertyName, TValue value)
           where TObject : class
        {
            // GetType reads the runtime type, so properties of a derived class are found even when
            // TObject is a base type.
            PropertyInfo prop = obj.GetType().GetProperty(propertyName);

            if (prop != null)
            {
                prop.SetValue(obj, value, null);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Reads a property by name through reflection and converts it with the To&lt;TValue&gt;
        /// extension. An unknown name gives default(TValue), so the caller cannot tell a missing
        /// property from a real default value.
        /// </summary>
        public static TValue GetObjectProperty<TObject, TValue>(this TObject obj, string propertyName)
            where TObject : class
        {
            PropertyInfo prop = obj.GetType().GetProperty(propertyName);

            if (prop != null)
            {
                return prop.GetValue(obj, null).To<TValue>();
            }

            return default(TValue);
        }

        /// <summary>
        /// Turns each DTO into a GeneralLedger row whose Balance continues from the tax payer's
        /// last stored balance, and adds all rows to the context without saving. The first DTO for
        /// a reference number reads the stored row with the highest LedgerId. Later DTOs for the
        /// same number in this call use the balance carried in the dictionary, because unsaved rows
        /// are not seen by that database query. Example: a stored balance of 100, then a debit of
        /// 30 and a credit of 50, gives balances of 70 and 120.
        /// </summary>
        public static List<GeneralLedger> PostToGeneralLedger(this CyveNoSuiteDataContext context, List<GeneralLedgerDto> ledgers)
        {
            // An empty list returns an empty list and does not touch the database.
            if (!ledgers.Any()) return new List<GeneralLedger>();

            var gelLedgers = new List<GeneralLedger>();

            var balances = new Dictionary<string, decimal>();

            foreach (var generalLedgerDto in ledgers)
            {
                // A reference number with no stored rows starts from zero.
                decimal balance = 0;

                if (balances.ContainsKey(generalLedgerDto.TaxPayerReferenceNumber))
                {
                    balance = balances[generalLedgerDto.TaxPayerReferenceNumber];
                }
                else
                {
                    var lastLedger = context.GetLastGeneralLedgerTransaction(generalLedgerDto.MerchantId, generalLedgerDto.TaxPayerReferenceNumber);

                    if (lastLedger != null) balance = lastLedger.Balance;
                }

                var generalLedger = new GeneralLedger
                {
                    ReferenceNo = generalLedgerDto.ReferenceNo,
                    Narration = generalLedgerDto.Narration,
                    LedgerTransTypeId = (int)generalLedgerDto.LedgerType,
                    TaxPayerReferenceNumber = generalLedgerDto.TaxPayerReferenceNumber,
                    MerchantId = generalLedgerDto.MerchantId
                };


                // Debits lower the balance and credits raise it, and ToDecimalOrDefault reads the
                // nullable Debit or Credit column. Any other LedgerType records no amount, and
                // Balance is not set here.
                switch (generalLedgerDto.LedgerType)
                {
                    case LedgerType.Debit:
                        generalLedger.Debit = generalLedgerDto.Amount;
                        generalLedger.Balance = balance - generalLedger.Debit.ToDecimalOrDefault();
                        generalLedger.Remarks = "Assessment Approved";
                        break;
                    case LedgerType.Credit:
                        generalLedger.Credit = generalLedgerDto.Amount;
                        generalLedger.Balance = balance + generalLedger.Credit.ToDecimalOrDefault();
                        generalLedger.Remarks = "Payment Credited";
                        break;
                    default:
                        break;
                }

                // The dictionary keeps the newest balance per reference number, so the next DTO
                // for that number builds on this row.
                if (balances.ContainsKey(generalLedger.TaxPayerReferenceNumber))
                {
                    balances[generalLedger.TaxPayerReferenceNumber] = generalLedger.Balance;
                }
                else
                {
                    balances.Add(generalLedger.TaxPayerReferenceNumber, generalLedger.Balance);
                }

                // A non-null Remarks on the DTO replaces the default text set in the switch.
                generalLedger.Remarks = generalLedgerDto.Remarks ?? generalLedger.Remarks;
                generalLedger.CreatedBy = generalLedgerDto.CreatedBy;
                generalLedger.CreatedDate = generalLedgerDto.CreatedDate;
                gelLedgers.Add(generalLedger);
            }

            context.GeneralLedgers.AddRange(gelLedgers);

            return gelLedgers;
        }

        /// <summary>
        /// Works like PostToGeneralLedger but books every DTO as a credit, whatever its LedgerType.
        /// It takes Remarks straight from the DTO and calls SaveChanges itself. Example: a stored
        /// balance of 40 and two credits of 10 for the same tax payer give 50 and then 60.
        /// </summary>
        public static List<GeneralLedger> PostReemsRecordToGeneralLedger(this CyveNoSuiteDataContext context, List<GeneralLedgerDto> ledgers)
        {
            var smsMessage = new SmsMessageClass();
            if (!ledgers.Any()) return new List<GeneralLedger>();

            var gelLedgers = new List<GeneralLedger>();

            var balances = new Dictionary<string, decimal>();

            foreach (var generalLedgerDto in ledgers)
            {
                decimal balance = 0;

                if (balances.ContainsKey(generalLedgerDto.TaxPayerReferenceNumber))
                {
                    balance = balances[generalLedgerDto.TaxPayerReferenceNumber];
                }
                else
                {
                    var lastLedger = context.GetLastGeneralLedgerTransaction(generalLedgerDto.MerchantId, generalLedgerDto.TaxPayerReferenceNumber);

                    if (lastLedger != null) balance = lastLedger.Balance;
                }

                var generalLedger = new GeneralLedger
                {
                    ReferenceNo = generalLedgerDto.ReferenceNo,
                    Narration = generalLedgerDto.Narration,
                    LedgerTransTypeId = (int)generalLedgerDto.LedgerType,
                    TaxPayerReferenceNumber = generalLedgerDto.TaxPayerReferenceNumber,
                    MerchantId = generalLedgerDto.MerchantId
                };


                generalLedger.Credit = generalLedgerDto.Amount;
                generalLedger.Balance = balance + generalLedger.Credit.ToDecimalOrDefault();

                if (balances.ContainsKey(generalLedger.TaxPayerReferenceNumber))
                {
                    balances[generalLedger.TaxPayerReferenceNumber] = generalLedger.Balance;
                }
                else
                {
                    balances.Add(generalLedger.TaxPayerReferenceNumber, generalLedger.Balance);
                }

                generalLedger.Remarks = generalLedgerDto.Remarks;
                generalLedger.CreatedBy = generalLedgerDto.CreatedBy;
                generalLedger.CreatedDate = generalLedgerDto.CreatedDate;
                gelLedgers.Add(generalLedger);
            }

            context.GeneralLedgers.AddRange(gelLedgers);
            // This save also persists any other pending changes tracked by the context.
            context.SaveChanges();

            smsMessage.StatusCode = "1";

            return gelLedgers;
        }

        /// <summary>
        /// Returns the row with the highest LedgerId for the merchant and tax payer, or null when
        /// there is none. Callers treat that row's Balance as the current balance. The query runs
        /// against the database, so it sees only saved rows.
        /// </summary>
        public static GeneralLedger GetLastGeneralLedgerTransaction(this CyveNoSuiteDataContext context, int merchantId,
            string taxPayerReferenceNumber)
        {
            return context.GeneralLedgers.Where(
                    x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
                .OrderByDescending(x => x.LedgerId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Maps each assessment to one debit DTO narrated with its assessment year. For
        /// PayerType.Self the amount is TaxPaid read through ToDecimalOrDefault; for any other
        /// payer type it is TaxPayable. createdBy falls back to the assessment's CreatedBy, and
        /// createdDate falls back to the current time.
        /// </summary>
        public static List<GeneralLedgerDto> MapToGeneralLedgerDto(this IEnumerable<Assessment> assessments, string createdBy = null,
            DateTime? createdDate = null, PayerType payerType = PayerType.Self)
        {
            return assessments.Select(assessment => new GeneralLedgerDto
            {
                MerchantId = assessment.MerchantId,
                ReferenceNo = assessment.AssessmentNo,
                TaxPayerReferenceNumber = assessment.TaxPayerReferenceNumber,
                Amount = payerType == PayerType.Self ? assessment.TaxPaid.ToDecimalOrDefault() : assessment.TaxPayable,
                LedgerType = LedgerType.Debit,
                Narration = $"{assessment.AssessmentYear} Assessment",
                CreatedBy = createdBy ?? assessment.CreatedBy,
                CreatedDate = createdDate ?? DateTime.Now
            }).ToList();
        }

        /// <summary>
        /// Produces two DTOs per assessment, all debits first and then all credits, both for
        /// TaxPaid. With no Remarks set, PostToGeneralLedger gives them its default debit and
        /// credit remarks. Posted in this order, a tax payer's balance drops and then returns to
        /// where it began. Example: a balance of 0 and a TaxPaid of 500 give -500 and then 0.
        /// </summary>
        public static List<GeneralLedgerDto> MapToGeneralLedgerDtoEmployed(this List<Assessment> assessments,
            string createdBy)
        {
            var result = new List<GeneralLedgerDto>();
            result.AddRange(assessments.Select(assessment => new GeneralLedgerDto
            {
                MerchantId = assessment.MerchantId,
                ReferenceNo = assessment.AssessmentNo,
                TaxPayerReferenceNumber = assessment.TaxPayerReferenceNumber,
                Amount = assessment.TaxPaid,
                LedgerType = LedgerType.Debit,
                Narration = $"{assessment.AssessmentYear} Assessment",
                CreatedBy = createdBy,
                CreatedDate = DateTime.Now
            }));

            result.AddRange(assessments.Select(assessment => new GeneralLedgerDto
            {
                MerchantId = assessment.MerchantId,
                ReferenceNo = assessment.AssessmentNo,
                TaxPayerReferenceNumber = assessment.TaxPayerReferenceNumber,
                Amount = assessment.TaxPaid,
                LedgerType = LedgerType.Credit,
                Narration = $"{assessment.AssessmentYear} PAYE",
                CreatedBy = createdBy,
                CreatedDate = DateTime.Now
            }));

            return result;
        }

        /// <summary>
        /// Maps each payment to one credit DTO keyed by its payment reference. The narration
        /// formats PaymentDate with the current culture's long date pattern ("D") and shows N/A for
        /// a missing payer or revenue name.
        /// </summary>
        public static List<GeneralLedgerDto> MapToGeneralLedgerDto(this IEnumerable<PaymentNormalisation> payments)
        {
            return payments.Select(payment => new GeneralLedgerDto
            {
                MerchantId = payment.MerchantId,
                TaxPayerReferenceNumber = payment.TaxPayerReferenceNumber,
                ReferenceNo = payment.PaymentReferenceNumber,
                Amount = payment.Amount,
                LedgerType = LedgerType.Credit,
                Narration = $"Payment made on {payment.PaymentDate:D} by {payment.PayerName ?? "N/A"} for {payment.RevenueName ?? "N/A"}",
                CreatedBy = payment.CreatedBy,
                CreatedDate = DateTime.Now
            }).ToList();
        }

        /// <summary>
        /// Uses the same running-balance posting as PostToGeneralLedger, keyed by
        /// TaxAgentReferenceNumber and read from TaxAgentLedgers. It sets no default Remarks and
        /// only adds the rows to the context.
        /// </summary>
        public static List<TaxAgentLedger> PostToTaxAgentLedger(this CyveNoSuiteDataContext context, List<TaxAgentLedgerDto> ledgers)
        {
            if (!ledgers.Any()) return new List<TaxAgentLedger>();

            var gelLedgers = new List<TaxAgentLedger>();

            var balances = new Dictionary<string, decimal>();

            foreach (var taxAgentLedgerDto in ledgers)
            {
                decimal balance = 0;

                if (balances.ContainsKey(taxAgentLedgerDto.TaxAgentReferenceNumber))
                {
                    balance = balances[taxAgentLedgerDto.TaxAgentReferenceNumber];
                }
                else
                {
                    // The row with the highest LedgerId for the merchant and agent is taken as the
                    // latest; when there is none, the balance starts at zero.
                    var lastLedger = context.TaxAgentLedgers.Where(
                            x => x.MerchantId == taxAgentLedgerDto.MerchantId && x.TaxAgentReferenceNumber == taxAgentLedgerDto.TaxAgentReferenceNumber)
                        .OrderByDescending(x => x.LedgerId)
                        .FirstOrDefault();

                    if (lastLedger != null) balance = lastLedger.Balance;
                }

                var generalLedger = new TaxAgentLedger
                {
                    ReferenceNo = taxAgentLedgerDto.ReferenceNo,
                    Narration = taxAgentLedgerDto.Narration,
                    LedgerTransTypeId = (int)taxAgentLedgerDto.LedgerType,
                    TaxAgentReferenceNumber = taxAgentLedgerDto.TaxAgentReferenceNumber,
                    MerchantId = taxAgentLedgerDto.MerchantId
                };


                // A debit subtracts and a credit adds, so a stored balance of 200 plus a credit of
                // 50 gives 250. Other types record no amount.
                switch (taxAgentLedgerDto.LedgerType)
                {
                    case LedgerType.Debit:
                        generalLedger.Debit = taxAgentLedgerDto.Amount;
                        generalLedger.Balance = balance - generalLedger.Debit.ToDecimalOrDefault();
                        break;
                    case LedgerType.Credit:
                        generalLedger.Credit = taxAgentLedgerDto.Amount;
                        generalLedger.Balance = balance + generalLedger.Credit.ToDecimalOrDefault();
                        break;
                    default:
                        break;
                }

                if (balances.ContainsKey(generalLedger.TaxAgentReferenceNumber))
                {
                    balances[generalLedger.TaxAgentReferenceNumber] = generalLedger.Balance;
                }
                else
                {
                    balances.Add(generalLedger.TaxAgentReferenceNumber, generalLedger.Balance);
                }

                generalLedger.Remarks = taxAgentLedgerDto.Remarks;
                generalLedger.CreatedBy = taxAgentLedgerDto.CreatedBy;
                generalLedger.CreatedDate = taxAgentLedgerDto.CreatedDate;
                gelLedgers.Add(generalLedger);
            }

            context.TaxAgentLedgers.AddRange(gelLedgers);

            return gelLedgers;
        }


        /// <summary>
        /// Builds one DTO for the agent with the given amount and direction, stamped with the
        /// current time; Remarks is left null.
        /// </summary>
        public static TaxAgentLedgerDto MapToTaxAgentLedger(this TaxAgent agent, string referenceNo, decimal amount, string narration,
            LedgerType ledgerType, string createdBy)
        {
            return new TaxAgentLedgerDto
            {
                MerchantId = agent.MerchantId,
                ReferenceNo = referenceNo,
                TaxAgentReferenceNumber = agent.TaxAgentReferenceNumber,
                Amount = amount,
                LedgerType = ledgerType,
                Narration = narration,
                CreatedBy = createdBy,
                CreatedDate = DateTime.Now
            };
        }

        /// <summary>
        /// Mirrors the general ledger payment mapping but is keyed by TaxAgentReferenceNumber, and
        /// each payment becomes a credit.
        /// </summary>
        public static List<TaxAgentLedgerDto> MapToTaxAgentLedgerDto(this IEnumerable<PaymentNormalisation> payments)
        {
            return payments.Select(payment => new TaxAgentLedgerDto
            {
                MerchantId = payment.MerchantId,
                TaxAgentReferenceNumber = payment.TaxAgentReferenceNumber,
                ReferenceNo = payment.PaymentReferenceNumber,
                Amount = payment.Amount,
                LedgerType = LedgerType.Credit,
                Narration = $"Payment made on {payment.PaymentDate:D} by {payment.PayerName ?? "N/A"} for {payment.RevenueName ?? "N/A"}",
                CreatedBy = payment.CreatedBy,
                CreatedDate = DateTime.Now
            }).ToList();
        }

        /// <summary>
        /// Maps each monthly return to a deduction account row for its TaxDeducted amount. The
        /// ReferenceNo joins PAYE, the agent's TaxAgentUtin, the year, the short month name and the
        /// return id with slashes. A null Month or TaxAgent throws NullReferenceException.
        /// </summary>
        public static List<EmployeeMonthlyDeductionAccount> MapToEmployeeMonthlyDeductionAccounts(this IEnumerable<EmployeeMonthlyReturn> monthlyReturns, string createdBy)
        {
            return monthlyReturns.Select(x => new EmployeeMonthlyDeductionAccount
            {
                MerchantId = x.MerchantId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                PeriodID = x.PeriodID,
                MonthId = x.MonthId,
                Amount = x.TaxDeducted,
                CreatedBy = createdBy,
                CreatedDate = DateTime.Now,
                Narration = $"{x.Month.MonthName} {x.Year} PAYE Deductions",
                ReferenceNo = $"PAYE/{x.TaxAgent.TaxAgentUtin}/{x.Year}/{x.Month.MonthNameShort}/{x.MonthlyReturnsId}"
            }).ToList();
        }

        /// <summary>
        /// Adds each pair's Value to the AmountUsed of the payment whose PaymentReferenceNumber
        /// equals the pair's Name, and returns how many payments changed; the changes are not
        /// saved. Names with no matching payment are ignored. Two pairs with the same Name make
        /// SingleOrDefault throw when that payment is reached.
        /// </summary>
        public static int UpdatePaymentNormalisationAmountUsed(this CyveNoSuiteDataContext context, List<NameValue<decimal>> nameValues)
        {
            var affected = 0;

            var paymentRefList = nameValues.Select(x => x.Name);

            foreach (var payment in context.PaymentNormalisations.Where(x => paymentRefList.Contains(x.PaymentReferenceNumber)))
            {
                var nameValue = nameValues.SingleOrDefault(x => x.Name == payment.PaymentReferenceNumber);

                if (nameValue != null)
                {
                    // AmountUsed accumulates, so repeating a call adds the value again; 100
                    // already used plus 50 gives 150.
                    payment.AmountUsed += nameValue.Value;
                    affected++;
                }
            }

            return affected;
        }

        /// <summary>
        /// Marks each listed assessment as payment-normalised and sets TaxPaid to TaxPayable. It
        /// stores the pair's Name as the receipt when that Name is not blank. Ids that match no
        /// assessment are skipped, and nothing is saved here.
        /// </summary>
        public static void NormaliseAssessments(this CyveNoSuiteDataContext context, List<NameValue<long>> receiptNoAndAssessId)
        {
            var assessIds = receiptNoAndAssessId.Select(x => x.Value).ToList();

            foreach (var assessment in context.Assessments.Where(x => assessIds.Contains(x.AssessmentId)))
            {
                assessment.IsPaymentNormalise = true;
                assessment.TaxPaid = assessment.TaxPayable;
                // Single throws when the same assessment id appears in more than one pair.
                var receiptNo = receiptNoAndAssessId.Single(x => x.Value == assessment.AssessmentId).Name;

                if (!string.IsNullOrWhiteSpace(receiptNo))
                {
                    assessment.PaymentReceipt = receiptNo;
                }
            }
        }

        /// <summary>
        /// For an approved Tcc application, takes the tax payer's three most recent non-deleted
        /// assessments by AssessmentDate. For each one it removes the matching annual return for
        /// that year with its items, soft-deletes the assessment, and posts a general ledger credit
        /// of its TaxPayable. Returns the SaveChanges count from the final assessment. Returns 0
        /// when no approved application matches or no assessments are found.
        /// </summary>
        public static int ReversedEmployeeAnnualReturns(this CyveNoSuiteDataContext context, long? tccApplicationId, string userInfo = null, string reason = null)
        {
            int results = 0;
            var taxPayerTccApplication = context.TccApplications.FirstOrDefault(x => x.TccApplicationId == tccApplicationId && x.IsApproved == true);
            if (taxPayerTccApplication != null)
            {
                // ToList loads every non-deleted assessment for the payer, then the sort and the
                // Take(3) run in memory.
                var validAssessmentsList = context.Assessments.Where(x => x.TaxPayerReferenceNumber == taxPayerTccApplication.TaxPayerReferenceNumber && x.IsDeleted != true).ToList().OrderByDescending(x => x.AssessmentDate).Take(3);
                foreach (var item in validAssessmentsList)
                {
                    #region NotSelfEmployed
                    // Only the first non-deleted return for the same payer and year is taken; any
                    // further return for that year stays.
                    var annualReturnsRecord = context.EmployeeAnnualReturns.FirstOrDefault(x => x.TaxPayerReferenceNumber == item.TaxPayerReferenceNumber && x.IsDeleted == false && x.Year == item.AssessmentYear);
                    if (annualReturnsRecord != null)
                    {
                        var itemsObject = context.EmployeeAnnualReturnsItems.Where(x => x.EmployeeReturnsId == annualReturnsRecord.EmployeeReturnsId).ToList();
                        if (itemsObject.Any())
                        {
                            // Items point at the return through EmployeeReturnsId, so they are
                            // removed along with it.
                            context.EmployeeAnnualReturnsItems.RemoveRange(itemsObject);
                        }

                        context.EmployeeAnnualReturns.Remove(annualReturnsRecord);

                        LogExtensions.Info(CyveNoLog.Log, $"Record was reversed due to Tcc reversal request sequel to approval - {annualReturnsRecord}");

                        // This save commits the removal before the assessment is changed, so a
                        // later failure still leaves the return deleted.
                        context.SaveChanges();
                    }
                    #endregion
                    var validAssessment = context.Assessments.FirstOrDefault(x => x.AssessmentId == item.AssessmentId);
                    // reason is reassigned inside the loop, so later passes see the defaulted
                    // value. A blank reason becomes Disapproval, and a blank user becomes System.
                    reason = string.IsNullOrEmpty(reason) ? "Disapproval" : reason;
                    string userAccessInfo = string.IsNullOrEmpty(userInfo) ? "System" : userInfo;
                    if (validAssessment != null)
                    {
                        validAssessment.IsDeleted = true;
                        validAssessment.IsValid = false;
                        validAssessment.DeletedBy = $"{userAccessInfo}, due to {reason} of TCC Application Id: {tccApplicationId}";
                        validAssessment.DeletedDate = DateTime.Now;
                        var lastGeneralLedger = context.GetLastGeneralLedgerTransaction(validAssessment.MerchantId, validAssessment.TaxPayerReferenceNumber);
                        // The credit restores the assessment's TaxPayable: a last balance of -300
                        // plus a TaxPayable of 300 gives 0. When there is no prior row, the
                        // null-conditional hands a null balance to ToDecimalOrDefault.
                        GeneralLedger generalLedger = new GeneralLedger()
                        {
                            Credit = validAssessment.TaxPayable,
                            Balance = (lastGeneralLedger?.Balance).ToDecimalOrDefault() + validAssessment.TaxPayable.ToDecimalOrDefault(),
                            Debit = null,
                            TaxPayerReferenceNumber = validAssessment.TaxPayerReferenceNumber,
                            ReferenceNo = validAssessment.AssessmentNo,
                            Narration = $"{validAssessment.AssessmentYear} Assessment Reversal",
                            LedgerTransTypeId = 3,
                            Remarks = "Tcc Application " + reason,
                            CreatedBy = string.IsNullOrEmpty(userInfo) ? "System" : userInfo,
                            MerchantId = validAssessment.MerchantId,
                            CreatedDate = DateTime.Now
                        };
                        context.GeneralLedgers.Add(generalLedger);
                    }
                    // Every pass saves and overwrites results, so only the final assessment's
                    // count is returned.
                    results = context.SaveChanges();
                }
            }
            return results;
        }
    }
}
