/*
 * Sends payer and agent UTIN lookups in one registry request, reads the registry URL from merchant
 * settings, and maps each matched record to a DTO that may carry a newly made reference number. It
 * computes a year's tax through a merchant's EntityManager and mails assessment notices. The
 * notice job loads the payer and collects the notices of the given transactions. It then downloads
 * one PDF per notice, sends a single mail and removes the downloads on every exit. The class holds
 * no state: each method opens and disposes its own EntityManager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalriNo.Collections.Extensions;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Clients;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;
using CyveNo.Core.Mail;
using CyveNo.Data.Entity;
using CyveNo.Service.Mail;
using CyveNo.Service.Mail.Models;

namespace CyveNo.Service
{
    /// <summary>
    /// Client of the maker's other servers: the remote registration service (payer and agent records by UTIN, at the
    /// merchant setting RegistrationApiRemoteUrl) and the tax calculator; and the job that mails assessment notices.
    /// </summary>
    public class CyveNoServiceManager
    {
        /// <summary>
        /// Relative method paths on the registry URL; FetchRegistrationData sends them unchanged.
        /// </summary>
        private const string FetchPayerMethod = "api/reg/fetchPayer/";
        private const string FetchAgentMethod = "api/reg/fetchAgent/";

        /// <summary>
        /// The registry record of each payer UTIN the registry holds, one response per record (ReferenceNumber = the UTIN
        /// asked for); a UTIN without a record gets no response, so that each caller answers with its own message.
        /// With <paramref name="assignReferenceNumber"/>, a record without a reference number of this merchant gets a
        /// new one, so that the caller can register it and go on with that number.
        /// </summary>
        public List<CyveNoResponse<TaxPayerDto>> GetPayerRegistrationData(string merchantCode, List<string> payerUtins, bool assignReferenceNumber = true)
        {
            // Payers and agents share one fetch and match step and differ only in record type,
            // method path and mapping.
            return FetchRegistrationData<RegistrationPullResponse, TaxPayerDto>(merchantCode, payerUtins, FetchPayerMethod,
                x => MapToTaxPayerDto(x, merchantCode, assignReferenceNumber));
        }

        /// <summary>The registry records of a batch of payer UTINs (employer returns), with reference numbers assigned.</summary>
        public List<CyveNoResponse<TaxPayerDto>> GetPayerRegistrationDataMultiple(string merchantCode, List<string> payerUtins)
        {
            // Same as the single call, with assignReferenceNumber left at true.
            return GetPayerRegistrationData(merchantCode, payerUtins);
        }

        /// <summary>The registry record of each agent UTIN the registry holds, as for payers.</summary>
        public List<CyveNoResponse<TaxAgentDto>> GetAgentRegistrationData(string merchantCode, List<string> agentUtins, bool assignReferenceNumber = true)
        {
            return FetchRegistrationData<RegistrationPullResponseAgent, TaxAgentDto>(merchantCode, agentUtins, FetchAgentMethod,
                x => MapToTaxAgentDto(x, merchantCode, assignReferenceNumber));
        }

        /// <summary>
        /// Tax payable on a year's income (<paramref name="period"/> = the tax year) by the Finance Act 2023 tax
        /// calculator of the first merchant; throws with the calculator's message when it gives no result.
        /// </summary>
        public decimal CalculateTax(decimal income, int period)
        {
            // First() throws InvalidOperationException when no merchant exists. The tax rules come
            // from whichever merchant comes first.
            var merchant = EntityManager.GetMerchants().First();
            using (var entityManager = new EntityManager(merchant.Value))
            {
                // NoOfMonths = 12 asks for a full year, so the pro-rated figure is the full-year
                // tax.
                var request = new TaxComputeRequest
                {
                    GrossIncome = income,
                    NoOfMonths = 12,
                    TaxFiscalPeriod = period.ToString()
                };

                // The async computation is waited on synchronously.
                var taxesResult = entityManager.ComputeTaxBasedFinacialAct2023Async(request).GetAwaiter().GetResult();
                // A null result, a failure flag or missing data all throw. A null result has no
                // message, so the fixed text is used.
                if (taxesResult == null || !taxesResult.Succeeded || taxesResult.Data == null)
                    throw new InvalidOperationException(taxesResult?.Message ?? "Tax computation failed.");

                // The value is converted with the invariant culture. Math.Round's default rounds
                // midpoints to even: 10.125 gives 10.12, and 10.135 gives 10.14.
                return Math.Round(Convert.ToDecimal(taxesResult.Data.FinalProRatedTaxPayable, CultureInfo.InvariantCulture), 2);
            }
        }

        /// <summary>Hangfire job: mails the payer the notice of the assessment filed or approved.</summary>
        public void SendAssessmentNotice(string merchantCode, string taxPayerReferenceNumber, Guid transactionId)
        {
            SendAssessmentNotice(merchantCode, taxPayerReferenceNumber, new List<Guid> { transactionId });
        }

        /// <summary>
        /// Hangfire job: mails the payer one message with the notices (PDF from the invoice/notice service at the
        /// merchant setting TaxPayerRegServiceUrl) of the assessments filed or approved.
        /// </summary>
        public void SendAssessmentNotice(string merchantCode, string taxPayerReferenceNumber, List<Guid> transactionIds)
        {
            // The list of Guids overload sends one mail for all given transactions.
            CyveNoLog.Log.InfoFormat("Send Assessment Notice {taxPayerReferenceNumber} [{merchantCode}]", taxPayerReferenceNumber, merchantCode);
            // Declared outside the try so that the finally block can reach whatever was downloaded
            // before a failure.
            var attachments = new List<NameValue>();
            try
            {
                using (var mailManager = new MailManager(merchantCode, null))
                using (var entityManager = new EntityManager(merchantCode))
                {
                    var payer = entityManager.GetTaxPayerDetails(taxPayerReferenceNumber);
                    // A missing payer or blank address ends the job quietly, without throwing; the
                    // finally still runs with an empty list.
                    if (payer == null || string.IsNullOrWhiteSpace(payer.Email))
                    {
                        CyveNoLog.Log.Info($"No e-mail address for payer {taxPayerReferenceNumber}: assessment notice not sent");
                        return;
                    }

                    // Each id adds its notices in id order. An id with no notice adds none, so the
                    // job stops only when no id yields any.
                    var notices = transactionIds.SelectMany(entityManager.GetAssessmentNotice).ToList();
                    if (!notices.Any())
                    {
                        CyveNoLog.Log.Info($"No assessment found for payer {taxPayerReferenceNumber}: assessment notice not sent");
                        return;
                    }

                    // The notice service URL is the setting with a slash ensured, then the method
                    // name; the escaped assessment number is appended per notice.
                    var noticeUrl = entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.TaxPayerRegServiceUrl).EnsureEndsWith('/')
                                    + PageRedirectionUrl.AssessmentRepoServiceMethod;
                    foreach (var notice in notices)
                    {
                        // EscapeDataString turns "A/17/3" into "A%2F17%2F3", so the number stays
                        // one path segment. The file name becomes "Assessment Notice A-17-3.pdf".
                        // Downloads run one after another. If one throws, no mail is sent, and the
                        // finally hands on those already fetched.
                        attachments.Add(RemoteDocument.DownloadAsync(noticeUrl + Uri.EscapeDataString(notice.AssessmentNo),
                            $"Assessment Notice {notice.AssessmentNo.Replace('/', '-')}.pdf").GetAwaiter().GetResult());
                    }

                    // Approved wording only when every notice has IsApproved true; one that isn't
                    // gives the "received" message and the orange colour.
                    var isApproved = notices.All(x => x.IsApproved == true);
                    var model = new AssessmentNoticeViewModel
                    {
                        MerchantCode = merchantCode,
                        PayerUtin = payer.PayerUtin,
                        PayerName = payer.PayerName,
                        StatusMessage = isApproved ? "Your assessment has been approved" : "Your assessment has been received",
                        StatusClass = isApproved ? "5CB85C" : "FF9F00",
                        LineMessage = $"Attached to this mail is the notice of assessment {notices.Select(x => x.AssessmentNo).JoinAsString(", ")}."
                    };

                    // One message to the payer's address carries every downloaded notice.
                    IEmailContent emailContent = new EmailContent
                    {
                        Subject = "Notice of Assessment",
                        To = new List<NameValue> { new NameValue(payer.PayerName, payer.Email) },
                        Attachments = attachments
                    };

                    mailManager.SendMail(model, emailContent, CyveNoConfigs.DocumentTemplate.AssessmentNoticeNotifyEmailTemplate);
                }
            }
            finally
            {
                // Every downloaded attachment goes to RemoteDocument.Delete, whether the mail was
                // sent, the job returned early or a step threw.
                RemoteDocument.Delete(attachments);
            }
        }

        private static List<CyveNoResponse<TDto>> FetchRegistrationData<TRecord, TDto>(string merchantCode, List<string> utins,
            string apiMethod, Func<TRecord, TDto> map)
        {
            // The merchant's registry URL comes from its settings.
            List<RegistrationResponseRecord<TRecord>> records;
            try
            {
                string url;
                // The EntityManager is disposed before the HTTP call, so it is held only while the
                // setting is read.
                using (var entityManager = new EntityManager(merchantCode))
                {
                    url = entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RegistrationApiRemoteUrl);
                }

                // All UTINs go in one request, each tagged with the merchant code. A null list
                // throws here, inside the try.
                var payload = utins.Select(x => new RegistrationPullRequest { Utin = x, MerchantCode = merchantCode }).ToList();
                // Any exception while reading the setting or posting, including a null list, is
                // caught. It is logged and turned into an empty list, so the caller sees the same
                // as "no record found".
                records = new MiHttpServiceWrapper(url)
                    .PostToRemoteService<List<RegistrationPullRequest>, List<RegistrationResponseRecord<TRecord>>>(apiMethod, payload);
            }
            catch (Exception exception)
            {
                CyveNoLog.LogException(exception);
                return new List<CyveNoResponse<TDto>>();
            }

            // Each UTIN asked for gets at most one response, in input order. The match is the
            // first record whose Utin equals the trimmed UTIN and whose MerchantCode is this
            // merchant. Only status "00" with a record is kept. ReferenceNumber keeps the UTIN as
            // asked: " 123 " matches record "123" but is answered as " 123 ". A repeated UTIN
            // yields a repeated response.
            return utins.Select(utin => new
                {
                    utin,
                    record = records?.FirstOrDefault(x => x.Utin == utin?.Trim() && x.MerchantCode == merchantCode)
                })
                .Where(x => x.record != null && x.record.StatusCode == "00" && x.record.ResponseObject != null)
                .Select(x => new CyveNoResponse<TDto>
                {
                    Status = true,
                    StatusCode = x.record.StatusCode,
                    StatusMessage = x.record.StatusMessage,
                    ReferenceNumber = x.utin,
                    ResponseObject = map(x.record.ResponseObject)
                }).ToList();
        }

        private static TaxPayerDto MapToTaxPayerDto(RegistrationPullResponse x, string merchantCode, bool assignReferenceNumber)
        {
            // For merchant "AB", "AB00012" counts as its own and is kept. Blank or "XY77" gets a
            // new number when assignReferenceNumber is set. With the flag off, the record's number
            // is kept as it is, even blank.
            var hasOwnReference = x.TaxPayerReferenceNumber.IsNotNullOrWhiteSpace() && x.TaxPayerReferenceNumber.StartsWith(merchantCode);
            // PayerName joins the three name parts with spaces and trims the ends only. With no
            // other name, "S F " becomes "S F", but a missing first name leaves "S  O" with two
            // spaces. PhoneNo joins the non-blank numbers with commas, for example "p1,p3".
            return new TaxPayerDto
            {
                TaxPayerReferenceNumber = assignReferenceNumber && !hasOwnReference ? merchantCode.GenerateTaxPayerReferenceNumber() : x.TaxPayerReferenceNumber,
                PayerUtin = x.PayerUtin,
                PayerName = $"{x.Surname} {x.FirstName} {x.OtherName}".Trim(),
                CourtesyTitle = x.CourtesyTitle,
                LastName = x.Surname,
                FirstName = x.FirstName,
                Othernames = x.OtherName,
                Email = x.Email,
                PhoneNo = new List<string> { x.PhoneNo, x.PhoneNo2, x.PhoneNo3 }.Where(y => y.IsNotNullOrWhiteSpace()).JoinAsString(","),
                Occupation = x.Occupation,
                CountryCode = x.CountryCode,
                RevenueOfficeId = x.RevenueOfficeId,
                IsActive = x.IsActive,
                AddressLine1 = x.Address1,
                AddressLine2 = x.Address2,
                City = x.City,
                LgaId = x.LgaID,
                LgaName = x.LgaName,
                StateName = x.StateName
            };
        }

        private static TaxAgentDto MapToTaxAgentDto(RegistrationPullResponseAgent x, string merchantCode, bool assignReferenceNumber)
        {
            // The same own-reference rule as for payers, on the agent's reference number.
            var hasOwnReference = x.TaxAgentReferenceNumber.IsNotNullOrWhiteSpace() && x.TaxAgentReferenceNumber.StartsWith(merchantCode);
            // A blank JtbTin becomes null. A BusinessClassId that is null or not a whole number
            // becomes null instead of throwing.
            return new TaxAgentDto
            {
                TaxAgentReferenceNumber = assignReferenceNumber && !hasOwnReference ? Core.Extensions.StringExtensions.GenerateTaxAgentReferenceNumber(merchantCode) : x.TaxAgentReferenceNumber,
                TaxAgentUtin = x.TaxAgentTIN,
                OrganizationName = x.OrganizationName,
                RegistrationNumber = x.RegistrationNumber,
                RegistrationDate = x.RegistrationDate,
                MobileLine = x.MobileLine,
                LandLine = x.LandLine,
                Email = x.Email,
                JtbUtin = x.JtbTin.NullIfEmptyOrWhiteSpace(),
                BusinessClassId = int.TryParse(x.BusinessClassId, out var businessClassId) ? businessClassId : (int?)null,
                BusinessSubClassId = x.BusinessTypeID,
                RevenueOfficeId = x.RevenueOfficeId,
                IsActive = x.IsActive,
                Address1 = x.Address1,
                Address2 = x.Address2,
                City = x.City,
                LgaId = x.LgaID,
                LgaName = x.LgaName,
                StateName = x.StateName
            };
        }

        /// <summary>One item of a registry lookup.</summary>
        private class RegistrationPullRequest
        {
            public string Utin { get; set; }
            public string MerchantCode { get; set; }
        }

        /// <summary>The registry's answer for one item: "00" with the record, else the reason.</summary>
        private class RegistrationResponseRecord<TEntity> : GalriNoResponseStatus<TEntity>
        {
            /// <summary>
            /// The registry echoes these two values back, and the match step pairs each answer with
            /// its request by them.
            /// </summary>
            public string Utin { get; set; }
            public string MerchantCode { get; set; }
        }
    }
}
