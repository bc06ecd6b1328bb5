// Stand-in for MailBee.Mime of the MailBee.NET library: the message (subject, addresses, plain and HTML
// bodies, related files, attachments) that Smtp sends, turned into a System.Net.Mail.MailMessage.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace MailBee.Mime
{
    public enum ImportRelatedFilesOptions
    {
        None = 0
    }

    public class EmailAddress
    {
        public string Email { get; set; }

        public string DisplayName { get; set; }

        /// <summary>"Name &lt;user@host&gt;" or a bare address.</summary>
        public string AsString
        {
            get { return ToMailAddress().ToString(); }
            set
            {
                var address = new MailAddress(value);
                Email = address.Address;
                DisplayName = address.DisplayName;
            }
        }

        internal MailAddress ToMailAddress()
        {
            return new MailAddress(Email, DisplayName);
        }
    }

    public class EmailAddressCollection : Collection<EmailAddress>
    {
        public void Add(string email, string displayName)
        {
            Add(new EmailAddress { Email = email, DisplayName = displayName });
        }
    }

    public class AttachmentCollection : Collection<KeyValuePair<string, string>>
    {
        /// <summary>Attaches the file under its own name.</summary>
        public void Add(string filename)
        {
            Add(filename, Path.GetFileName(filename));
        }

        /// <summary>Attaches the file under targetFilename.</summary>
        public void Add(string filename, string targetFilename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Attachment file not found.", filename);
            Add(new KeyValuePair<string, string>(filename, targetFilename));
        }
    }

    public class MailMessage
    {
        private static readonly Regex FileReference =
            new Regex("(?<attr>\\b(?:src|background)\\s*=\\s*)(?<q>[\"'])(?<path>[^\"']+)\\k<q>", RegexOptions.IgnoreCase);

        // Content id => file path of the pictures ImportRelatedFiles embedded.
        private readonly Dictionary<string, string> _relatedFiles = new Dictionary<string, string>();

        public EmailAddress From { get; } = new EmailAddress();

        public EmailAddressCollection To { get; } = new EmailAddressCollection();

        public EmailAddressCollection Cc { get; } = new EmailAddressCollection();

        public string Subject { get; set; }

        public string BodyPlainText { get; set; }

        public string BodyHtmlText { get; set; }

        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        /// <summary>
        /// Embeds the local files that the HTML body points at (src/background as an absolute path or a
        /// file: URI) as related parts and makes the body refer to them by cid:.
        /// </summary>
        public void ImportRelatedFiles(ImportRelatedFilesOptions options)
        {
            if (string.IsNullOrEmpty(BodyHtmlText))
                return;

            BodyHtmlText = FileReference.Replace(BodyHtmlText, m =>
            {
                string path = LocalPath(WebUtility.HtmlDecode(m.Groups["path"].Value));
                if (path == null || !File.Exists(path))
                    return m.Value;

                string contentId = Guid.NewGuid().ToString("N") + "@" + Path.GetFileName(path);
                _relatedFiles[contentId] = path;
                return m.Groups["attr"].Value + m.Groups["q"].Value + "cid:" + contentId + m.Groups["q"].Value;
            });
        }

        private static string LocalPath(string reference)
        {
            if (Uri.TryCreate(reference, UriKind.Absolute, out Uri uri) && uri.IsFile)
                return uri.LocalPath;
            return null;
        }

        internal System.Net.Mail.MailMessage ToNetMailMessage()
        {
            var message = new System.Net.Mail.MailMessage
            {
                Subject = Subject ?? string.Empty,
                SubjectEncoding = Encoding.UTF8,
                BodyEncoding = Encoding.UTF8
            };
            if (!string.IsNullOrWhiteSpace(From.Email))
                message.From = From.ToMailAddress();
            foreach (var address in To)
                message.To.Add(address.ToMailAddress());
            foreach (var address in Cc)
                message.CC.Add(address.ToMailAddress());

            // The plain text goes in Body and the HTML in a view beside it: with attachments, Mono's SmtpClient
            // writes a well-formed multipart/alternative only in that shape.
            message.Body = BodyPlainText ?? string.Empty;
            if (!string.IsNullOrEmpty(BodyHtmlText))
            {
                var html = AlternateView.CreateAlternateViewFromString(BodyHtmlText, Encoding.UTF8, "text/html");
                foreach (var related in _relatedFiles)
                    html.LinkedResources.Add(new LinkedResource(related.Value, MimeMapping.GetMimeMapping(related.Value)) { ContentId = related.Key });
                message.AlternateViews.Add(html);
            }

            foreach (var file in Attachments)
            {
                var attachment = new Attachment(file.Key, MimeMapping.GetMimeMapping(file.Value)) { Name = file.Value };
                attachment.ContentDisposition.FileName = file.Value;
                message.Attachments.Add(attachment);
            }

            return message;
        }
    }
}
