/*
 * Renders a template with @Model placeholders through TssMailService and checks two results: the
 * rendered text written back into EmailContent.Body, and the message file left in the pickup
 * folder named by the test config. The test expects the message to show up in that folder as an
 * .eml file, so no SMTP server is contacted.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Mail;
using GalriNo.Utilities;
using Xunit;

namespace CyveNo.Tests.Core
{
    public class TssMailServiceTests
    {
        public class NoticeModel
        {
            public string Name { get; set; }
            public decimal Amount { get; set; }
        }

        [Fact]
        public void Template_is_rendered_with_the_model_and_the_message_lands_in_the_pickup_folder()
        {
            // The pickup folder comes from the test config's <system.net><mailSettings><smtp>.
            var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            // Fails early if the config does not deliver to a pickup folder, since the assertions
            // below look for the message as a file there.
            Assert.Equal(SmtpDeliveryMethod.SpecifiedPickupDirectory, smtp.DeliveryMethod);
            var pickup = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
            Directory.CreateDirectory(pickup);
            // Files already in the folder are noted so that Except below isolates the message this
            // send adds; Assert.Single then fails if none or several appear.
            var existing = Directory.GetFiles(pickup, "*.eml");

            var template = Path.GetTempFileName();
            File.WriteAllText(template, "<p>Dear @Model.Name, your tax of @Model.Amount is due.</p>");
            var content = new EmailContent { Subject = "Assessment notice" };
            content.To.Add(new NameValue("Ada Okafor", "ada@payer.example"));
            var settings = new MailSettingsDto { Host = "127.0.0.1", Port = 25, Username = "noreply@cyveno.example", Password = "x", SenderDisplayName = "CyveNo" };

            try
            {
                new TssMailService(settings).Send(content, template, new NoticeModel { Name = "Ada", Amount = 402500m });
            }
            finally
            {
                File.Delete(template);
            }

            // The decimal 402500m appears in the body as written, without grouping or decimal
            // places.
            Assert.Equal("<p>Dear Ada, your tax of 402500 is due.</p>", content.Body);
            var sent = Assert.Single(Directory.GetFiles(pickup, "*.eml").Except(existing));
            var message = File.ReadAllText(sent);
            Assert.Contains("Subject: Assessment notice", message);
            Assert.Contains("ada@payer.example", message);
            Assert.Contains("Dear Ada, your tax of 402500 is due.", message);
            // Deleting the message keeps it out of later runs' listings.
            File.Delete(sent);
        }
    }
}
