/*
 * Scheduled jobs that send assessment and tax clearance data on for merchants. Each job replaces
 * the shared _entityManager field with a manager bound to one merchant before calling it. Async
 * manager calls are blocked on with GetAwaiter().GetResult(), so each merchant finishes before the
 * next starts, and an exception ends the loop for the merchants that remain.
 */
using System.Collections.Generic;
using System.Linq;
using CyveNo.Data.Entity;

namespace CyveNo.Service.Assessments
{
    public class AssessmentPusherService : CyveNoServiceBase
    {
        public AssessmentPusherService()
        {
            ServiceName = "OnlineAssessmentServicePusher";
        }

        public void RunJob()
        {
            Core.Logging.CyveNoLog.Log.Debug("Job Started :: " + ServiceName);
            var merchants = EntityManager.GetMerchants();
            foreach (var merchant in merchants)
            {
                Core.Logging.CyveNoLog.Log.DebugFormat("Processing Assessment Push for Merchant::{merchantName}", merchant.Name);
                _entityManager = new EntityManager(merchant.Value);
                // GetAwaiter().GetResult() rethrows the task's own exception instead of wrapping
                // it in an AggregateException.
                _entityManager.PostAssessmentForPaymentCodeAsync().GetAwaiter().GetResult();
            }
        }

        public void SendAssessmentNoticeJob()
        {
            Core.Logging.CyveNoLog.Log.Debug("Job Started :: " + ServiceName);
            var merchants = EntityManager.GetMerchants();
            foreach (var merchant in merchants)
            {
                Core.Logging.CyveNoLog.Log.DebugFormat("Processing Approved Assessment To Recipent Email for Merchant::{merchantName}", merchant.Name);
                _entityManager = new EntityManager(merchant.Value);
                // Both arguments are passed as null for this scheduled run over all merchants.
                _entityManager.SendApprovedDirectAssessmentToRecipentEmailAsync(null, null).GetAwaiter().GetResult();
            }
        }
        public void PushAppTccOnline(IEnumerable<string> tccToPush)
        {
            Core.Logging.CyveNoLog.Log.Debug("Job Started :: " + ServiceName);
            // An empty sequence returns at once after logging; tccToPush itself must not be null,
            // since Any throws on a null source.
            if (!tccToPush.Any())
            {
                Core.Logging.CyveNoLog.Log.Info("Empty Tcc Found found so the service return successfully; Processing Approved Tcc to Push Online for TCC Confirmation based on Merchant Through hangfire once TCC has been approved::" + ServiceName);
                return;
            }
            foreach (var tccNumber in tccToPush)
            {
                Core.Logging.CyveNoLog.Log.DebugFormat("Processing Individual Approved Tcc to Push Online for TCC Confirmation based on Approved Tcc No. Through hangfire once TCC has been approved::" + ServiceName, tccNumber);
                // Null or empty numbers are skipped, and the rest are trimmed before sending.
                if (!string.IsNullOrEmpty(tccNumber))
                {
                    // Every TCC number is sent through the first merchant returned by
                    // GetMerchants, and the merchant list is read again on each iteration.
                    var merchants = EntityManager.GetMerchants().FirstOrDefault();
                    _entityManager = new EntityManager(merchants.Value);
                    _entityManager.SendApprovedTccInfoToOnlineOldCyveNo(tccNumber.Trim());
                    Core.Logging.CyveNoLog.Log.DebugFormat("Processing Approved Tcc to Push Online for TCC Confirmation based on Merchant Through hangfire once TCC has been approved::" + ServiceName + " For", tccNumber);
                }
            }
        }
        public void PushAppTccOnlineJob()
        {
            Core.Logging.CyveNoLog.Log.Debug("Job Started :: " + ServiceName);
            var merchants = EntityManager.GetMerchants();
            foreach (var merchant in merchants)
            {
                Core.Logging.CyveNoLog.Log.DebugFormat("Processing Approved Tcc to Push Online based on Merchant Through HangfireJobHourly::" + ServiceName, merchant.Name);
                _entityManager = new EntityManager(merchant.Value);
                // Unlike PushAppTccOnline, this job passes the merchant value both to the
                // constructor and to the call itself.
                _entityManager.SendApprovedTccInfoToOnlineOldCyveNoJob(merchant.Value);
            }
        }
    }
}
