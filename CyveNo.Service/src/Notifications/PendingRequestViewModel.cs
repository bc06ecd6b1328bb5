/*
 * Data handed to the pending-request email template: the recipient's name and address plus the
 * notifications listed in the email.
 */
using CyveNo.Core.Domain;
using System.Collections.Generic;

namespace CyveNo.Service.Notifications
{
    public class PendingRequestViewModel
    {
        public string Fullname { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// The notification job never sets this property.
        /// </summary>
        public string DashboardUrl { get; set; }

        public List<TssNotificationSummary> Notifications { get; set; }
    }
}
