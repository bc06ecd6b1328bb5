/*
 * Configures Web API: CORS support, a global exception logger, a logging message handler, Json.NET
 * settings, attribute and conventional routes, and the reporting service routes.
 */
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using Microsoft.AspNet.FriendlyUrls;
using Newtonsoft.Json;
using CyveNo.Core.Domain;
using CyveNo.Handlers;
using Telerik.Reporting.Services.WebApi;

namespace CyveNo
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            EnableCrossSiteRequests(config);

            config.Services.Add(typeof(System.Web.Http.ExceptionHandling.IExceptionLogger), new TssGlobalExceptionLogger());
            
            
            // Message handlers wrap every Web API request and response, so this handler sees each
            // call.
            config.MessageHandlers.Add(new LogHandler(new GalriNo.Domain.GalriNoApiLogEntry()));
            


            //Need to make the json not to have problem with looping(serialization)
            config.Formatters.JsonFormatter.SerializerSettings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                ,
                NullValueHandling = NullValueHandling.Ignore
            };
            // ReferenceLoopHandling.Ignore skips a reference back to an object already being
            // serialized instead of throwing, and null properties are omitted. Adding text/html
            // lets browser requests that ask for HTML receive JSON.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));

            // Web API routes
            config.MapHttpAttributeRoutes();
            
            
            // Conventional route: e.g. api/payers/5 selects the payers controller with id 5, and
            // the id may be left off.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );



            ReportsControllerConfiguration.RegisterRoutes(config);
        }

        private static void EnableCrossSiteRequests(HttpConfiguration config)
        {
            config.EnableCors();
        }


    }
}
