/*
 * Handles tax work for the merchant held in _merchant. It stores a tax agent's annual remittance
 * uploads, checks whether a payer already has assessments or a JTB TIN, and calls an external tax
 * calculator over HTTP. It also builds assessment notices, tax history queries, lookup lists and
 * taxpayer existence results. Database work goes through the shared _context; methods that write
 * either save once at the end or return a response carrying an error without saving. The HTTP
 * calculator methods take the service base URL from a merchant local setting, post the request as
 * JSON and deserialize the reply into the response wrapper.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net.Http;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using GalriNo;
using GalriNo.Collections.Extensions;
using GalriNo.Domain;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http.Formatting;
using TaxPayerClassifyEnum = CyveNo.Core.Domain.IncomeSourceClassificationType;
namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Validates the whole batch before adding anything. A rejected input returns with Status
        /// still false and nothing written: an unknown agent or tax year, an empty list, duplicate
        /// receipt numbers, a non-positive amount or a null receipt date. Only after every item
        /// passes are all rows added and saved in one SaveChanges call. Database validation
        /// failures and any other exception end up in StatusMessage.
        /// </summary>
        public CyveNoResponse ProcessAnnualRemittanceUpload(TaxAgentAnnualRemittanceMasterDto input)
        {
            var response = new CyveNoResponse();

            try
            {

                //TaxAgent
                TaxAgent taxAgent;

                // The agent is looked up by UTIN only when no reference number is supplied;
                // otherwise the reference number wins even if a UTIN is also given. Both lookups
                // use SingleOrDefault, so more than one match for the merchant throws and is
                // reported through the generic catch.
                if (input.TaxAgentReferenceNumber.IsNullOrWhiteSpace())
                    taxAgent = _context.TaxAgents
                        .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentUtin == input.AgentUtin);
                else
                    taxAgent = _context.TaxAgents
                        .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == input.TaxAgentReferenceNumber);


                if (taxAgent == null)
                {
                    response.StatusMessage = "Unknow Tax Agent Information";
                    return response;
                }

                // The fiscal period is matched on tax year alone, with no merchant filter, and
                // SingleOrDefault throws if two periods share that year.
                var fiscalPeriod = _context.FiscalPeriods
                    .SingleOrDefault(x => x.TaxYear == input.Year);

                if (fiscalPeriod == null)
                {
                    response.StatusMessage = "Unknow Tax Year/Period";
                    return response;
                }

                //TaxRemittanceUploads
                if (input.AnnualItems == null || !input.AnnualItems.Any())
                {
                    response.StatusMessage = "Annual Item(s) must be supplied";
                    return response;
                }

                // Duplicates are found on ReceiptNo before the per-item loop, so the message lists
                // the repeated receipt numbers joined with commas instead of stopping at the
                // first.
                var listDup = input.AnnualItems.Duplicates(x => x.ReceiptNo).ToList();

                if (listDup.Any())
                {
                    response.StatusMessage = $"Duplicate ReceiptNo Detected. {listDup.ToDelimitedString(x => x.ReceiptNo, ",")}";
                    return response;
                }

                List<AnnualRemittanceUpload> entities = new List<AnnualRemittanceUpload>();
                foreach (var remittance in input.AnnualItems)
                {
                    if (remittance.Amount <= 0m)
                    {
                        response.StatusMessage = $"Invalid Amount for {remittance.ReceiptNo}";
                        return response;
                    }

                    // A null GetReceiptDate rejects the item and echoes the raw ReceiptDate text
                    // in the message; the non-null value is converted to DateTime when the entity
                    // is built.
                    if (remittance.GetReceiptDate == null)
                    {
                        response.StatusMessage = $"Unknown ReceiptDate {remittance.ReceiptDate}";
                        return response;
                    }


                    // Agent reference, period ID and year come from the looked-up records rather
                    // than the input, so a batch found by UTIN is still stored under the agent's
                    // reference number. CreatedBy falls back to "N/A" when the caller sends none.
                    entities.Add(new AnnualRemittanceUpload
                    {
                        TaxAgentReferenceNumber = taxAgent.TaxAgentReferenceNumber,
                        PeriodID = fiscalPeriod.PeriodID,
                        Year = fiscalPeriod.TaxYear,

                        Amount = remittance.Amount,
                        ReceiptNo = remittance.ReceiptNo,
                        ReceiptDate = remittance.GetReceiptDate.To<DateTime>(),
                        Period = remittance.Period,
                        CreatedDate = DateTime.Now,
                        CreatedBy = input.CreatedBy ?? "N/A",


                    });


                }

                // The entities are only attached here, after the loop, so an item rejected part
                // way through leaves no partial batch in the context to be saved later.
                _context.AnnualRemittanceUploads.AddRange(entities);
                _context.SaveChanges();

                response.Status = true;
                response.StatusMessage = "Transaction Successful";
            }
            catch (DbEntityValidationException lval)
            {
                // Validation errors are flattened by Humanize and returned as JSON in
                // StatusMessage, so the caller sees field-level messages rather than the bare
                // exception text.
                var valList = lval.Humanize();
                response.StatusMessage = valList.ToJsonString(true, true);
                CyveNoLog.Log.Error(valList.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", lval);
            }
            catch (Exception duval)
            {
                response.StatusMessage = duval.Message;
                CyveNoLog.LogException(duval);
            }

            return response;

        }

        /// <summary>
        /// Matches one transaction regardless of the IsValid and IsDeleted flags, unlike the
        /// period-based overloads below, which count only valid, non-deleted assessments.
        /// </summary>
        public bool IsPayerAssessmentExist(string taxPayerReferenceNumber, Guid transactionId)
        {
            return _context.Assessments.Any(x =>
                x.MerchantId == _merchant.MerchantId &&
                x.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                x.TransactionId == transactionId);
        }

        public bool IsPayerAssessmentExist(string taxPayerReferenceNumber, int periodId)
        {
            return _context.Assessments.Any(x =>
                x.MerchantId == _merchant.MerchantId &&
                x.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                x.PeriodID == periodId && x.IsValid && !x.IsDeleted);
        }

        /// <summary>
        /// Loads the payer's valid, non-deleted assessments for the period into memory. For the
        /// Business classification it returns true only if at least one is a Business assessment
        /// with a PaymentCode; for any other classifyId, any assessment in the period counts.
        /// Example: a single valid non-Business assessment gives false when classifyId is Business
        /// and true for any other classifyId.
        /// </summary>
        public bool IsPayerAssessmentExist(string taxPayerReferenceNumber, int periodId, int classifyId)
        {
            var assessments = _context.Assessments.Where(x =>
                    x.MerchantId == _merchant.MerchantId &&
                    x.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    x.PeriodID == periodId && x.IsValid && !x.IsDeleted)
                .ToList();

            if (!assessments.Any())
                return false;


            if (classifyId == (int)TaxPayerClassifyEnum.Business)
                return assessments.Count(a => a.IncomeSourceClassifyId == (int)TaxPayerClassifyEnum.Business && a.PaymentCode != null) > 0;


            return true;
        }

        /// <summary>
        /// jtbValidationRequired is compared to the exact string "true", so "True", null or
        /// anything else skips the check and returns true. When a tax agent UTIN is given, the
        /// agent's JtbUtin is checked instead of the payer's and the payer reference is ignored.
        /// Neither query filters by merchant.
        /// </summary>
        public bool PayerHasJtbTin(string taxPayerReferenceNumber, string jtbValidationRequired, string taxAgentUtin = "")
        {
            if (jtbValidationRequired != "true")
                return true;

            if (!string.IsNullOrWhiteSpace(taxAgentUtin))
                return _context.TaxAgents.Any(x => x.TaxAgentUtin == taxAgentUtin && x.JtbUtin != null);

            return _context.TaxPayers.Any(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.JtbUtin != null);
        }

        /// <summary>
        /// Message is set on every path: each early exit and each caught exception fills it without
        /// marking success, and on an HTTP success the calculator's own JSON response replaces the
        /// local object.
        /// </summary>
        public async Task<Response<TaxComputeResponseDto>> ComputeTaxBasedFinacialAct2023Async(TaxComputeRequest request)
        {
            var responseData = new Response<TaxComputeResponseDto>();

            try
            {
                if (request == null)
                {
                    responseData.Message = "Tax computation request is required.";
                    return responseData;
                }

                if (_merchant == null)
                {
                    responseData.Message = "Merchant information is not available for tax computation.";
                    return responseData;
                }

                string calculatorServiceUrl;
                // The URL is read through a separate context from DataContextHelper, disposed by
                // the using block, rather than through _context.
                using (var context = DataContextHelper.CurrentContext)
                {
                    calculatorServiceUrl = context.GetMerchantLocalSettingValue<string>(_merchant.MerchantId, MerchantLocalSettingEnum.TaxCalculatorServiceUrl);
                }

                if (string.IsNullOrWhiteSpace(calculatorServiceUrl))
                {
                    responseData.Message = "Financial Act 2023 tax calculator service URL is not configured.";
                    return responseData;
                }

                // The trailing slash matters for the relative combine below. A base ending in
                // /calc/ resolves to .../calc/api/TaxCalculator, whereas a base ending in /calc
                // would drop that segment and resolve to .../api/TaxCalculator.
                if (!Uri.TryCreate(calculatorServiceUrl.EnsureEndsWith('/'), UriKind.Absolute, out var baseUri))
                {
                    responseData.Message = $"Financial Act 2023 tax calculator service URL is invalid: {calculatorServiceUrl}";
                    return responseData;
                }

                var payload = JsonConvert.SerializeObject(request);
                var requestUri = new Uri(baseUri, "api/TaxCalculator");

                // A new HttpClient with a 60-second timeout is created per call and disposed with
                // the content and response. When the timeout elapses, HttpClient cancels the
                // request with a TaskCanceledException, which the first catch reports as a
                // timeout.
                using (var httpClient = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(60)
                })
                using (var content = new StringContent(payload, System.Text.Encoding.UTF8, "application/json"))
                using (var httpResponse = await httpClient.PostAsync(requestUri, content))
                {
                    // The body is read before the status check so that on failure it can be
                    // returned in Errors and logged along with the URL and status code.
                    var responseContent = await httpResponse.Content.ReadAsStringAsync();

                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        responseData.Message = $"Tax calculator request failed with HTTP {(int)httpResponse.StatusCode} ({httpResponse.ReasonPhrase}).";
                        responseData.Errors = responseContent;
                        CyveNoLog.Log.WarnFormat(
                            "Financial Act 2023 tax calculator failed. Url: {0}, StatusCode: {1}, Response: {2}",
                            requestUri,
                            httpResponse.StatusCode,
                            responseContent);
                        return responseData;
                    }

                    if (string.IsNullOrWhiteSpace(responseContent))
                    {
                        responseData.Message = "Tax calculator returned an empty response.";
                        return responseData;
                    }

                    // A null deserialization result, such as the JSON literal null, is replaced by
                    // an empty response so the message defaulting below still runs.
                    responseData = JsonConvert.DeserializeObject<Response<TaxComputeResponseDto>>(responseContent) ?? new Response<TaxComputeResponseDto>();

                    // A blank Message from the service is filled from Succeeded, so callers always
                    // get text to show.
                    if (string.IsNullOrWhiteSpace(responseData.Message))
                        responseData.Message = responseData.Succeeded ? "Tax computation successful." : "Tax computation failed.";
                }
            }
            catch (TaskCanceledException timeoutException)
            {
                // The catches are ordered from specific to general, so timeouts, malformed JSON
                // and connection failures each get their own fixed message before the general
                // Exception handler passes through the raw message.
                responseData.Message = "Tax calculator request timed out.";
                CyveNoLog.LogException(timeoutException);
            }
            catch (JsonException jsonException)
            {
                responseData.Message = "Tax calculator returned an invalid response.";
                CyveNoLog.LogException(jsonException);
            }
            catch (HttpRequestException httpException)
            {
                responseData.Message = "Unable to reach tax calculator service.";
                CyveNoLog.LogException(httpException);
            }
            catch (Exception exception)
            {
                responseData.Message = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return responseData;
        }

        /// <summary>
        /// Posts to the ComputeTax2 route under the base URL from the TaxCalculatorService setting,
        /// joined by string concatenation after forcing a trailing slash. A non-success status
        /// throws from EnsureSuccessStatusCode; that and any other exception set Message on the
        /// empty response created at the start.
        /// </summary>
        public async Task<Response<TaxComputationResultDto>> ComputeTaxBasedFinacialAct2023ActualAsync(TaxComputationRequestDto request)
        {
            var responseData = new Response<TaxComputationResultDto>();
            try
            {
                var apiRoute = "api/TaxCalculator/ComputeTax2";
                var apiServer = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.TaxCalculatorService)
                    .EnsureEndsWith('/');

                using (var client = new HttpClient())
                using (var requestData = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json"))
                using (HttpResponseMessage responseVal = await client.PostAsync(apiServer + apiRoute, requestData))
                {
                    responseVal.EnsureSuccessStatusCode();
                    var content = await responseVal.Content.ReadAsStringAsync();
                    responseData = JsonConvert.DeserializeObject<Response<TaxComputationResultDto>>(content);
                }
            }
            catch (Exception e)
            {
                responseData.Message = e.Message;
                CyveNoLog.LogException(e);
            }

            return responseData;

        }

        /// <summary>
        /// Returns an empty list rather than null when there is no merchant, the transaction ID is
        /// empty or no undeleted assessment matches; otherwise a list with the single notice.
        /// SingleOrDefault throws if more than one undeleted assessment shares the transaction ID.
        /// </summary>
        public List<AssessmentNoticeDto> GetAssessmentNotice(Guid transactionId)
        {
            if (_merchant == null || transactionId == Guid.Empty)
                return new List<AssessmentNoticeDto>();

            var e = _context.Assessments
                .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId
                      && x.TransactionId == transactionId && !x.IsDeleted);

            if (e == null)
                return new List<AssessmentNoticeDto>();

            var dto = e.MapToAssessmentNoticeDto();

            // The revenue office may be missing; the null-conditional reads below then leave the
            // office text fields null and the ID 0.
            var revenueOffice = GetRevenueOffice(e.RevenueOfficeId);

            // IrsName falls back to "N/A" when the PlotName setting is absent, while MerchantUrl
            // is taken from the MerchantLogo setting with no fallback.
            dto.ReportInfo = new ReportDetailsDto
            {
                MerchantName = _merchant.MerchantName,
                IrsName = GetMerchantLocalSettingValue<string>(MerchantLocalSettingEnum.PlotName) ?? "N/A",
                RevenueOfficeId = revenueOffice?.RevenueOfficeId ?? 0,
                RevenueOfficeName = revenueOffice?.RevenueOfficeName,
                RevenueOfficeAddress = revenueOffice?.RevenueOfficeAddress,
                RevenueOfficeTelephone = revenueOffice?.RevenueOfficeTelephone,
                MerchantUrl = GetMerchantLocalSettingValue<string>(MerchantLocalSettingEnum.MerchantLogo),
            };

            return new List<AssessmentNoticeDto> { dto };

        }

        /// <summary>
        /// Returns an unexecuted query over the general ledger filtered to the merchant and payer,
        /// so callers can still filter, sort or page before it runs.
        /// </summary>
        public IQueryable<TaxHistoryAccountDetails> GetTaxHistoryForSelfEmployed(
            string taxPayerReferenceNumber)
        {
            return _context.GeneralLedgers
                .Where(x => x.MerchantId == _merchant.MerchantId
                            && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
                .MapToTaxHistoryAccountDetails();

        }

        /// <summary>
        /// Same shape as the self-employed history but drawn from employee monthly deduction
        /// accounts, also returned unexecuted.
        /// </summary>
        public IQueryable<TaxHistoryAccountDetails> GetTaxHistoryForEmployed(
            string taxPayerReferenceNumber)
        {
            return _context.EmployeeMonthlyDeductionAccounts
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
                .MapToTaxHistoryAccountDetails();

        }

        /// <summary>
        /// Reads a setting for the current merchant through _context; it dereferences _merchant, so
        /// a merchant must be set first.
        /// </summary>
        public T GetMerchantLocalSettingValue<T>(MerchantLocalSettingEnum localSettingEnum)
        {
            return _context.GetMerchantLocalSettingValue<T>(_merchant.MerchantId, localSettingEnum);
        }

        public string GetMerchantLocalSettingValue(MerchantLocalSettingEnum localSettingEnum)
        {
            return GetMerchantLocalSettingValue<string>(localSettingEnum);
        }

        /// <summary>
        /// Projects countries to name and code pairs ordered by name, returned as an unexecuted
        /// query.
        /// </summary>
        public IQueryable<NameValue> GetCountry()
        {
            return _context.Countries.Select(x => new NameValue
            {
                Name = x.CountryName,
                Value = x.CountryCode
            })
                .OrderBy(x => x.Name);
        }

        public List<NameValue<int>> GetGenericLookupItems(GenericLookupTypeEnum lookupType)
        {
            return _context.GetGenericLookupItems(lookupType).ToList();
        }

        /// <summary>
        /// ContextExtensions applies the register-or-update changes to _context, and the single
        /// SaveChanges here commits all payers together. A validation error leaves Status false
        /// with the humanized errors as JSON.
        /// </summary>
        public CyveNoResponse RegisterOrUpdateTaxPayers(List<RegistrationPullResponse> payers,
            string createdBy = null)
        {
            var response = new CyveNoResponse();

            try
            {
                ContextExtensions.RegiserOrUpdateTaxPayer(_context, _merchant, payers, createdBy, null);
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
            }
            catch (DbEntityValidationException e)
            {


                var valList = e.Humanize();
                response.StatusMessage = valList.ToJsonString(true, true);
                CyveNoLog.Log.Error(valList.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
            }
            catch (Exception e)
            {
                response.StatusMessage = e.Message;
                CyveNoLog.LogException(e);
            }

            return response;
        }

        /// <summary>
        /// Each supplied value is matched against both PayerUtin and TaxPayerReferenceNumber in one
        /// query, so the list may mix UTINs and reference numbers. The query has no merchant
        /// filter.
        /// </summary>
        public List<CyveNoResponse<TaxPayerBasicInfoDto>> TaxPayerExist(List<string> payerUtins)
        {
            var payers = _context.TaxPayers
                .Where(payer =>
                    (payer.PayerUtin != null && payerUtins.Contains(payer.PayerUtin)) ||
                    (payer.TaxPayerReferenceNumber != null && payerUtins.Contains(payer.TaxPayerReferenceNumber)))
                .MapToTaxPayerBasicInfoDto()
                .ToList();

            return ProcessTaxPayerResponses(payerUtins, payers);
        }

        /// <summary>
        /// Builds case-insensitive dictionaries keyed by UTIN and by reference number, skipping
        /// empty keys, then makes one response per input value in input order. ToDictionary throws
        /// if two loaded payers share a UTIN or a reference number ignoring case.
        /// </summary>
        public List<CyveNoResponse<TaxPayerBasicInfoDto>> ProcessTaxPayerResponses(IEnumerable<string> payerUtins, List<TaxPayerBasicInfoDto> payers)
        {
            if (payerUtins == null)
                throw new ArgumentNullException(nameof(payerUtins));

            if (payers == null)
                throw new ArgumentNullException(nameof(payers));

            var payerLookup = payers.Where(p => !string.IsNullOrEmpty(p.PayerUtin))
                                    .ToDictionary(p => p.PayerUtin, p => p, StringComparer.OrdinalIgnoreCase);
            var referenceNumberLookup = payers.Where(p => !string.IsNullOrEmpty(p.TaxPayerReferenceNumber))
                                              .ToDictionary(p => p.TaxPayerReferenceNumber, p => p, StringComparer.OrdinalIgnoreCase);

            return payerUtins.Select(utin => CreateResponse(utin, payerLookup, referenceNumberLookup)).ToList();
        }

        /// <summary>
        /// A UTIN match is preferred over a reference-number match. Example: input "ab12" matching
        /// PayerUtin "AB12" gives Status true and ReferenceNumber "AB12". An unmatched input gives
        /// Status false, a null ResponseObject and ReferenceNumber echoing the input.
        /// </summary>
        private CyveNoResponse<TaxPayerBasicInfoDto> CreateResponse(string utin, Dictionary<string, TaxPayerBasicInfoDto> payerLookup, Dictionary<string, TaxPayerBasicInfoDto> referenceNumberLookup)
        {
            TaxPayerBasicInfoDto matchedPayer = null;
            if (payerLookup.ContainsKey(utin))
            {
                matchedPayer = payerLookup[utin];
            }
            else if (referenceNumberLookup.ContainsKey(utin))
            {
                matchedPayer = referenceNumberLookup[utin];
            }

            return new CyveNoResponse<TaxPayerBasicInfoDto>
            {
                Status = matchedPayer != null,
                ReferenceNumber = matchedPayer?.PayerUtin ?? utin,
                ResponseObject = matchedPayer
            };
        }
    }
}
