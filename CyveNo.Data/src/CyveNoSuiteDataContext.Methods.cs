/*
 * Tax and assessment queries on the data context. GetTinValidationResult finds the payer and the
 * merchant's CyveNoSuiteApi setting, posts the payer's JTB TIN and names to the validation
 * endpoint, and turns the reply into a message and a result. The PAYE figures run as a chain on
 * one AssessmentIncomeSource: GetAssessmentIncomeSourceByAssessmentId reads it,
 * setPensionersGrossIncome may replace GrossIncome, SetTaxInformationAfterRelief derives reliefs
 * and taxable income from GrossIncome, and GetComputePayeIncomeTaxAmount taxes TaxableIncome
 * through TaxBands, so each step needs the one before it. The two mailing lists share one filtered
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CyveNo.Core.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveNo.Data
{
    public partial class CyveNoSuiteDataContext
    {
        // Personal income tax bands (annual): width of each band and its rate.
        private static readonly decimal[][] TaxBands =
        {
            new[] { 300000m, 0.07m }, new[] { 300000m, 0.11m }, new[] { 500000m, 0.15m },
            new[] { 500000m, 0.19m }, new[] { 1600000m, 0.21m }, new[] { decimal.MaxValue, 0.24m }
        };

        /// <summary>
        /// Checks the payer's JTB TIN and names with the Joint Tax Board check of the merchant's CyveNoSuiteApi.
        /// Item1 is the message, Item2 the result (null when no check could be made).
        /// </summary>
        public async Task<Tuple<string, TinValidationResult>> GetTinValidationResult(string taxPayerReferenceNumber)
        {
            // The payer is found by reference number, and each early return gives a message with a
            // null result, so callers must check Item2 before reading it.
            var payer = await TaxPayers.FirstOrDefaultAsync(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
            if (payer == null)
                return Tuple.Create("Unknown payer information", (TinValidationResult)null);
            if (string.IsNullOrWhiteSpace(payer.JtbUtin))
                return Tuple.Create("Payer does not have Joint Tax Board TIN (JTB TIN)", (TinValidationResult)null);

            // The validation base address is the CyveNoSuiteApi value in MerchantLocalSettings for
            // the payer's merchant.
            var baseUrl = await MerchantLocalSettings
                .Where(x => x.MerchantId == payer.MerchantId && x.SettingTypeCode == (int)MerchantLocalSettingEnum.CyveNoSuiteApi)
                .Select(x => x.Value).FirstOrDefaultAsync();
            if (string.IsNullOrWhiteSpace(baseUrl))
                return Tuple.Create("JTB TIN validation service is not configured", (TinValidationResult)null);

            // The request carries the payer's JTB TIN and the three name parts as the payer row
            // holds them, with payer_type fixed at 1.
            var request = new
            {
                jtb_utin = payer.JtbUtin,
                payer_type = 1,
                first_name = payer.FirstName,
                last_name = payer.LastName,
                other_name = payer.Othernames
            };
            // Any exception from the post, from reading the reply or from parsing it is caught
            // below and returned as a message with a null result.
            try
            {
                using (var client = new HttpClient())
                {
                    var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                    // TrimEnd('/') drops trailing slashes, so a base address with or without one
                    // gives a single slash before the path.
                    var reply = await client.PostAsync(baseUrl.TrimEnd('/') + "/api/v1/PayerRegistration/validate-payer-jtb", content);
                    // The body is parsed whatever the status code, and a body that is not a JSON
                    // object throws and lands in the catch.
                    var body = JObject.Parse(await reply.Content.ReadAsStringAsync());
                    var message = (string)body["message"];
                    // The payer counts as verified only when succeeded is the boolean true; false,
                    // null or a missing field gives NOT VERIFIED, and a missing message leaves
                    // Item1 null.
                    var verified = (bool?)body["succeeded"] == true;
                    var result = new TinValidationResult
                    {
                        data = new TinValidationData { tin = payer.JtbUtin, status = verified ? "VERIFIED" : "NOT VERIFIED", message = message }
                    };
                    // On this path Item2 always holds a result, verified or not, beside the
                    // service's own message.
                    return Tuple.Create(message, result);
                }
            }
            catch (Exception ex)
            {
                return Tuple.Create("JTB TIN validation failed: " + ex.Message, (TinValidationResult)null);
            }
        }

        /// <summary>
        /// Returns null when no assessment has the id; otherwise it returns one row projected in
        /// the query, with AssessmentTypeId 0 when there is no classification, TaxPayable as
        /// TaxOnAssessment, and IsApproved false unless stored as true.
        /// </summary>
        public AssessmentIncomeSource GetAssessmentIncomeSourceByAssessmentId(long assessmentId)
        {
            return Assessments.Where(x => x.AssessmentId == assessmentId)
                .Select(x => new AssessmentIncomeSource
                {
                    AssessmentId = x.AssessmentId,
                    AssessmentTypeId = x.IncomeSourceClassifyId ?? 0,
                    GrossIncome = x.GrossIncome,
                    TotalReliefs = x.TotalReliefs,
                    TaxableIncome = x.TaxableIncome,
                    TaxOnAssessment = x.TaxPayable,
                    IsApproved = x.IsApproved == true
                }).FirstOrDefault();
        }

        /// <summary>A pensioner's gross income is the taxable income declared on the assessment; the pension received (non-taxable) is left out.</summary>
        public AssessmentIncomeSource setPensionersGrossIncome(AssessmentIncomeSource incomeSource)
        {
            if (incomeSource == null) return null;
            var id = incomeSource.AssessmentId;
            // Each sum casts to decimal?, so an assessment with no rows of a kind sums to null,
            // which ?? turns into 0 instead of failing.
            var business = PayerReturnsBusinessItems.Where(x => x.AssessmentId == id).Sum(x => (decimal?)x.NetProfit) ?? 0;
            // Employment is summed from the item details, each reached through its employment item
            // and that item's AssessmentId.
            var employment = PayerReturnsEmploymentItemDetails.Where(x => x.PayerReturnsEmploymentItem.AssessmentId == id).Sum(x => (decimal?)x.Amount) ?? 0;
            var withDeduction = PayerReturnsIncomeWithDeductionItems.Where(x => x.AssessmentId == id).Sum(x => (decimal?)x.GrossAmount) ?? 0;
            var other = PayerReturnsOtherIncomeItems.Where(x => x.AssessmentId == id).Sum(x => (decimal?)x.Amount) ?? 0;
            // The object passed in is changed and returned: business 400,000, employment 1,000,000
            // and no other rows give GrossIncome 1,400,000.
            incomeSource.GrossIncome = business + employment + withDeduction + other;
            return incomeSource;
        }

        /// <summary>Reliefs: consolidated relief allowance (the higher of 200,000 or 1% of gross income, plus 20% of gross income) and the deductions declared.</summary>
        public AssessmentIncomeSource SetTaxInformationAfterRelief(AssessmentIncomeSource incomeSource)
        {
            // GrossIncome is read as the caller left it, so setPensionersGrossIncome must run
            // first when a pensioner's figure is wanted.
            if (incomeSource == null) return null;
            var id = incomeSource.AssessmentId;
            var gross = incomeSource.GrossIncome;
            // Deductions come from the stored assessment's TotalDeductions and are 0 when the
            // assessment is missing.
            var deductions = Assessments.Where(x => x.AssessmentId == id).Select(x => (decimal?)x.TotalDeductions).FirstOrDefault() ?? 0;
            // Example: gross 3,000,000 and deductions 50,000 give 200,000 (1% is only 30,000) +
            // 600,000 + 50,000 = 850,000 of reliefs; Math.Round keeps two decimals and rounds
            // midpoints to even.
            incomeSource.TotalReliefs = Math.Round(Math.Max(200000m, 0.01m * gross) + 0.2m * gross + deductions, 2);
            // Taxable income never goes below zero: gross 200,000 gives reliefs of 240,000 and
            // taxable income 0.
            incomeSource.TaxableIncome = Math.Max(0m, gross - incomeSource.TotalReliefs);
            return incomeSource;
        }

        /// <summary>Annual tax on the taxable income by the bands; at least 1% of gross income (minimum tax).</summary>
        public decimal? GetComputePayeIncomeTaxAmount(AssessmentIncomeSource incomeSource)
        {
            // TaxableIncome is taxed as SetTaxInformationAfterRelief left it, so that step must
            // run first; null input gives null.
            if (incomeSource == null) return null;
            var remaining = incomeSource.TaxableIncome;
            var tax = 0m;
            // Each band takes up to its width of what remains, and the last band's width is
            // decimal.MaxValue, so it takes all the rest.
            foreach (var band in TaxBands)
            {
                if (remaining <= 0) break;
                var amount = Math.Min(remaining, band[0]);
                // Taxable 2,150,000 gives 21,000 + 33,000 + 75,000 + 95,000 + 550,000 at 21% =
                // 115,500, a tax of 339,500.
                tax += amount * band[1];
                remaining -= amount;
            }
            // The minimum tax applies when the banded tax is lower: taxable 0 on gross 200,000
            // gives 2,000, while 339,500 on gross 3,000,000 stays, as 1% is only 30,000.
            return Math.Round(Math.Max(tax, 0.01m * incomeSource.GrossIncome), 2);
        }

        /// <summary>Approved direct assessments whose notice has not been mailed yet, optionally for one payer (UTIN or reference) and one income source classification.</summary>
        public List<Assessment> GetDirectAssessmentDataToSendForPaymentCode(string payerIdentifier, string assTypeId)
        {
            // IsMailSent is filtered after the shared query, so an assessment already mailed is
            // dropped here but kept by GetAgencyAssessmentsToSendForPaymentCode.
            return AssessmentsToSend(payerIdentifier, assTypeId).Where(x => !x.IsMailSent).ToList();
        }

        /// <summary>Approved assessments of one assessment number, payer UTIN or payer reference (and classification), mailed or not.</summary>
        public List<Assessment> GetAgencyAssessmentsToSendForPaymentCode(string payerIdentifier, string assTypeId)
        {
            return AssessmentsToSend(payerIdentifier, assTypeId).ToList();
        }

        private IQueryable<Assessment> AssessmentsToSend(string payerIdentifier, string assTypeId)
        {
            // TaxPayer is included so the payer's UTIN can be matched and read from each returned
            // assessment; only valid, undeleted assessments whose IsApproved is exactly true pass.
            var query = Assessments.Include(x => x.TaxPayer)
                .Where(x => x.IsValid && !x.IsDeleted && x.IsApproved == true);
            if (!string.IsNullOrWhiteSpace(payerIdentifier))
            {
                // The trimmed identifier is matched against the assessment number, the payer
                // reference and the payer UTIN at once, so any one of them selects.
                var identifier = payerIdentifier.Trim();
                query = query.Where(x => x.AssessmentNo == identifier || x.TaxPayerReferenceNumber == identifier || x.TaxPayer.PayerUtin == identifier);
            }
            // A type id that is null, blank or not a whole number adds no classification filter,
            // while "2" keeps classification 2 only.
            if (int.TryParse(assTypeId, out var classifyId))
            {
                query = query.Where(x => x.IncomeSourceClassifyId == classifyId);
            }
            // Results come in ascending assessment id order.
            return query.OrderBy(x => x.AssessmentId);
        }
    }
}
