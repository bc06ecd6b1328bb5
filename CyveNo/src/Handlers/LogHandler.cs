/*
 * API log handler that does not persist entries to a data store and instead writes each one to the
 * application log, but only when the IsApiLogging app setting is true.
 */
using System.Web;
using System.Net.Http;
using GalriNo.WebApi.Logging;
using GalriNo.Domain;
using System.Threading;
using System.Threading.Tasks;
using GalriNo.Configuration;
using CyveNo.Core.Logging;

namespace CyveNo.Handlers
{
    public class LogHandler : MiApiLogHandler
    {
        
        public LogHandler(IApiLogEntry<string> apiLogEntry) : base(apiLogEntry)
        {
        }

        protected override Task<bool> LogTransactionToDataStore(HttpRequestMessage request, IApiLogEntry<string> apiLogEntry, CancellationToken cancellationToken)
        {
            if (GalriNoConfigHelper.GetAppSettingValueSafely<bool>("IsApiLogging"))
                CyveNoLog.Log.Info(apiLogEntry);
            
            // Reports success whether or not the entry was written.
            return Task.FromResult(true);
        }
    }
}
