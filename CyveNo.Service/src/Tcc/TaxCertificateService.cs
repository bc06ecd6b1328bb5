/*
 * Mails approved tax certificates as PDF attachments. Both public jobs first bind the entity
 * manager to the merchant. They then resolve the requested numbers to approved certificates,
 * logging those not found, and hand each group to SendCertificatesAsync. That method downloads one
 * PDF per certificate into temporary folders, sends one mail through MailManager, and deletes the
 * downloads whether or not sending succeeds. The first job mails one given recipient, either one
 * mail per certificate or a single combined mail. The second job groups certificates by payer and
 * mails each payer's address on record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalriNo.Collections.Extensions;
using GalriNo.Utilities;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Core.Mail;
using CyveNo.Data.Entity;
using CyveNo.Service.Mail;
using CyveNo.Service.Mail.Models;

namespace CyveNo.Service.Tcc
{
    /// <summary>
    /// Hangfire jobs that mail approved tax clearance certificates, each attached as the PDF that the payer portal's
    /// certificate service renders (<c>{certificateUrl}{tccNo}</c>), with the TaxCertificateNotifyTemplate mail.
    /// </summary>
    public class TaxCertificateService : CyveNoServiceBase
    {
        public TaxCertificateService()
        {
            // Used in the job-start log line.
            ServiceName = "TaxCertificateService";
        }

        /// <summary>
        /// Mails the certificates <paramref name="tccNos"/> to <paramref name="recipient"/> (Name, Value = e-mail
        /// address): one mail per certificate when <paramref name="oneMailPerCertificate"/>, else one mail with all.
        /// </summary>
        public async Task SendTaxCertificatesWithBarcodeAsync(string merchantCode, List<string> tccNos, NameValue recipient, string certificateUrl, bool oneMailPerCertificate)
        {
            CyveNoLog.Log.Info("Job Started :: " + ServiceName);
            // Assigned per job run; GetApprovedCertificates reads this field, so it must be set
            // before that call.
            _entityManager = new EntityManager(merchantCode);
            var certificates = GetApprovedCertificates(tccNos);

            // With three certificates, per-certificate mode builds three one-item lists and sends
            // three mails; combined mode builds one list and sends one mail. If no certificate is
            // found, neither mode sends anything, because SendCertificatesAsync returns on an
            // empty list.
            var mails = oneMailPerCertificate
                ? certificates.Select(x => new List<TccDto> { x }).ToList()
                : new List<List<TccDto>> { certificates };
            foreach (var mailCertificates in mails)
            {
                await SendCertificatesAsync(merchantCode, recipient, mailCertificates, certificateUrl);
            }
        }

        /// <summary>
        /// Mails each payer (Name = payer reference number) the certificates (Value = TCC number) issued to it, to the
        /// payer's e-mail address on record.
        /// </summary>
        public async Task SendTaxCertificateMultipleRecipientAsync(string merchantCode, List<NameValue> payerCertificates, string certificateUrl)
        {
            CyveNoLog.Log.Info("Job Started :: " + ServiceName);
            _entityManager = new EntityManager(merchantCode);

            // Grouping by payer reference gives a payer listed with several certificates a single
            // mail carrying all of them.
            foreach (var payerGroup in payerCertificates.GroupBy(x => x.Name))
            {
                var payer = _entityManager.GetTaxPayerDetails(payerGroup.Key);
                // An unknown payer, or one without an address, is logged and skipped; the
                // remaining payers are still mailed.
                if (payer == null || string.IsNullOrWhiteSpace(payer.Email))
                {
                    CyveNoLog.Log.Info($"No e-mail address for payer {payerGroup.Key}: tax certificate not sent");
                    continue;
                }

                var certificates = GetApprovedCertificates(payerGroup.Select(x => x.Value).ToList());
                await SendCertificatesAsync(merchantCode, new NameValue(payer.PayerName, payer.Email), certificates, certificateUrl);
            }
        }

        private List<TccDto> GetApprovedCertificates(List<string> tccNos)
        {
            // Each row from the list lookup is looked up again by its number and Utin. Nulls from
            // that second lookup are dropped, so only certificates it returns are mailed.
            var certificates = _entityManager.GetTaxCertificates(tccNos).Select(x => _entityManager.GetTaxCertificates(x.TccNo, x.Utin)).Where(x => x != null).ToList();
            var notFound = tccNos.Except(certificates.Select(x => x.TccNo)).ToList();
            // Requested numbers with no returned certificate are only logged; the job carries on
            // with the certificates it did find.
            if (notFound.Any())
            {
                CyveNoLog.Log.Info($"No approved tax certificate {notFound.JoinAsString(", ")}: not sent");
            }

            return certificates;
        }

        private static async Task SendCertificatesAsync(string merchantCode, NameValue recipient, List<TccDto> certificates, string certificateUrl)
        {
            if (!certificates.Any()) return;

            // Declared outside the try so that the finally block deletes whatever was already
            // downloaded, for example the first PDF when the second download throws.
            var attachments = new List<NameValue>();
            try
            {
                foreach (var certificate in certificates)
                {
                    // The escaped number is appended directly to certificateUrl, so that URL must
                    // end exactly where the number belongs. Putting the number in the file name
                    // keeps several attachments distinct.
                    attachments.Add(await RemoteDocument.DownloadAsync(certificateUrl + Uri.EscapeDataString(certificate.TccNo),
                        $"Tax Clearance Certificate {certificate.TccNo}.pdf"));
                }

                IEmailContent emailContent = new EmailContent
                {
                    Subject = "Tax Clearance Certificate",
                    To = new List<NameValue> { recipient },
                    Attachments = attachments
                };

                var model = new TaxCertificateNotificationViewModel
                {
                    MerchantCode = merchantCode,
                    Fullname = recipient.Name
                };

                // A manager is created for this one mail with the merchant code and disposed as
                // soon as the mail is handed over.
                using (var mailManager = new MailManager(merchantCode, null))
                {
                    mailManager.SendTaxCertificates(model, emailContent);
                }
            }
            finally
            {
                // Runs after sending and also on any exception; the exception still reaches the
                // caller after cleanup.
                RemoteDocument.Delete(attachments);
            }
        }
    }
}
