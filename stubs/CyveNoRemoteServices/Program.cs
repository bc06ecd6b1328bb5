// Stands in for the maker's remote servers that CyveNo calls over HTTP and that can't be had here: the remote
// registration service and its portal, the tax calculator, the JTB TIN check, the invoice/notice service and the
// older CyveNo that receives approved TCCs. One listener on http://127.0.0.1:9100/ serves them all by path; the
// merchant settings (RegistrationApiRemoteUrl, TaxCalculatorServiceUrl, TaxCalculatorService, CyveNoSuiteApi,
// TaxPayerRegServiceUrl, PayerPortalBaseUrl, RemoteCyveNoServiceBaseUrl) point at it.
// Usage: mono CyveNoRemoteServices.exe [--records <folder>]   (or env CYVENO_STUB_RECORDS; default ./run/stubs/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveNoRemoteServices
{
    public static class Program
    {
        public const string Prefix = "http://127.0.0.1:9100/";

        public static int Main(string[] args)
        {
            var recordsDir = Environment.GetEnvironmentVariable("CYVENO_STUB_RECORDS");
            for (var i = 0; i < args.Length - 1; i++)
                if (args[i] == "--records") recordsDir = args[i + 1];
            if (string.IsNullOrWhiteSpace(recordsDir)) recordsDir = Path.Combine("run", "stubs");
            recordsDir = Path.GetFullPath(recordsDir);
            Directory.CreateDirectory(recordsDir);

            var dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            var records = new RecordFiles(recordsDir);
            var registry = new Registry(Path.Combine(dataDir, "registry.json"), records);
            var routes = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase)
            {
                ["GET "] = registry.List,
                ["POST api/reg/fetchPayer"] = registry.FetchPayers,
                ["POST api/reg/fetchAgent"] = registry.FetchAgents,
                ["POST api/reg/updateRecord"] = registry.UpdateRecord,
                ["POST Individual"] = c => registry.Portal(c, "ind", false),
                ["POST Organization"] = c => registry.Portal(c, "org", false),
                ["POST EditIndReg"] = c => registry.Portal(c, "ind", true),
                ["POST EditOrgReg"] = c => registry.Portal(c, "org", true),
                ["POST api/TaxCalculator"] = TaxCalculator.Compute,
                ["POST api/TaxCalculator/ComputeTax2"] = TaxCalculator.ComputeTax2,
                ["POST api/v1/PayerRegistration/validate-payer-jtb"] = new JtbCheck(Path.Combine(dataDir, "jtb-tins.csv"), records).Validate,
            };
            var tcc = new TccReceiver(records);
            var notices = new NoticeService(registry, tcc);
            routes["POST api/collection/payment/PostTCCInfo"] = tcc.Receive;
            routes["GET api/v1/Invoice/int/generate-cyveno-assessment-notice"] = notices.AssessmentNotice;
            routes["GET api/v1/Invoice/int/generate-cyveno-assessment-summary-notice"] = notices.AssessmentSummaryNotice;
            routes["GET api/v1/Invoice/int/view-tcc-certificate"] = notices.TccCertificate;

            var listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            Console.WriteLine($"CyveNo remote-service stand-ins listening on {Prefix}; records in {recordsDir}");

            var loop = new Thread(() => Serve(listener, routes)) { IsBackground = true };
            loop.Start();

            var signals = new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) };
            var got = UnixSignal.WaitAny(signals);
            Console.WriteLine($"{signals[got].Signum} received, stopping.");
            listener.Stop();
            listener.Close();
            return 0;
        }

        private static void Serve(HttpListener listener, Dictionary<string, Action<HttpListenerContext>> routes)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context, routes));
            }
        }

        private static void Handle(HttpListenerContext context, Dictionary<string, Action<HttpListenerContext>> routes)
        {
            var request = context.Request;
            var key = $"{request.HttpMethod} {request.Url.AbsolutePath.Trim('/')}";
            try
            {
                if (routes.TryGetValue(key, out var handler))
                    handler(context);
                else
                    WriteJson(context, 404, new { Message = $"No stand-in serves {request.HttpMethod} {request.Url.AbsolutePath}" });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { WriteJson(context, 500, new { Message = e.Message }); } catch (Exception) { }
            }

            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {request.Url.PathAndQuery} -> {context.Response.StatusCode}");
        }

        public static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>The request body as JSON, or null (after answering 400 with message) when it isn't JSON of type T.</summary>
        public static T ReadJson<T>(HttpListenerContext context, Func<string, object> badRequestBody) where T : JToken
        {
            var body = ReadBody(context);
            try
            {
                if (JToken.Parse(body) is T token) return token;
            }
            catch (JsonReaderException)
            {
            }

            WriteJson(context, 400, badRequestBody($"The request body is not a JSON {(typeof(T) == typeof(JArray) ? "array" : "object")}."));
            return null;
        }

        /// <summary>Fields of an application/x-www-form-urlencoded body, keys compared without case.</summary>
        public static Dictionary<string, string> ReadForm(HttpListenerContext context)
        {
            var form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in ReadBody(context).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                var name = WebUtility.UrlDecode(at < 0 ? pair : pair.Substring(0, at));
                form[name] = at < 0 ? "" : WebUtility.UrlDecode(pair.Substring(at + 1));
            }

            return form;
        }

        public static void WriteJson(HttpListenerContext context, int status, object body)
        {
            Write(context, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
        }

        public static void WriteHtml(HttpListenerContext context, int status, string html)
        {
            Write(context, status, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }

        public static void WriteText(HttpListenerContext context, int status, string text)
        {
            Write(context, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        public static void Write(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }

    /// <summary>The files, under the records folder, where the stand-ins keep what they are sent.</summary>
    public class RecordFiles
    {
        private readonly string _folder;
        private readonly object _lock = new object();

        public RecordFiles(string folder)
        {
            _folder = folder;
        }

        public string PathOf(string fileName) => Path.Combine(_folder, fileName);

        /// <summary>Appends one JSON line to the file.</summary>
        public void Append(string fileName, object record)
        {
            lock (_lock)
                File.AppendAllText(PathOf(fileName), JsonConvert.SerializeObject(record) + "\n");
        }

        /// <summary>The JSON lines written so far to the file.</summary>
        public List<JObject> ReadLines(string fileName)
        {
            var list = new List<JObject>();
            lock (_lock)
            {
                if (!File.Exists(PathOf(fileName))) return list;
                foreach (var line in File.ReadAllLines(PathOf(fileName)))
                    if (line.Trim().Length > 0) list.Add(JObject.Parse(line));
            }

            return list;
        }

        public void Save(string fileName, JToken content)
        {
            lock (_lock)
                File.WriteAllText(PathOf(fileName), content.ToString(Formatting.Indented));
        }
    }
}
