/*
 * Sends a forgot-password mail through the mail service and checks that it arrives as a new .eml
 * file in a fixed pickup folder, with the reset link, the subject text and the recipient address.
 * The test lists the folder before sending, so it can pick out the one new file even if older
 * mails are still there.
 */
using System;
using System.IO;
using System.Linq;
using CyveNo.Core.Domain.Dto;
using CyveNo.Service.Mail;
using GalriNo.Utilities;
using Xunit;

namespace CyveNo.Tests.Service
{
    public class MailManagerTests
    {
        [Fact]
        public void Forgot_password_mail_reaches_the_pickup_folder_with_its_reset_link()
        {
            const string folder = "/tmp/cyveno-test-mail";
            Directory.CreateDirectory(folder);
            var before = Directory.GetFiles(folder, "*.eml").ToList();

            new MailManagerService().SendForgotPasswordEmail("DEMO", new TssServerDto { BaseUrl = "http://127.0.0.1:8080" },
                "RESETCODE123", new NameValue("Hauwa Staff", "hq@demo.example"));

            // Single throws unless exactly one new .eml file appeared, so a missing mail and a
            // duplicate mail both fail here.
            var mail = Directory.GetFiles(folder, "*.eml").Except(before).Single();
            var text = File.ReadAllText(mail);
            // The file is deleted before the asserts run, so a failed assert doesn't leave it
            // behind to confuse the next run's listing.
            File.Delete(mail);
            Assert.Contains("/Account/PasswordReset/RESETCODE123", text);
            Assert.Contains("Password Reset Request", text);
            Assert.Contains("hq@demo.example", text);
        }
    }
}
