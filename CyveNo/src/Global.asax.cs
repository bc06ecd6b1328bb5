/*
 * Application-level hooks. Startup wires routing, Web API, bundles, the JSON serializer choice and
 * the mail service, and the error hook logs every unhandled exception. Nested Configs exposes app
 * settings as static fields that are read once, when the class is first touched, so a missing key
 * shows up as a null string rather than an error.
 */
using GalriNo.Configuration;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Optimization;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;
using Westwind.Web.JsonSerializers;
using CyveNo.Core;
using CyveNo.Core.Logging;
using CyveNo.Core.Mail;

namespace CyveNo
{
    // Note: For instructions on enabling IIS6 or IIS7 classic mode, 
    // visit http://go.microsoft.com/?LinkId=9394801

    public class Global : HttpApplication
    {
        public static class Configs
        {
            public static readonly string CollectionUsername = ConfigurationManager.AppSettings["CollectionUsername"];
            public static readonly string CollectionPassword = ConfigurationManager.AppSettings["CollectionPassword"];
            public static readonly string TccConfirmGSNPhoneNo = ConfigurationManager.AppSettings["TccConfirmGSNPhoneNo"];
            public static readonly string StateName = ConfigurationManager.AppSettings["StateName"];
            public static readonly string PaymentOnlineUrl = ConfigurationManager.AppSettings["PaymentOnlineUrl"];
            public static readonly string PaymentNormalizationUrl = ConfigurationManager.AppSettings["PaymentNormalizationUrl"];
            public static readonly string CyveNoUrl = ConfigurationManager.AppSettings["CyveNoUrl"];
            public static readonly string TccOption = ConfigurationManager.AppSettings["TccOption"];
            public static readonly string TccAddition = ConfigurationManager.AppSettings["TccAddition"];
            public static readonly string AgencyCode = ConfigurationManager.AppSettings["AgencyCode"];
            public static readonly string AgencyName = ConfigurationManager.AppSettings["AgencyName"];
            public static readonly string RevenueName = ConfigurationManager.AppSettings["RevenueName"];
            public static readonly string RevenueCode = ConfigurationManager.AppSettings["RevenueCode"];
            public static readonly string NewRegistration = ConfigurationManager.AppSettings["NewRegistration"];
            public static readonly string IsAppDisabled = ConfigurationManager.AppSettings["IsAppDisabled"];
            public static readonly string IsJtbValidationRequired = ConfigurationManager.AppSettings["IsJtbValidationRequired"];
            public static readonly string NewTaxYearCommenceDate = ConfigurationManager.AppSettings["NewTaxYearCommenceDate"];


            public static readonly string StudentAllowRevenueOfficesString = ConfigurationManager.AppSettings["StudentAllowRevenueOffices"];
            /// <summary>
            /// Parses the comma-separated office list and trims each entry. Entries that are not
            /// numbers become null instead of being dropped, e.g. "3, x,7" gives [3, null, 7]. A
            /// missing setting gives a single null element, because an empty string still splits
            /// into one part.
            /// </summary>
            public static readonly long?[] StudentAllowRevenueOffices = (StudentAllowRevenueOfficesString ?? string.Empty).Split(',')
                .Select(n => { long r; return long.TryParse(n.Trim(), out r) ? r : (long?)null; })
                .ToArray();
        }

        void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            // This GlobalConfiguration is the Web API one: Configure calls Register and then
            // finalizes the configuration. It is distinct from the Hangfire type of the same name.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            

            BundleConfig.RegisterBundles(BundleTable.Bundles);


            // Switches the JSONSerializer default to the Json.NET parser for code that serializes
            // through it.
            JSONSerializer.DefaultJsonParserType = SupportedJsonParserTypes.JsonNet;

            //Email
            TssMailService.InitialiseEmailService();
        }


        protected void Application_Error(object sender, EventArgs e)
        {
            var lastError = Server.GetLastError();
            CyveNoLog.Log.FatalException("Application_Error Exception", lastError);
            // Only an unhandled page exception that carries an inner exception is transferred to
            // the 500 page, keeping the posted form. Any other error is only logged here.
            if (lastError is HttpUnhandledException && lastError.InnerException != null) //Override HttpUnhandledException with it's InnerException
            {
                lastError = new Exception(lastError.InnerException.Message);
                Server.Transfer($"{PageRedirectionUrl.Error500}?handler=Application_Error%20-%20Global.asax", true);
            }
        }
    }
}
