/*
 * Counts, per user, the records waiting in each validation and approval queue. Each public method
 * builds a list of pending items from its own source. Each item is reduced to its revenue office
 * and, for TCC applications, to the users who already signed it. The list goes to
 * CountPendingItems with the queue's page URL and notification type. CountPendingItems loads the
 * active users granted that page's active menu item, counts for each user the items in their
 * revenue offices that they have not signed, and drops users whose count is zero.
 */
using System.Collections.Generic;
using System.Linq;
using GalriNo;
using GalriNo.Linq.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>Employer annual returns awaiting validation (or approval), per user: one per agent, year and batch.</summary>
        public List<TssNotificationSummary> GetPendingAnnualReturns(bool isApproval, long? userId)
        {
            // Items whose agent has no revenue office are dropped, since no user could be matched
            // to them. Distinct runs on the database over agent, year and batch, so three rows for
            // one agent, year 2020 and batch 7 become one item. The projection into PendingItem
            // happens after ToList, in memory, and keeps only the office, so SignedBy stays empty
            // and no user is excluded as a signer.
            var items = GetTaxAgentAnnualReturnsForValidation(isApproval)
                .Where(x => x.TaxAgent.RevenueOfficeId != null)
                .Select(x => new { RevenueOfficeId = x.TaxAgent.RevenueOfficeId.Value, x.TaxAgentReferenceNumber, x.Year, x.BatchId })
                .Distinct()
                .ToList()
                .Select(x => new PendingItem { RevenueOfficeId = x.RevenueOfficeId })
                .ToList();

            // The flag picks both the page whose menu grant decides who sees the queue and the
            // notification type stamped on each summary, so the two stay paired.
            return CountPendingItems(userId,
                isApproval ? PageRedirectionUrl.ViewAnnualReturnsApproval : PageRedirectionUrl.ViewAnnualReturnsValidation,
                isApproval ? TssNotificationTypeEnum.AgentAnnualReturnsApproval : TssNotificationTypeEnum.AgentAnnualReturnsValidation,
                items);
        }

        /// <summary>Employer monthly returns awaiting validation (or approval), per user: one per agent, year and month.</summary>
        public List<TssNotificationSummary> GetPendingMonthlyReturns(bool isApproval, long? userId)
        {
            // Same shape as the annual count, but deduplicated by month instead of batch: two rows
            // for the same agent, year and month count as one.
            var items = GetTaxAgentMonthlyReturnsForValidation(isApproval)
                .Where(x => x.TaxAgent.RevenueOfficeId != null)
                .Select(x => new { RevenueOfficeId = x.TaxAgent.RevenueOfficeId.Value, x.TaxAgentReferenceNumber, x.Year, x.MonthId })
                .Distinct()
                .ToList()
                .Select(x => new PendingItem { RevenueOfficeId = x.RevenueOfficeId })
                .ToList();

            return CountPendingItems(userId,
                isApproval ? PageRedirectionUrl.ViewMonthlyReturnsApproval : PageRedirectionUrl.ViewMonthlyReturnsValidation,
                isApproval ? TssNotificationTypeEnum.AgentMonthlyReturnsApproval : TssNotificationTypeEnum.AgentMonthlyReturnsValidation,
                items);
        }

        /// <summary>Payers whose assessments await validation (or approval), per user: one per payer, as in the validation list.</summary>
        public List<TssNotificationSummary> GetPendingPayerReturns(bool isApproval, long? userId)
        {
            // Uses the same assessment filter as the validation list, so a payer with several
            // pending assessments counts once, matching the one row per payer that list shows. A
            // payer whose assessments sit in two offices yields two items, one per office.
            var items = GetAssessmentsForValidation(isApproval)
                .Select(x => new { x.RevenueOfficeId, x.TaxPayerReferenceNumber })
                .Distinct()
                .ToList()
                .Select(x => new PendingItem { RevenueOfficeId = x.RevenueOfficeId })
                .ToList();

            return CountPendingItems(userId,
                isApproval ? PageRedirectionUrl.ApproveAssessments : PageRedirectionUrl.ValidateAssessments,
                isApproval ? TssNotificationTypeEnum.PayerAnnualReturnsApproval : TssNotificationTypeEnum.PayerAnnualReturnsValidation,
                items);
        }

        /// <summary>TCC applications awaiting validation, per user, leaving out those the user has already signed.</summary>
        public List<TssNotificationSummary> GetPendingTccApplication(long? userId)
        {
            // Applications qualify only while valid and not yet validated, and only when the payer
            // has a revenue office. The user ids on the approval details are carried along so
            // CountPendingItems can skip applications the user has already signed.
            var items = _context.TccApplications
                .Where(x => x.MerchantId == _merchant.MerchantId && x.IsValid && x.IsValidated == null && x.TaxPayer.RevenueOfficeId != null)
                .Select(x => new
                {
                    RevenueOfficeId = x.TaxPayer.RevenueOfficeId.Value,
                    SignedBy = x.TccApprovalDetails.Select(y => y.UserId)
                })
                .ToList()
                .Select(x => new PendingItem { RevenueOfficeId = x.RevenueOfficeId, SignedBy = x.SignedBy.ToList() })
                .ToList();

            return CountPendingItems(userId, PageRedirectionUrl.ValidateTccApplication, TssNotificationTypeEnum.TccApplicationChecker, items);
        }

        /// <summary>Tax certificates awaiting approval, per user.</summary>
        public List<TssNotificationSummary> GetPendingTccApproval(long? userId)
        {
            // Each undeleted, undecided certificate is one item under its own revenue office.
            // Nothing is deduplicated and no signers are recorded.
            var items = _context.TaxCertificates
                .Where(x => x.MerchantId == _merchant.MerchantId && !x.IsDeleted && x.IsApproved == null)
                .Select(x => x.RevenueOfficeId)
                .ToList()
                .Select(x => new PendingItem { RevenueOfficeId = x })
                .ToList();

            return CountPendingItems(userId, PageRedirectionUrl.TaxClearanceCertificateApproval, TssNotificationTypeEnum.TccApproval, items);
        }

        /// <summary>
        /// The count of the items each user is to act on: a user has the queue when granted the menu item of its page,
        /// and counts the items of the user's revenue offices that the user has not signed yet.
        /// </summary>
        private List<TssNotificationSummary> CountPendingItems(long? userId, string pageUrl, TssNotificationTypeEnum notificationType, List<PendingItem> items)
        {
            // Returns early when nothing is pending, so the user query never runs and the result
            // is an empty list rather than rows with zero counts.
            if (!items.Any())
            {
                return new List<TssNotificationSummary>();
            }

            // Only active users of this merchant are considered, and only if their menu grants
            // include the queue's page with that menu item active. WhereIf takes userId.HasValue
            // as the condition for the single-user filter.
            var users = _context.PlatformUsers
                .Where(x => x.MerchantId == _merchant.MerchantId && x.IsActive
                            && x.PlatformAppUserMenus.Any(m => m.PlatformAppMenuItem.Url == pageUrl && m.PlatformAppMenuItem.IsActive))
                .WhereIf(userId.HasValue, x => x.UserId == userId)
                .Select(x => new
                {
                    x.UserId,
                    RevenueOffices = x.PlatformUserRevenueOffices.Select(y => y.RevenueOfficeId)
                })
                .ToList();

            // Counting runs in memory against the loaded items. Example: a user in offices 1 and 2
            // sees items in offices 1, 1 and 3, and has signed one of the office-1 items, so the
            // user gets RecordCount 1. Users left at zero are removed.
            return users
                .Select(user => new TssNotificationSummary
                {
                    UserId = user.UserId,
                    NotificationType = notificationType,
                    RecordCount = items.Count(x => user.RevenueOffices.Contains(x.RevenueOfficeId) && !x.SignedBy.Contains(user.UserId))
                })
                .Where(x => x.RecordCount > 0)
                .ToList();
        }

        /// <summary>
        /// In-memory carrier of what the count needs: the item's revenue office and the users who
        /// have already signed it.
        /// </summary>
        private class PendingItem
        {
            public long RevenueOfficeId { get; set; }
            /// <summary>
            /// Defaults to an empty list so the Contains check in CountPendingItems works for
            /// queues that record no signers.
            /// </summary>
            public List<long> SignedBy { get; set; } = new List<long>();
        }
    }
}
