/*
 * OWIN startup: Hangfire storage, dashboard and server are configured before the recurring jobs
 * are registered.
 */
using Microsoft.Owin;
using Owin;

namespace CyveNo
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            HangfireConfig.ConfigureHangfire(app);

            HangfireConfig.InitializeJobs();
        }
    }
}
