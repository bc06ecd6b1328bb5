/*
 * Sets up Hangfire inside the OWIN pipeline: in-memory job storage, a dashboard under /jobs open
 * only to authenticated users, and a background server in this process. InitializeJobs must run
 * after storage is configured. Because the storage is in memory, recurring jobs are lost on
 * restart and are registered again at each startup.
 */
using Hangfire;
using Hangfire.Dashboard;
using Microsoft.Owin.Extensions;
using GalriNo.Configuration;
using Owin;
using CyveNo.Service.Assessments;
using CyveNo.Service.Notifications;
using System.Web;

namespace CyveNo
{
    public class HangfireConfig
    {
        public static void ConfigureHangfire(IAppBuilder app)
        {
            var options = new DashboardOptions
            {
                AppPath = VirtualPathUtility.ToAbsolute("~"), //The path for the Back To Site link.
                Authorization = new[] //Those users authorized to login and vew the dashboard
            {
                new CustomAuthorizationFilter()
            }
            };

            GlobalConfiguration.Configuration.UseInMemoryStorage();

            app.UseHangfireDashboard("/jobs", options);
            // Pins the middleware registered above to the Authenticate stage of the IIS integrated
            // pipeline.
            app.UseStageMarker(PipelineStage.Authenticate);

            app.UseHangfireServer();
        }

        public static void InitializeJobs()
        {
            var cronExp = GalriNoConfigHelper.GetAppSettingValue("AssessmentCronExpression");

            // A blank setting falls back to an every-60-minute expression; the TCC setting below
            // falls back to every 30 minutes.
            if (string.IsNullOrWhiteSpace(cronExp))
            {
                cronExp = Cron.MinuteInterval(60);
            }

            var assessmentQueJobCronExp = GalriNoConfigHelper.GetAppSettingValue("TccCronExpression");

            if (string.IsNullOrWhiteSpace(assessmentQueJobCronExp))
            {
                assessmentQueJobCronExp = Cron.MinuteInterval(30);
            }

            string jobId = "482cbab9d555-423abfe6c2c5b541276c";
            string jobId1 = "412cbab9d666-423abfe6c2c5b541276c";
            
            // These ids are cleared before the AddOrUpdate calls so jobs from earlier
            // registrations do not stay scheduled. The AssessmentPusherService id is removed and
            // then added again below, which gives it a fresh registration.
            RecurringJob.RemoveIfExists("b86317c520694b2a9b9e7efd22abe237");
            RecurringJob.RemoveIfExists(jobId);
            RecurringJob.RemoveIfExists(jobId1);
            
            RecurringJob.RemoveIfExists("d86317cb20694b2a9b9e7efd22abe233"); //AssessmentPusherService job id remove
            RecurringJob.RemoveIfExists("d86317cb20694b2a9b9e7efd22abe233"); //AssessmentPusherService job id remove
            
            RecurringJob.RemoveIfExists("d86317cb20694b2a9b9e7efd22abe233"); //AssessmentPusherService job id remove
            RecurringJob.RemoveIfExists("d86517cb20694b2a9b9e7efd22aze233");
            
            // Each recurring job runs at minute 0 of every hour; when the schedule fires, Hangfire
            // resolves the generic type and calls the method.
            RecurringJob.AddOrUpdate<AnnualReturnsNotification>(jobId, x => x.Run(),
                Cron.Hourly());
            
            
            var jobId2 = "d86317cb20694b2a9b9e7efd22abe233";
            RecurringJob.AddOrUpdate<AssessmentPusherService>(jobId2, x => x.RunJob(),
                Cron.Hourly());
            
            var jobId3 = "l86317cb20594b2a9b9e7efd27abe233";
            RecurringJob.AddOrUpdate<AssessmentPusherService>(jobId3, x => x.SendAssessmentNoticeJob(), 
                Cron.Hourly());
        }

        public class CustomAuthorizationFilter : IDashboardAuthorizationFilter
        {
            public bool Authorize(DashboardContext context)
            {
                // Denies access when there is no current HTTP context or its user is not
                // authenticated.
                var user = HttpContext.Current != null ? HttpContext.Current.User : null;
                return user != null && user.Identity != null && user.Identity.IsAuthenticated;
            }
        }
       
    }
}
