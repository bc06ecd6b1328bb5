using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Hangfire;

namespace CyveNo.Tests.Web
{
    /// <summary>
    /// Puts a request on 127.0.0.1 (the seeded merchant's host) in place, as the site has it when an API call arrives.
    /// </summary>
    internal static class WebTestContext
    {
        public const string StaffUser = "{\"UserId\":1,\"Username\":\"admin@demo.example\",\"Fullname\":\"Ada Admin\",\"RevenueOffices\":[1,2,3],\"UserType\":4}";
        public const string Officer = "{\"UserId\":2,\"Username\":\"officer@demo.example\",\"Fullname\":\"Tunde Officer\",\"RevenueOffices\":[1],\"UserType\":1}";
        public const string Validator = "{\"UserId\":3,\"Username\":\"validator@demo.example\",\"Fullname\":\"Vera Validator\",\"RevenueOffices\":[1],\"UserType\":2}";
        public const string Approver = "{\"UserId\":4,\"Username\":\"approver@demo.example\",\"Fullname\":\"Ayo Approver\",\"RevenueOffices\":[1],\"UserType\":8}";

        static WebTestContext()
        {
            // EF reads its configuration once; under Mono that must happen before a web request is in place.
            using (var context = new CyveNo.Data.CyveNoSuiteDataContext()) context.Merchants.Any();
            System.AppDomain.CurrentDomain.SetData(".appPath", System.AppDomain.CurrentDomain.BaseDirectory);
            System.AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Jobs the API enqueues are stored, as the site's Hangfire does; no server runs them here.
            Hangfire.GlobalConfiguration.Configuration.UseInMemoryStorage();
            SqlServerStandIn.StandInModule.Start(System.Configuration.ConfigurationManager.ConnectionStrings["StoredProcedureConStr"].ConnectionString);
        }

        public static T Controller<T>(string serviceUser = StaffUser) where T : ApiController, new()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/test");
            if (serviceUser != null) request.Headers.Add("Tss-SerUI", serviceUser);
            return new T { Request = request, Configuration = new HttpConfiguration() };
        }
    }
}
