/*
 * Issues tax clearance certificates (TCCs) and undoes the payment and assessment bookings behind a
 * TCC application. ProcessTaxCertificates is the main path: it rejects duplicates, finds the
 * taxpayer and the period's assessment, and settles freelance or dual-income payments. It then
 * builds a certificate number through GetLastGeneratedTccNo and GenerateTaxCertificateNo, fills
 * three years of payment detail, and chooses the business name and income source shown on the
 * certificate. ReversedTaxPaymentNormalisation works the other way, releasing payment amounts,
 * voiding assessments with a ledger credit and removing annual returns. Several steps call
 * SaveChanges midway, but the new certificate is only added to the context and is saved by the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Entity;
using CyveNo.Core.Domain;
using GalriNo.Modulus;
using GalriNo.Domain;
using GalriNo.Extensions;
using Microsoft.SqlServer.Server;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {

        #region TCC SERVICE
        /// <summary>
        /// Undoes the payment utilisation recorded for a TCC application and returns how many log
        /// rows were reversed. When no unreversed logs exist, it hands over to
        /// ReversedEmployeeAnnualReturns and returns that method's result instead.
        /// </summary>
        public static int ReversedTaxPaymentNormalisation(this CyveNoSuiteDataContext context, long? tccApplicationId, string userInfo = null, string reason = null)
        {
            List<TaxPaymentAssessmentLog> taxPaymentAssessmentLogs = context.TaxPaymentAssessmentLogs.Where(x => x.TccApplicationId == tccApplicationId && x.TccReversed == false).ToList();
            if (!taxPaymentAssessmentLogs.Any())
            {
                return context.ReversedEmployeeAnnualReturns(tccApplicationId,userInfo,reason);
            }
            else
            {
                foreach (TaxPaymentAssessmentLog paymentUtilization in taxPaymentAssessmentLogs)
                {

                    // The query above excludes flagged logs, so once saved a log is not reversed
                    // twice.
                    paymentUtilization.TccReversed = true;
                    var paymentNormalisation = context.PaymentNormalisations.FirstOrDefault(x => x.PaymentId == paymentUtilization.PaymentId);
                    if (paymentNormalisation != null)
                    {
                        // Releases the amount this assessment consumed: an AmountUsed of 50000
                        // with an AssessmentAmount of 20000 leaves 30000. A missing normalisation
                        // row is skipped.
                        paymentNormalisation.AmountUsed -= paymentUtilization.AssessmentAmount;
                    }

                    var assessment = context.Assessments.FirstOrDefault(x => x.AssessmentId == paymentUtilization.AssessmentId);
                    // reason is overwritten, so the "Disapproval" default also reaches the ledger
                    // remarks and later iterations.
                    reason = string.IsNullOrEmpty(reason) ? "Disapproval" : reason;
                    var userInformation = string.IsNullOrEmpty(userInfo) ? "System" : userInfo;
                    if (assessment != null)
                    {

                        assessment.IsDeleted = true;
                        assessment.IsValid = false;
                        // With no user or reason given and application 42, this reads "System, due
                        // to Disapproval of TCC Application Id: 42".
                        assessment.DeletedBy = string.Format("{0}, due to {1} of TCC Application Id: {2}",
                            userInformation, reason, tccApplicationId);
                        assessment.DeletedDate = DateTime.Now;
                        //Add General Ledger Transaction
                        GeneralLedger lastGeneralLedgerTransaction = GetLastGeneralLedgerTransaction(context, assessment.MerchantId, assessment.TaxPayerReferenceNumber);
                        // The reversal credits the assessed tax back. The new balance is the last
                        // ledger balance plus TaxPayable, with nulls treated as zero through
                        // ToDecimalOrDefault, so a last balance of -15000 and a TaxPayable of
                        // 15000 give 0. The last ledger row's Balance is read directly, so a
                        // ledger row must already exist for this taxpayer.
                        GeneralLedger assessmentReversalGeneralLedger = new GeneralLedger
                        {
                            Credit = assessment.TaxPayable,
                            Balance = lastGeneralLedgerTransaction.Balance.ToDecimalOrDefault() + assessment.TaxPayable.ToDecimalOrDefault(),
                            Debit = null,
                            TaxPayerReferenceNumber = assessment.TaxPayerReferenceNumber,
                            ReferenceNo = assessment.AssessmentNo,
                            Narration = assessment.AssessmentYear + " Assessment Reversal",
                            LedgerTransTypeId = 3,//Assessment
                            Remarks = "Tcc Application " + reason,
                            CreatedBy = string.IsNullOrEmpty(userInfo) ? "System" : userInfo,
                            MerchantId = assessment.MerchantId,
                            CreatedDate = DateTime.Now
                        };
                        context.GeneralLedgers.Add(assessmentReversalGeneralLedger);


                        // The annual return for the same taxpayer and assessment year is removed
                        // together with its items; the first non-deleted match is taken.
                        var annualReturnsRecord = context.EmployeeAnnualReturns.FirstOrDefault(x => x.TaxPayerReferenceNumber == assessment.TaxPayerReferenceNumber && x.IsDeleted == false && x.Year == assessment.AssessmentYear);

                        if (annualReturnsRecord != null)
                        {
                            List<EmployeeAnnualReturnsItem> employeeAnnualReturnsItems = context.EmployeeAnnualReturnsItems.Where(x => x.EmployeeReturnsId == annualReturnsRecord.EmployeeReturnsId).ToList();
                            if (employeeAnnualReturnsItems.Any())
                            {
                                context.EmployeeAnnualReturnsItems.RemoveRange(employeeAnnualReturnsItems);
                            }
                            context.EmployeeAnnualReturns.Remove(annualReturnsRecord);
                            // This save also commits the log, payment, assessment and ledger
                            // changes made so far in this iteration.
                            context.SaveChanges();
                            LogExtensions.Info(CyveNoLog.Log, $"Record was reversed due to Tcc reversal request sequel to approval - {annualReturnsRecord}");
                        }
                    }

                    // Because each log is saved in its own iteration, earlier logs stay reversed
                    // if a later iteration throws.
                    context.SaveChanges();
                }
                return taxPaymentAssessmentLogs.Count;
            }
        }
        /// <summary>
        /// Get Taxpayer Information
        /// </summary>
        /// <param name="context"></param>
        /// <param name="merchantId"></param>
        /// <param name="taxPayerReferenceNumber"></param>
        /// <returns></returns>
        public static TaxPayer GetTaxPayer(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber)
        {
            // SingleOrDefault returns null when no taxpayer matches and throws if the merchant has
            // more than one with that reference number.
            return context.TaxPayers.SingleOrDefault(x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
        }

        /// <summary>
        /// Get Last Generated TccNo
        /// </summary>
        /// <param name="context"></param>
        /// <param name="merchantId"></param>
        /// <returns></returns>
        public static string GetLastGeneratedTccNo(this CyveNoSuiteDataContext context, int merchantId)
        {
            // Certificate numbers start with the business partner code, the two-digit year and the
            // zero-padded day of the year; this prefix picks out today's certificates.
            var merchantCode = GetMerchantLocalSettingValue<string>(context, merchantId,
                MerchantLocalSettingEnum.BusinessPartnerCode);
            var currentDate = $"{merchantCode}{DateTime.Now:yy}{DateTime.Now.DayOfYear.ToString().PadLeft(3, '0')}";
            // The first seven characters are compared, so the prefix matches only when the partner
            // code is two characters long.
            var query = context.TaxCertificates.Where(x => x.MerchantId == merchantId && x.TccNo.Substring(0, 7) == currentDate);
            if (!query.Any())
            {
                return null;
            }
            // Numbers are compared as integers, so a longer sequence outranks a shorter one (10
            // beats 9). Convert.ToInt64 requires every matching TccNo to be all digits.
            var value = query.Select(x => x.TccNo).AsEnumerable().Max(x => Convert.ToInt64(x)).ToString();
            return value;
        }


        /// <summary>
        /// Generate TaxCertificate No
        /// </summary>
        /// <param name="context"></param>
        /// <param name="merchantId"></param>
        /// <param name="tccRefNo"></param>
        /// <returns></returns>
        public static string GenerateTaxCertificateNo(this CyveNoSuiteDataContext context, int merchantId, string tccRefNo)
        {
            // Derives the next number from the last one issued today, or starts at 1. Positions
            // follow the layout of a two-character partner code: characters 4 to 6 hold the day,
            // the digits from 7 up to the last hold the sequence, and the last is the check digit.
            // For example, a last number of "12300450073" on day 45 yields sequence "007", so 8 is
            // next, the payload ends "0458" and a new Mod10 check digit follows.
            string tccNo = null;
            long nextVal = 0;
            var merchantCode = GetMerchantLocalSettingValue<string>(context, merchantId, MerchantLocalSettingEnum.BusinessPartnerCode);
            DateTime todayDate = DateTime.Now;
            int year = Convert.ToInt32(todayDate.ToString("yy"));
            int day = todayDate.DayOfYear;
            // A missing previous number, or one no longer than the prefix, starts the sequence at
            // 1.
            if (string.IsNullOrEmpty(tccRefNo) || tccRefNo.Length <= 7)
            {
                nextVal = 1;
            }
            else
            {
                int todaysDate = Convert.ToInt32(tccRefNo.Substring(4, 3));//get the last date
                if (day != todaysDate)//if condition is false it means sequence have not started for the new date
                {
                    nextVal = 1;
                }
                else
                {
                    if (tccRefNo.Length - 8 > 0)//Condition for query a string
                    {
                        tccNo = tccRefNo.Substring(7, tccRefNo.Length - 8);//get from the where the sequence has stopped and substract the length of the BPC (3), Year code(2) 
                                                                           //and day (3) to retrieve the last number and store
                    }
                    else
                    {
                        // With exactly eight characters, the single character after the prefix is
                        // read as the sequence.
                        tccNo = tccRefNo.Substring(7);
                    }
                    nextVal = Convert.ToInt64(tccNo) + 1;//Convert the store number to integer and get the next number on sequence
                }
            }
            // The sequence is not padded, so numbers grow in length after 9, 99 and so on. The
            // Mod10 check digit over the whole payload is appended last.
            var certPayload = $"{merchantCode}{year}{day.ToString().PadLeft(3, '0')}{nextVal}";
            var mod10 = new Mod10(certPayload);
            return $"{certPayload}{mod10.CheckDigit}";
        }

        /// <summary>
        /// Gets the current signatory.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="merchantId">The merchant identifier.</param>
        /// <returns>System.Int32.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public static int GetCurrentSignatory(this CyveNoSuiteDataContext context, int merchantId)
        {
            // SingleOrDefault throws if the merchant has more than one active signatory; having
            // none raises the NullReferenceException below.
            var signatory =
                context.TaxCertificateSignatories.SingleOrDefault(x => x.IsActive && x.MerchantId == merchantId);
            if (signatory == null)
            {
                throw new NullReferenceException($"No default dignatory has being setup for merchant {merchantId}");
            }
            return signatory.SignatoryId;
        }

        /// <summary>
        /// Gets the assessments.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="taxPayerReferenceNumber">The tax payer reference number.</param>
        /// <param name="periodId">The period identifier.</param>
        /// <returns>System.Collections.Generic.List&lt;CyveNo.Core.Domain.Assessment&gt;.</returns>
        public static List<Assessment> GetTaxPaymentAssessments(this CyveNoSuiteDataContext context, string taxPayerReferenceNumber, int periodId)
        {
            // Returns null rather than an empty list when there is no unreversed utilisation for
            // the period or it has no logs. SingleOrDefault throws if more than one unreversed
            // record exists.
            var paymentUtilization = context.TaxPaymentAssessments.SingleOrDefault(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber
             && x.PeriodID == periodId && x.IsReversed == false);
            if (paymentUtilization == null)
            {
                return null;
            }
            var assessIds = paymentUtilization.TaxPaymentAssessmentLogs.Select(x => x.AssessmentId).Distinct().ToList();
            if (!assessIds.Any())
            {
                return null;
            }
            return context.Assessments.Where(x => assessIds.Contains(x.AssessmentId)).ToList();
        }

        /// <summary>
        /// Get Total Income Value From assessmentId Given
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assessmentId"></param>
        /// <returns></returns>
        public static decimal GetTotalIncome(this CyveNoSuiteDataContext context, long assessmentId)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            if (assessmentId <= 0) throw new ArgumentException("Invalid assessment ID", nameof(assessmentId));

            // The ID goes in as a SQL parameter, not concatenated into the text.
            var assessmentIdParam = new SqlParameter("@AssessmentId", assessmentId);

            // Sums five income sources for the assessment: gross amounts of income with
            // deductions, non-taxable income, business net profit, other income, and employment
            // item details reached through their parent item. Each ISNULL turns an empty source
            // into 0, so 100000 of gross income plus 20000 of net profit and nothing else gives
            // 120000.
            var result = context.Database.SqlQuery<decimal>(
                @"
        SELECT
            ISNULL((SELECT SUM(GrossAmount) FROM [Assessment].[PayerReturnsIncomeWithDeductionItems]
                    WHERE AssessmentId = @AssessmentId), 0) +
            ISNULL((SELECT SUM(Amount) FROM [Assessment].[PayerReturnsNonTaxableIncomeItems]
                    WHERE AssessmentId = @AssessmentId), 0) +
            ISNULL((SELECT SUM(NetProfit) FROM [Assessment].[PayerReturnsBusinessItems]
                    WHERE AssessmentId = @AssessmentId), 0) +
            ISNULL((SELECT SUM(Amount) FROM [Assessment].[PayerReturnsOtherIncomeItems]
                    WHERE AssessmentId = @AssessmentId), 0) +
            ISNULL((SELECT SUM(d.Amount) FROM [Assessment].[PayerReturnsEmploymentItemDetails] d
                    INNER JOIN [Assessment].[PayerReturnsEmploymentItems] e
                        ON e.PayerEmploymentItemId = d.PayerEmploymentItemId
                    WHERE e.AssessmentId = @AssessmentId), 0) AS TotalIncome", assessmentIdParam
            );
            // The SELECT always yields one row, so FirstOrDefault returns the computed total.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Process Certificates that are ready to be process: Tax Returns Filed and Taxpayer has paid all assessments.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="merchantId">The merchant identifier.</param>
        /// <param name="input">The input.</param>
        /// <param name="userInfo">The userinformation</param>
        /// <returns>CyveNo.Core.Domain.CyveNoResponse.</returns>
        public static CyveNoResponse ProcessTaxCertificates(this CyveNoSuiteDataContext context, int merchantId, TccApplication input, ServiceUserInfo userInfo)
        {
            // Status is only set to true on success; early returns carry just a message.
            var status = new CyveNoResponse();
            // A non-deleted certificate for the same taxpayer and period stops processing, and the
            // message reports the existing TccNo.
            var certificateExists = context.TaxCertificates.FirstOrDefault(x => x.MerchantId == merchantId
                                                          && x.TaxPayerReferenceNumber == input.TaxPayerReferenceNumber &&
                                                          x.PeriodID == input.PeriodID && x.IsDeleted == false);
            if (certificateExists != null)
            {
                status.StatusMessage =
                    "Tax Clearance is already processed for " + certificateExists.Lastname + " " + certificateExists.Firstname + " [Tcc No = " + certificateExists.TccNo + " ]";
                return status;
            }
            var taxPayer = context.GetTaxPayer(merchantId, input.TaxPayerReferenceNumber);

            if (taxPayer == null)
            {
                status.StatusMessage = "Tax payer record cannot be found:: " + input.TaxPayerReferenceNumber;
                return status;
            }
            var assessments = context.GetAssessmentsForTccProcessing(merchantId, taxPayer.TaxPayerReferenceNumber, input.PeriodID).ToList();

            // SingleOrDefault throws if more than one assessment matches the application period.
            var currentPeriodAssessment = assessments.SingleOrDefault(x => x.PeriodID == input.PeriodID);

            bool isFreelanceOrDualIncome = false;
            // The flag is true when any assessment is freelance or dual income; the loop stops at
            // the first such one.
            foreach (var item in assessments)
            {
                isFreelanceOrDualIncome = ((IncomeSourceClassificationType)item.IncomeSourceClassifyId).IsIn(
                    IncomeSourceClassificationType.FreeLance, IncomeSourceClassificationType.DualIncome);
                if (isFreelanceOrDualIncome)
                {
                    break;
                }
            }
            if (currentPeriodAssessment != null)
            {
                if (isFreelanceOrDualIncome)
                {
                    // Freelance and dual-income payers have their payments mapped to assessments
                    // first. A failed mapping ends processing with its message; otherwise the
                    // mapped result is passed to ProcessTaxPaymentAssessmentV2.
                    var assessmentPaymentStatus = context.ProcessAssessmentPaymentMappingV2(
                        merchantId, taxPayer.TaxPayerReferenceNumber, input.PeriodID, input.TccApplicationId);
                    if (!assessmentPaymentStatus.Status)
                    {
                        status.StatusMessage = assessmentPaymentStatus.StatusMessage;
                        return status;
                    }
                    context.ProcessTaxPaymentAssessmentV2(taxPayer.TaxPayerReferenceNumber, input.PeriodID,
                        assessmentPaymentStatus.ResponseObject, userInfo.Fullname + "<" + userInfo.Username + ">");
                }

                // Today's highest TccNo, or null, feeds GenerateTaxCertificateNo, which returns
                // the next number with its check digit.
                var taxCertificateNo = context.GetLastGeneratedTccNo(merchantId);
                taxCertificateNo = context.GenerateTaxCertificateNo(merchantId, taxCertificateNo);
                var period = context.GetCurrentFiscalYear(input.PeriodID);
                var expiryDate = period.EndPeriod;
                var taxYear = period.TaxYear + 1;
                // The issue date falls in the year after the period's tax year, on today's month
                // and day. The day is capped at that month's length, so the 31st in a 30-day month
                // becomes the 30th.
                var issuedDateString = $"{taxYear}-{DateTime.Now.Month}-{Math.Min(DateTime.Now.Day, DateTime.DaysInMonth(Convert.ToInt32(taxYear), DateTime.Now.Month))}";
                // The certificate expires a year after the period end. It is attached to the
                // context only at the end and is not saved in this method.
                var tcc = new TaxCertificate()
                {
                    MerchantId = merchantId,
                    TccNo = taxCertificateNo,
                    TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                    Utin = taxPayer.PayerUtin,
                    //Personal information
                    CourtesyTitle = taxPayer.CourtesyTitle,
                    Lastname = taxPayer.LastName,
                    Firstname = taxPayer.FirstName,
                    Othernames = taxPayer.Othernames,
                    //Business/ Contract Association/Employment Address
                    Address = taxPayer.PayerAddress,
                    //Period
                    PeriodID = input.PeriodID,
                    TaxYear = input.TaxYear,
                    //Payment Information
                    IssuedDate = Convert.ToDateTime(issuedDateString),
                    ExpiryDate = expiryDate.AddYears(1),
                    //Audit Information
                    CreatedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                    CreatedDate = DateTime.Now,
                    //Revenue Office
                    RevenueOfficeId = taxPayer.RevenueOfficeId.To<long>(),
                    ProcessingStation = taxPayer.RevenueOffice.RevenueOfficeName,
                    //Default Signatory
                    SignatoryId = context.GetCurrentSignatory(merchantId),
                    //Current Status
                    IsDeleted = false
                };
                //get three years asessment of taks payer to populate tcc certificate
                assessments =
                    context.GetAssessmentsForTccApplicationForThreeYears(merchantId,
                        taxPayer.TaxPayerReferenceNumber, input.PeriodID).ToList();
                // The list now holds the three-year assessments. Each adds a payment line, where
                // total income falls back to gross income when it is not positive and tax paid
                // includes tax credit. Each is also marked no longer fresh through a helper that
                // saves at once; those saves do not write the certificate, which is not yet in the
                // context.
                foreach (var assessment in assessments)
                {

                    tcc.TaxCertificatePaymentDetails.Add(new TaxCertificatePaymentDetail
                    {
                        AssessmentId = assessment.AssessmentId,
                        TaxYear = assessment.AssessmentYear,
                        TotalIncome = assessment.TotalIncome > 0 ? assessment.TotalIncome : assessment.GrossIncome,
                        TaxPaid = assessment.TaxPaid + assessment.TaxCredit,
                        PaymentReceipt = assessment.PaymentReceipt,
                    });
                    context.Update3YearsAssessmentUsedForCurrentTccProcess(merchantId, assessment.AssessmentNo);

                }

                // Single requires exactly one three-year assessment for the certificate's period.
                // Its business items, classification ID and income source definition drive the
                // name and source chosen below.
                var businessItems = assessments.Single(x => x.PeriodID == tcc.PeriodID).PayerReturnsBusinessItems.ToList();
                var incomeSourceClassificationType = assessments.FirstOrDefault(x => x.PeriodID == tcc.PeriodID).IncomeSourceClassification.IncomeSourceClassifyId;
                var incomeSource = assessments.FirstOrDefault(x => x.PeriodID == tcc.PeriodID).IncomeSourceClassification.IncomeSourceDefinition;
                var incomeSourceTypeName = taxPayer.Occupation ?? "Self Employed";
                string businessName, incomeSource1;

                // Business payers with the freelance or dual flag show their first business name.
                // The source is the business type, or the occupation when that is missing, with
                // "Self Employed" as the fallback.
                if (businessItems.Any() && isFreelanceOrDualIncome)//business owner and freelancer that is connected to tax agent.
                {
                    businessName = businessItems.FirstOrDefault()?.BusinessName;
                    businessName = businessName ?? "Self Employed";

                    incomeSource1 = businessItems.FirstOrDefault()?.BusinessTypeName == null
                    ? incomeSourceTypeName
                    : businessItems.FirstOrDefault()?.BusinessTypeName;
                }
                else if (!businessItems.Any() && Convert.ToInt32(incomeSourceClassificationType) == (int)IncomeSourceClassificationType.DualIncome)//freelancer that is connected to tax agent.
                {
                    businessName = taxPayer.TaxAgent?.TaxAgentName;
                    // Concatenation treats null as empty, so a payer with no agent and the
                    // occupation Trader gets " & Trader".
                    businessName =businessName +" & "+ incomeSourceTypeName;
                    incomeSource1 = "Dual Income";
                }
                else if (businessItems.Any() && Convert.ToInt32(incomeSourceClassificationType) == (int)IncomeSourceClassificationType.DualIncome)//business owner that is connected to tax agent.
                {
                    businessName = taxPayer.TaxAgent?.TaxAgentName;
                    businessName = businessName + " & " + businessItems.FirstOrDefault()?.BusinessName;
                    incomeSource1 = "Dual Income";
                }
                else if (Convert.ToInt32(incomeSourceClassificationType) == (int)IncomeSourceClassificationType.Employment)
                {
                
                    // Employment payers show their agent's name. With no agent, an approved,
                    // non-deleted annual return for the period that names an agent is used to link
                    // the taxpayer, the link is saved at once, and the taxpayer is read again to
                    // reach the agent's name. Otherwise the name is "In Employment".
                    businessName = taxPayer.TaxAgent?.TaxAgentName;
                    if (businessName == null)
                    {
                        // If the employee do not have a tax agent
                        var atr = taxPayer.EmployeeAnnualReturns
                            .Where(x => x.PeriodID == tcc.PeriodID && x.IsApproved == true && x.IsDeleted == false)
                            .FirstOrDefault();
                        if (atr?.TaxAgentReferenceNumber != null) // if the employee's atr has a tax agent
                        {
                            // assign the tax agent
                            taxPayer.TaxAgentReferenceNumber = atr.TaxAgentReferenceNumber;
                            context.SaveChanges();
                            // fecth the updated Data
                            var value = GetTaxPayer(context, merchantId, input.TaxPayerReferenceNumber);
                            // fecth the tax agent name
                            businessName = value.TaxAgent?.TaxAgentName;
                            businessName = businessName ?? taxPayer.TaxAgent?.TaxAgentName ?? "In Employment";

                            incomeSource1 = "In Employment";
                        }

                        else
                        {
                            // if the atr record do not have a tax agent 
                            businessName = businessName ?? "In Employment";
                            incomeSource1 = "In Employment";
                        }

                    }
                    else
                    {
                        businessName = businessName ?? "In Employment";
                        incomeSource1 = "In Employment";
                    }
                }
                else
                {
                    // Any other classification shows the uppercased income source definition in
                    // both fields.
                    businessName = incomeSource.ToUpperInvariant();

                    incomeSource1 = incomeSource.ToUpperInvariant();
                }
                
                //Populate business name and source so as to entirely fit in the tcc pdf document
                businessName = businessName ?? "N/A";
                incomeSource1 = incomeSource1 ?? "N/A";
                tcc.BusinessName = businessName;
                tcc.IncomeSource = incomeSource1;

                // The certificate and its payment lines are only added here, so the caller must
                // save. The response carries the new TccNo.
                context.TaxCertificates.Add(tcc);
                status.Status = true;
                status.StatusMessage = "Transaction Successful!!!";
                status.ReferenceNumber = tcc.TaxPayerReferenceNumber;
                status.ResponseObject = tcc.TccNo;
            }
            else
            {
                status.Status = false;
                // Reached when the assessments returned for TCC processing include none for the
                // application period.
                status.StatusMessage = "No Valid Three Years assesment found for the tcc application year. Contact Administrator  :: " +
                                       taxPayer.PayerUtin;
                status.ReferenceNumber = taxPayer.TaxPayerReferenceNumber;

            }

            return status;


        }

        /// <summary>
        /// Marks one assessment as used for this certificate by clearing IsFresh, then saves
        /// immediately, which also commits any other pending changes in the context.
        /// </summary>
        private static void Update3YearsAssessmentUsedForCurrentTccProcess(this CyveNoSuiteDataContext context, int merchantId, string assessmentNo)
        {
            var assessment = context.Assessments.FirstOrDefault(x => x.MerchantId == merchantId && x.AssessmentNo == assessmentNo);
            if (assessment != null)
            {
                assessment.IsFresh = false;
                context.SaveChanges();
            }

        }

        #endregion TCC SERVICE

    }
}
