/*
 * Builds HTML e-mails and sends them over SMTP with MailBee, using host, port, credentials and
 * sender taken from the settings given to the constructor. Every public Send path ends in TrySend.
 * TrySend creates a fresh client, cleans the subject, names, addresses and attachment names
 * through SafeHeader and its helpers, then sends through the first configured server. The template
 * overload first renders a Razor template file into the Body. TrySend reports send failures as
 * false; Send lets send exceptions reach the caller. InitialiseEmailService sets the
 * process-wide MailBee license key.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using MailBee.Mime;
using MailBee.SmtpMail;
using GalriNo.IO;
using GalriNo.Utilities;
using RazorEngine.Templating;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Core.Mail
{
    public class TssMailService : IMailService
    {
        /// <summary>
        /// Read by GetSmtpServer on every send; Username is used both as the SMTP login and as the
        /// From address.
        /// </summary>
        private readonly MailSettingsDto _mailSettings;

        public TssMailService(MailSettingsDto mailSettings)
        {
            _mailSettings = mailSettings;
        }

        /// <summary>
        /// Exceptions raised while sending are passed on to the caller of Send.
        /// </summary>
        public void Send<TEntity>(TEntity emailContent) where TEntity : IEmailContent
        {
            TrySend<TEntity>(emailContent, true);
        }

        /// <summary>
        /// Returns true only when the message reaches smtpCl.Send without an exception and at least
        /// one To address passed validation; every other outcome, including a null content object,
        /// gives false.
        /// </summary>
        public bool TrySend<TEntity>(TEntity emailContent) where TEntity : IEmailContent
        {
            return TrySend<TEntity>(emailContent, false);
        }

        private bool TrySend<TEntity>(TEntity emailContent, bool rethrow) where TEntity : IEmailContent
        {
            try
            {
                if (emailContent == null)
                {
                    return false;
                }

                // A new Smtp object is built per call, so recipients and attachments from an
                // earlier send never carry over.
                var smtpCl = GetSmtpServer();
                if (smtpCl == null)
                {
                    return false;
                }

                if (smtpCl.SmtpServers == null || smtpCl.SmtpServers.Count == 0)
                {
                    return false;
                }

                // SafeHeader replaces CR and LF with spaces, so a subject containing line breaks
                // cannot start a new header line.
                smtpCl.Subject = SafeHeader(emailContent.Subject, 255);

                // Only valid To entries are counted; if none survive, nothing is sent, even when
                // valid Cc entries exist.
                int validRecipients = 0;
                if (emailContent.To != null)
                {
                    foreach (var n in emailContent.To)
                    {
                        if (n == null)
                        {
                            continue;
                        }

                        // Entries whose address fails TryGetSafeEmail are skipped silently rather
                        // than failing the whole send.
                        if (!TryGetSafeEmail(n.Value, out string safeEmail))
                        {
                            continue;
                        }

                        string safeName = SafeHeader(n.Name, 128);
                        smtpCl.To.Add(safeEmail, safeName);
                        validRecipients++;
                    }
                }

                if (validRecipients == 0)
                {
                    return false;
                }

                if (emailContent.Cc != null)
                {
                    foreach (var n in emailContent.Cc)
                    {
                        if (n == null)
                        {
                            continue;
                        }

                        if (!TryGetSafeEmail(n.Value, out string safeEmail))
                        {
                            continue;
                        }

                        string safeName = SafeHeader(n.Name, 128);
                        smtpCl.Cc.Add(safeEmail, safeName);
                    }
                }

                // Plain-text alternative shown by clients that cannot render the HTML body.
                smtpCl.Message.BodyPlainText = "You need an HTML-capable program to view this e-mail.";
                smtpCl.BodyHtmlText = emailContent.Body ?? string.Empty;
                smtpCl.Message.ImportRelatedFiles(ImportRelatedFilesOptions.None);

                if (emailContent.Attachments != null)
                {
                    foreach (var n in emailContent.Attachments)
                    {
                        if (n == null || n.Value == null)
                        {
                            continue;
                        }

                        // Keeps only the final path segment of the supplied name; when nothing
                        // usable remains, the overload without a name is used instead.
                        string safeAttachmentName = SafeAttachmentName(n.Name);
                        if (!string.IsNullOrWhiteSpace(safeAttachmentName))
                        {
                            smtpCl.Message.Attachments.Add(n.Value, safeAttachmentName);
                        }
                        else
                        {
                            smtpCl.Message.Attachments.Add(n.Value);
                        }
                    }
                }

                // With refused recipients disallowed, a server refusal of any address makes Send
                // throw, and the catch below turns that into false.
                smtpCl.SmtpServers[0].AllowRefusedRecipients = false;
                smtpCl.Send();

                return true;
            }
            catch (Exception) when (!rethrow)
            {
                // Unless rethrow is set, any exception, whether from the server connection, the
                // MailBee calls or address handling, is swallowed here with no detail kept.
                return false;
            }
        }

        private static bool TryGetSafeEmail(string value, out string email)
        {
            email = string.Empty;

            string safeValue = SafeHeader(value, 320);
            if (string.IsNullOrWhiteSpace(safeValue))
            {
                return false;
            }

            try
            {
                var address = new MailAddress(safeValue);
                if (!string.Equals(address.Address, safeValue, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                email = address.Address;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Blank input gives an empty string. Otherwise CR and LF become spaces, the result is
        /// trimmed, other control characters are dropped, and it is cut to maxLength; for example
        /// "Tax\r\nReport" becomes "Tax  Report".
        /// </summary>
        private static string SafeHeader(string value, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            string cleaned = value.Replace("\r", " ").Replace("\n", " ").Trim();
            cleaned = new string(cleaned.Where(c => !char.IsControl(c)).ToArray());

            if (cleaned.Length > maxLength)
            {
                cleaned = cleaned.Substring(0, maxLength);
            }

            return cleaned;
        }

        /// <summary>
        /// Backslashes are first turned into slashes so that both path styles split the same way;
        /// "C:\docs\tcc.pdf" becomes "tcc.pdf", and any remaining characters invalid in file names
        /// become '_'.
        /// </summary>
        private static string SafeAttachmentName(string value)
        {
            string safeName = SafeHeader(value, 150);
            if (string.IsNullOrWhiteSpace(safeName))
            {
                return string.Empty;
            }

            safeName = safeName.Replace('\\', '/');
            int lastSlash = safeName.LastIndexOf('/');
            if (lastSlash >= 0)
            {
                safeName = safeName.Substring(lastSlash + 1);
            }

            char[] invalidChars = Path.GetInvalidFileNameChars();
            safeName = new string(safeName.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());

            return safeName.Trim();
        }

        /// <summary>
        /// Gives "Name &lt;masked&gt;" or just "&lt;masked&gt;" when the cleaned display name is
        /// empty.
        /// </summary>
        private static string FormatRecipientForLog(string displayName, string email)
        {
            string safeName = SafeHeader(displayName, 128);
            string safeEmail = MaskEmail(email);

            if (string.IsNullOrWhiteSpace(safeName))
            {
                return "<" + safeEmail + ">";
            }

            return safeName + " <" + safeEmail + ">";
        }

        private static string MaskEmail(string value)
        {
            if (!TryGetSafeEmail(value, out string safeEmail))
            {
                return "(invalid email)";
            }

            int atIndex = safeEmail.IndexOf('@');
            if (atIndex <= 0)
            {
                return "(invalid email)";
            }

            string localPart = safeEmail.Substring(0, atIndex);
            string domainPart = safeEmail.Substring(atIndex + 1);
            string firstChar = localPart.Substring(0, 1);
            int dotIndex = domainPart.LastIndexOf('.');
            string domainMask = dotIndex > 0 ? "***" + domainPart.Substring(dotIndex) : "***";

            return firstChar + "***@" + domainMask;
        }

        /// <summary>
        /// Loads the template file as raw text and optionally transforms it with contentBodyFunc. A
        /// blank path leaves Body null, which TrySend sends as an empty HTML body.
        /// </summary>
        private void Send<TEntity>(TEntity emailConent, string templateFilePath, Func<string, string> contentBodyFunc)
            where TEntity : IEmailContent
        {
            string content = null;
            if (!string.IsNullOrWhiteSpace(templateFilePath))
            {
                content = FileHelper.GetContent(templateFilePath);
                if (contentBodyFunc is not null)
                {
                    content = contentBodyFunc(content);
                }
            }

            emailConent.Body = content;
            Send(emailConent);
        }

        /// <summary>
        /// Renders the template file with RazorEngine against model and uses the output as Body.
        /// Errors from reading or compiling the template are thrown to the caller, because they
        /// happen outside TrySend's catch.
        /// </summary>
        public void Send<TEntity, TModel>(TEntity emailConent, string templateFilePath, TModel model) where TEntity : IEmailContent
        {
            using var service = RazorEngineService.Create();
            string content = FileHelper.GetContent(templateFilePath);
            string output = service.RunCompile(content, "template", typeof(TModel), model);
            emailConent.Body = output;

            Send(emailConent);
        }

        /// <summary>
        /// Registers exactly one server, which TrySend later reads as SmtpServers[0].
        /// </summary>
        private Smtp GetSmtpServer()
        {
            var smtp = new Smtp();
            smtp.SmtpServers.Add(_mailSettings.Host, _mailSettings.Username, _mailSettings.Password).Port = _mailSettings.Port;
            smtp.From.AsString = _mailSettings.SenderDisplayName + " <" + _mailSettings.Username + ">";

            return smtp;
        }

        public static void InitialiseEmailService()
        {
            MailBee.Global.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
        }

    }
}
