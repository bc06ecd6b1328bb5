// Stands in for the maker's Joint Tax Board TIN check behind `{CyveNoSuiteApi}api/v1/PayerRegistration/validate-payer-jtb`:
// takes {jtb_utin, payer_type (1 individual, 2 organisation), first_name, last_name, other_name} and answers the
// ApiResponse shape {succeeded, message, errors, innerErrors, data: {jtbTin, payerType, firstName, lastName, otherName}}.
// A TIN must be 10 digits (one dash between digits allowed); it is then looked up in Data/jtb-tins.csv, and its
// payer type and the names sent must agree with the list. Every check is appended to jtb-checks.jsonl in the
// records folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CyveNoRemoteServices
{
    public class JtbCheck
    {
        private const string ChecksFile = "jtb-checks.jsonl";
        private readonly RecordFiles _records;
        private readonly Dictionary<string, string[]> _tins = new Dictionary<string, string[]>();

        /// <summary>Reads the list (lines starting with # skipped): header Tin,PayerType,FirstName,LastName,OtherName (organisations: name in FirstName).</summary>
        public JtbCheck(string csvFile, RecordFiles records)
        {
            _records = records;
            foreach (var line in File.ReadAllLines(csvFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Skip(1))
            {
                var cells = line.Split(',').Select(c => c.Trim().Trim('"')).ToArray();
                _tins[cells[0]] = cells;
            }
        }

        public void Validate(HttpListenerContext context)
        {
            var request = Program.ReadJson<JObject>(context, m => Answer(false, m, null));
            if (request == null) return;

            var tin = request.Value<string>("jtb_utin")?.Trim() ?? "";
            var payerType = request.Value<int?>("payer_type") ?? 1;
            var firstName = request.Value<string>("first_name")?.Trim();
            var lastName = request.Value<string>("last_name")?.Trim();

            var status = 200;
            object answer;
            var digits = Regex.IsMatch(tin, @"^\d+(-\d+)?$") ? tin.Replace("-", "") : null;
            if (digits == null || digits.Length != 10)
            {
                status = 400;
                answer = Answer(false, $"Invalid JTB TIN '{tin}': a JTB TIN has 10 digits.", null);
            }
            else if (!_tins.TryGetValue(digits, out var entry))
            {
                answer = Answer(false, $"JTB TIN {tin} was not found on the Joint Tax Board register.", null);
            }
            else if (entry[1] != payerType.ToString())
            {
                answer = Answer(false, $"JTB TIN {tin} is not registered to {(payerType == 2 ? "an organisation" : "an individual")}.", null);
            }
            else if (!SameName(firstName, entry[2]) || !SameName(lastName, entry[3]))
            {
                answer = Answer(false, $"The name given does not match the name registered for JTB TIN {tin}.", null);
            }
            else
            {
                answer = Answer(true, $"JTB TIN {tin} is valid.", new
                {
                    jtbTin = entry[0], payerType = int.Parse(entry[1]), firstName = entry[2], lastName = entry[3], otherName = entry[4],
                });
            }

            _records.Append(ChecksFile, new { at = DateTime.Now, request, status, answer });
            Program.WriteJson(context, status, answer);
        }

        /// <summary>A name that was sent must equal the registered one, ignoring case and spaces around it.</summary>
        private static bool SameName(string sent, string registered)
        {
            return string.IsNullOrEmpty(sent) || string.Equals(sent, registered, StringComparison.OrdinalIgnoreCase);
        }

        private static object Answer(bool succeeded, string message, object data) =>
            new { succeeded, message, errors = (object)null, innerErrors = (object)null, data };
    }
}
