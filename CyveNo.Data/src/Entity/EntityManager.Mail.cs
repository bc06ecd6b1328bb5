/*
 * Mails approved assessment notices to taxpayers for the current merchant. For each of the
 * merchant's assessments it fetches a PDF notice over HTTP, attaches it to an HTML mail, adds a
 * MailLog row and sets IsMailSent. One SaveChanges after the loop persists every log row and flag
 * together. Assessments that fail are collected with their reason, so the returned Response
 * reports both the sent and the failed numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Threading.Tasks;
using GalriNo;
using GalriNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Mails each payer of this merchant the notice (PDF from the invoice/notice service at TaxPayerRegServiceUrl) of the
        /// approved assessments given, logs the mail and marks the assessment mailed. Data lists the assessments mailed.
        /// </summary>
        private async Task<Response<string>> SendApprovedReportToRecipentEmail(List<Assessment> assessments)
        {
            var response = new Response<string>();
            // Assessments belonging to other merchants are dropped without being reported as
            // failures.
            var merchantAssessments = assessments.Where(x => x.MerchantId == _merchant.MerchantId).ToList();
            // SingleOrDefault throws if the merchant has more than one mail setting row. With no
            // row, the sender name falls back to the merchant name and the sender username is
            // null.
            var mailSetting = _context.MerchantMailSettings.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId);
            var senderName = mailSetting?.SenderDisplayName ?? _merchant.MerchantName;
            // The base setting gets a trailing slash before the method path is added, and each
            // escaped assessment number is appended per request. For example, "A/1" becomes
            // "A%2F1".
            var noticeUrl = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.TaxPayerRegServiceUrl).EnsureEndsWith('/') + PageRedirectionUrl.AssessmentRepoServiceMethod;
            var sent = new List<string>();
            var failed = new List<string>();

            using (var client = new HttpClient())
            {
                foreach (var assessment in merchantAssessments)
                {
                    var payer = assessment.TaxPayer;
                    // A payer that is null or has a blank address is recorded as a failure without
                    // fetching the notice.
                    if (string.IsNullOrWhiteSpace(payer?.Email))
                    {
                        failed.Add($"{assessment.AssessmentNo} (no e-mail address)");
                        continue;
                    }

                    try
                    {
                        var notice = await client.GetByteArrayAsync(noticeUrl + Uri.EscapeDataString(assessment.AssessmentNo));
                        var attachments = new List<Attachment>
                        {
                            new Attachment(new MemoryStream(notice), $"Assessment Notice {assessment.AssessmentNo.Replace('/', '-')}.pdf", "application/pdf")
                        };
                        var subject = "Notice of Assessment";
                        var body = $"<p>Dear {payer.PayerName} ({payer.PayerUtin}),</p>" +
                                   $"<p>Attached to this mail is the notice of your {assessment.AssessmentYear} assessment {assessment.AssessmentNo}" +
                                   $" (tax payable {assessment.TaxPayable:N2}).</p><p>{_merchant.MerchantName}</p>";

                        // The mail is sent before logging, so a send failure leaves no log row and
                        // the assessment stays unmarked.
                        DataExtensions.SendMailWithAttachments(payer.Email, mailSetting?.Username, subject, body, attachments, senderName);

                        _context.MailLogs.Add(new MailLog
                        {
                            Comments = assessment.AssessmentNo,
                            WalletPlatformClient = Constants.CyveNoEmail,
                            EmailBody = body,
                            RecipientAddress = payer.Email,
                            SenderFullName = senderName,
                            SenderAddress = mailSetting?.Username,
                            Subject = subject
                        });
                        assessment.IsMailSent = true;
                        sent.Add(assessment.AssessmentNo);
                    }
                    catch (Exception ex)
                    {
                        // A fetch or send failure is recorded with its message, and the loop moves
                        // on to the next assessment.
                        failed.Add($"{assessment.AssessmentNo} ({ex.Message})");
                        CyveNoLog.LogException(ex);
                    }
                }
            }

            // If this save throws, the mails have already gone out but the logs and flags are
            // lost.
            _context.SaveChanges();

            // A single failure, including a missing address, makes Status false. For example, 3
            // sent and 1 without an address gives "3 assessment notice(s) sent; not sent: X (no
            // e-mail address)".
            response.Status = !failed.Any();
            response.StatusMessage = failed.Any()
                ? $"{sent.Count} assessment notice(s) sent; not sent: {string.Join(", ", failed)}"
                : $"{sent.Count} assessment notice(s) sent.";
            response.Data = string.Join(", ", sent);
            return response;
        }
    }
}
