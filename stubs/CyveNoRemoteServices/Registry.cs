// Stands in for the maker's remote registration service (the state registry behind CyveNoServiceManager and
// RegistrationApiRemoteUrl): `api/reg/fetchPayer/` and `api/reg/fetchAgent/` answer a list of {Utin, MerchantCode}
// with one RegistrationResponseInfo per item, holding the registry record (RegistrationPullResponse /
// RegistrationPullResponseAgent) from Data/registry.json; and the registration portal pages `Individual`,
// `Organization`, `EditIndReg`, `EditOrgReg` that Registration/RegistrationRedirect posts to, which take a name,
// assign a new UTIN (next free number) or edit the record, and post the result back to the caller's ReturnUrl
// (utin, name, type, message_code, message, transactiontype) as Registration/Confirmation reads it. The root
// path lists the records by UTIN, name and revenue office (RegistrationExportServiceUrl, the localise pages' list);
// `api/reg/updateRecord` changes fields of a record for the central registration procedures of stubs/SqlServer.
// New and edited records are kept in registry-changes.json in the records folder and read again on start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CyveNoRemoteServices
{
    public class Registry
    {
        private const string ChangesFile = "registry-changes.json";
        private readonly RecordFiles _records;
        private readonly object _lock = new object();
        private readonly List<JObject> _payers;
        private readonly List<JObject> _agents;
        private readonly JObject _changes;

        public Registry(string dataFile, RecordFiles records)
        {
            _records = records;
            var data = JObject.Parse(File.ReadAllText(dataFile));
            _payers = data["Payers"].Children<JObject>().ToList();
            _agents = data["Agents"].Children<JObject>().ToList();

            var changesPath = records.PathOf(ChangesFile);
            _changes = File.Exists(changesPath)
                ? JObject.Parse(File.ReadAllText(changesPath))
                : new JObject { ["Payers"] = new JArray(), ["Agents"] = new JArray() };
            foreach (JObject payer in _changes["Payers"]) Put(_payers, "PayerUtin", payer);
            foreach (JObject agent in _changes["Agents"]) Put(_agents, "TaxAgentTIN", agent);
        }

        /// <summary>The payer record with this UTIN, or null.</summary>
        public JObject FindPayer(string utin)
        {
            lock (_lock) return (JObject)Find(_payers, "PayerUtin", utin)?.DeepClone();
        }

        public void FetchPayers(HttpListenerContext context)
        {
            Fetch(context, _payers, "PayerUtin");
        }

        public void FetchAgents(HttpListenerContext context)
        {
            Fetch(context, _agents, "TaxAgentTIN");
        }

        /// <summary>The registry's payers and agents: UTIN, name and revenue office of each.</summary>
        public void List(HttpListenerContext context)
        {
            lock (_lock)
                Program.WriteJson(context, 200, new
                {
                    Payers = _payers.Select(x => new
                    {
                        PayerUtin = x.Value<string>("PayerUtin"),
                        Name = string.Join(" ", new[] { "Surname", "FirstName", "OtherName" }.Select(f => x.Value<string>(f)).Where(v => !string.IsNullOrEmpty(v))),
                        RevenueOfficeId = x.Value<long?>("RevenueOfficeId"),
                        JtbTin = x.Value<string>("JtbTin"),
                        TaxAgentTIN = x.Value<string>("TaxAgentTIN"),
                    }),
                    Agents = _agents.Select(x => new
                    {
                        TaxAgentTIN = x.Value<string>("TaxAgentTIN"),
                        Name = x.Value<string>("OrganizationName"),
                        RevenueOfficeId = x.Value<long?>("RevenueOfficeId"),
                    }),
                });
        }

        /// <summary>One RegistrationResponseInfo (Status, StatusCode, StatusMessage, ResponseObject, Utin, MerchantCode)
        /// per requested {Utin, MerchantCode}: "00" with the record, or "-1" with no record.</summary>
        private void Fetch(HttpListenerContext context, List<JObject> list, string utinField)
        {
            var items = Program.ReadJson<JArray>(context, m => new { Message = m });
            if (items == null) return;

            var result = new JArray();
            foreach (var item in items)
            {
                var utin = (item as JObject)?.Value<string>("Utin")?.Trim();
                var merchantCode = (item as JObject)?.Value<string>("MerchantCode");
                JObject record;
                lock (_lock) record = (JObject)Find(list, utinField, utin)?.DeepClone();
                if (record != null) record["MerchantCode"] = merchantCode;

                result.Add(new JObject
                {
                    ["Utin"] = utin,
                    ["MerchantCode"] = merchantCode,
                    ["Status"] = record != null,
                    ["StatusCode"] = record != null ? "00" : "-1",
                    ["StatusMessage"] = record != null ? "Record found"
                        : string.IsNullOrEmpty(utin) ? "Utin is required" : $"No record found for {utin}",
                    ["ResponseObject"] = record,
                });
            }

            Program.WriteJson(context, 200, result);
        }

        /// <summary>The portal page: first the form (Channelcode, ReturnUrl, MerchantCode[, Utin] as posted by CyveNo),
        /// then, when that form comes back with Step=save, the record is added or changed and the result is
        /// posted on to ReturnUrl.</summary>
        public void Portal(HttpListenerContext context, string type, bool edit)
        {
            var form = Program.ReadForm(context);
            form.TryGetValue("ReturnUrl", out var returnUrl);
            if (string.IsNullOrWhiteSpace(returnUrl))
            {
                Program.WriteText(context, 400, "ReturnUrl is required.");
                return;
            }

            var isPayer = type == "ind";
            var list = isPayer ? _payers : _agents;
            var utinField = isPayer ? "PayerUtin" : "TaxAgentTIN";
            var nameFields = isPayer ? new[] { "Surname", "FirstName", "OtherName" } : new[] { "OrganizationName" };
            var contactFields = isPayer ? new[] { "Email", "PhoneNo", "RevenueOfficeId" } : new[] { "Email", "MobileLine", "RevenueOfficeId" };
            var transactionType = edit ? "Edit" : "New";
            form.TryGetValue("Utin", out var utin);
            utin = utin?.Trim();

            lock (_lock)
            {
                var record = edit ? Find(list, utinField, utin) : null;
                if (edit && record == null)
                {
                    Program.WriteHtml(context, 200, PostBack(returnUrl, utin, "", type, "-1",
                        string.IsNullOrEmpty(utin) ? "Utin is required" : $"No record found for {utin}", transactionType));
                    return;
                }

                form.TryGetValue("Step", out var step);
                var missing = nameFields.Take(isPayer ? 2 : 1).Where(f => !form.TryGetValue(f, out var v) || string.IsNullOrWhiteSpace(v)).ToList();
                if (step != "save" || missing.Any())
                {
                    var title = (edit ? "Edit " : "New ") + (isPayer ? "individual" : "organisation") + " registration";
                    var newUtin = edit ? null : NextUtin(list, utinField, isPayer ? 2100000001L : 3100000001L);
                    var error = step == "save" ? "Please enter " + string.Join(", ", missing) + "." : null;
                    Program.WriteHtml(context, 200, FormPage(context.Request.Url.AbsolutePath, title, form, record,
                        nameFields.Concat(contactFields), edit ? utin : newUtin, error));
                    return;
                }

                if (!edit)
                {
                    utin = NextUtin(list, utinField, isPayer ? 2100000001L : 3100000001L);
                    record = new JObject
                    {
                        [utinField] = utin,
                        ["ChannelCode"] = form.TryGetValue("Channelcode", out var channel) ? channel : null,
                        ["IsActive"] = true,
                        [isPayer ? "DateCreated" : "Datecreated"] = DateTime.Now,
                    };
                    list.Add(record);
                }

                foreach (var field in nameFields.Concat(contactFields))
                    record[field] = form.TryGetValue(field, out var value) && value.Trim().Length > 0 ? value.Trim() : null;
                record["RevenueOfficeId"] = long.TryParse(record.Value<string>("RevenueOfficeId"), out var office) ? office : (long?)null;

                SaveChange(isPayer, utinField, record);

                var name = string.Join(" ", nameFields.Select(f => record.Value<string>(f)).Where(x => !string.IsNullOrEmpty(x)));
                Program.WriteHtml(context, 200, PostBack(returnUrl, utin, name, type, "00",
                    edit ? "Registration updated successfully" : "Registration successful", transactionType));
            }
        }

        /// <summary>Changes fields of a payer's (Type 'ind') or agent's record, as the central registration database's
        /// procedures do (stubs/SqlServer): {Utin, Type, Fields: {name: value}}; answers StatusCode "00", or "-1" with no
        /// record of that UTIN.</summary>
        public void UpdateRecord(HttpListenerContext context)
        {
            var request = Program.ReadJson<JObject>(context, m => new { StatusCode = "-1", StatusMessage = m });
            if (request == null) return;

            var isPayer = request.Value<string>("Type") == "ind";
            var utinField = isPayer ? "PayerUtin" : "TaxAgentTIN";
            var utin = request.Value<string>("Utin");
            lock (_lock)
            {
                var record = Find(isPayer ? _payers : _agents, utinField, utin);
                if (record == null)
                {
                    Program.WriteJson(context, 200, new { StatusCode = "-1", StatusMessage = $"No registry record for {utin}" });
                    return;
                }

                foreach (var field in ((JObject)request["Fields"]).Properties()) record[field.Name] = field.Value;
                SaveChange(isPayer, utinField, record);
            }

            Program.WriteJson(context, 200, new { StatusCode = "00", StatusMessage = $"Registry record {utin} updated" });
        }

        private void SaveChange(bool isPayer, string utinField, JObject record)
        {
            var changes = (JArray)_changes[isPayer ? "Payers" : "Agents"];
            changes.Where(x => x.Value<string>(utinField) == record.Value<string>(utinField)).ToList().ForEach(x => x.Remove());
            changes.Add(record.DeepClone());
            _records.Save(ChangesFile, _changes);
        }

        private static JObject Find(List<JObject> list, string utinField, string utin)
        {
            if (string.IsNullOrEmpty(utin)) return null;
            return list.FirstOrDefault(x => string.Equals(x.Value<string>(utinField), utin, StringComparison.OrdinalIgnoreCase));
        }

        private static void Put(List<JObject> list, string utinField, JObject record)
        {
            list.RemoveAll(x => x.Value<string>(utinField) == record.Value<string>(utinField));
            list.Add((JObject)record.DeepClone());
        }

        /// <summary>One past the highest numeric UTIN in the list (first when the list holds none).</summary>
        private static string NextUtin(List<JObject> list, string utinField, long first)
        {
            var numbers = list.Select(x => long.TryParse(x.Value<string>(utinField), out var n) ? n : 0).Where(n => n > 0).ToList();
            return (numbers.Any() ? numbers.Max() + 1 : first).ToString();
        }

        private static string FormPage(string action, string title, Dictionary<string, string> form, JObject record,
            IEnumerable<string> fields, string utin, string error)
        {
            var html = new StringBuilder();
            html.Append($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{Enc(title)}</title></head><body>");
            html.Append($"<h1>{Enc(title)}</h1>");
            if (error != null) html.Append($"<p style=\"color:#b00\">{Enc(error)}</p>");
            html.Append($"<p>UTIN: <b>{Enc(utin)}</b>{(record == null ? " (assigned on submit)" : "")}</p>");
            html.Append($"<form method=\"post\" action=\"{Enc(action)}\">");
            foreach (var hidden in new[] { "Channelcode", "ReturnUrl", "MerchantCode", "Utin" })
                if (form.TryGetValue(hidden, out var v)) html.Append($"<input type=\"hidden\" name=\"{hidden}\" value=\"{Enc(v)}\">");
            html.Append("<input type=\"hidden\" name=\"Step\" value=\"save\">");
            foreach (var field in fields)
            {
                var value = form.TryGetValue(field, out var posted) ? posted : record?.Value<string>(field);
                html.Append($"<p><label>{field} <input name=\"{field}\" value=\"{Enc(value)}\"></label></p>");
            }

            html.Append("<p><button type=\"submit\">Submit</button></p></form></body></html>");
            return html.ToString();
        }

        /// <summary>A page that posts the registration result to returnUrl by itself.</summary>
        private static string PostBack(string returnUrl, string utin, string name, string type, string code, string message, string transactionType)
        {
            var fields = new Dictionary<string, string>
            {
                ["utin"] = utin, ["name"] = name, ["type"] = type, ["message_code"] = code, ["message"] = message,
                ["transactiontype"] = transactionType,
            };
            var html = new StringBuilder();
            html.Append($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{Enc(message)}</title></head><body>");
            html.Append($"<p>{Enc(message)}</p><form id=\"postback\" method=\"post\" action=\"{Enc(returnUrl)}\">");
            foreach (var field in fields) html.Append($"<input type=\"hidden\" name=\"{field.Key}\" value=\"{Enc(field.Value)}\">");
            html.Append("<button type=\"submit\">Continue</button></form>");
            html.Append("<script>document.getElementById('postback').submit();</script></body></html>");
            return html.ToString();
        }

        private static string Enc(string value) => WebUtility.HtmlEncode(value ?? "");
    }
}
