/*
 * Scheduled job that emails each user a single digest of their pending notifications. The
 * parameterless Run works only between 08:00 and 17:00 on weekdays and then walks every merchant,
 * while Run with a merchant code skips that time check. ProcessRun rebinds the shared entity
 * manager and mail settings to the current merchant before anything else, so ProcessNotification
 * must run after it to send with that merchant's settings. Pending items are grouped by user, and
 * one email goes to each user.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;

using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Core.Mail;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Service.Notifications;

namespace CyveNo.Service.Notifications
{
    public class AnnualReturnsNotification : CyveNoServiceBase
    {
        /// <summary>
        /// Replaced each time ProcessRun starts a merchant, so it always holds the settings of the
        /// merchant being processed.
        /// </summary>
        private MailSettingsDto _mailSettings;
        
        public AnnualReturnsNotification()
        {
            ServiceName = "AnnualReturnsNotification";
        }

        public void Run()
        {
            CyveNoLog.Log.Debug("Job Started :: " + ServiceName);

            var begin = new TimeSpan(08, 0, 0);
            var end = new TimeSpan(17, 0, 0);
            var now = System.DateTime.Now;

            // Uses the server's local clock; for example, a Tuesday at 18:30 or a Saturday at
            // 10:00 returns before any merchant is touched.
            if (!now.TimeOfDay.IsBetween(begin, end) || now.IsWeekendDay()) return;

            var merchants = EntityManager.GetMerchants();
            foreach (var merchant in merchants)
            {
                CyveNoLog.Log.DebugFormat("Processing Notification for Merchant::{merchantName}", merchant.Name);
                // The merchant's Value is the merchant code that ProcessRun binds to.
                ProcessRun(merchant.Value);
            }
        }
        /// <summary>
        /// Processes one merchant straight away, with no office-hours or weekend check.
        /// </summary>
        public void Run(string merchantCode)
        {
            ProcessRun(merchantCode);
        }

        private void ProcessRun(string merchantCode)
        {
            _entityManager = new EntityManager(merchantCode);
            _mailSettings = _entityManager.GetMerchantMailSettingsDto();

            List<TssNotificationSummary> pendingNotifications =_entityManager.GetPendingNotification();
            CyveNoLog.Log.Debug(pendingNotifications);

            // With nothing pending the user lookup is skipped, so no email is sent for this
            // merchant.
            if (!pendingNotifications.Any())
            {
                CyveNoLog.Log.Debug("No pending notification");
                return;
            }

            // Loads every affected user in one call, using each distinct user id once.
            List<PlatformUser> userInfos = _entityManager.GetUsers(pendingNotifications.Select(x => x.UserId).Distinct().ToList());
            var notificationGroup = pendingNotifications.GroupBy(a => a.UserId)
                .Select(grp => new { UserId = grp.Key, Items = grp.ToList() }).ToList();
            foreach (var userItem in notificationGroup)
            {
                // Single throws if a grouped user id matches no loaded user or more than one,
                // which stops the rest of this merchant's run.
                var user = userInfos.Single(x => x.UserId == userItem.UserId);
                ProcessNotification(user, userItem.Items);
            }
        }

        private void ProcessNotification(PlatformUser user, List<TssNotificationSummary> items)
        {
            string fullName = user.FirstName + " " + user.LastName;
            var templateFilePath = CyveNoCoreHelper.GetAppMapPath(CyveNoConfigs.DocumentTemplate.PendingRequestEmailTemplate).ToFileInfo().FullName;
            
            IEmailContent emailContent =  new EmailContent
                      {
                          Subject = "You Have Notifications",
                          To = new List<NameValue>() { new NameValue(fullName, user.Email) }
                      };

            // DashboardUrl is not set here, so the template receives it as null.
            PendingRequestViewModel viewmodel = new PendingRequestViewModel
            {
                Fullname = fullName,
                EmailAddress = user.Email,
                Notifications = items
            };

            CyveNoLog.Log.Debug(templateFilePath);
            CyveNoLog.Log.Info(viewmodel);

            var mailService = new TssMailService(_mailSettings);
            // Each user receives a single email listing all of their grouped items.
            mailService.Send(emailContent, templateFilePath, viewmodel);
        }
    }
}
