// Stands in for the older online CyveNo (setting RemoteCyveNoServiceBaseUrl) that receives approved TCCs at
// `api/collection/payment/PostTCCInfo/`: takes a TaxPayerInfo (TaxPayerReference, Utin, PayerName, TaxOffice,
// TaxOfficeCode, TaxYear, AccessDetails "year=income=tax=receipt>…", Requestedby, Approvedby, DateApproved, TccNo,
// ExpiryDate, StateCode, Organisation, BusinessClass, Payertype, AgentUtin), appends it to tcc-pushes.jsonl in the
// records folder and answers ResponseData<TaxPayerInfo> {StatusCode, StatusId, StatusMessage, RecordResponseObject}:
// "00" received, "-2" that TCC number was received before, "-1" TccNo or Utin missing.
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CyveNoRemoteServices
{
    public class TccReceiver
    {
        private const string PushesFile = "tcc-pushes.jsonl";
        private readonly RecordFiles _records;
        private readonly object _lock = new object();

        public TccReceiver(RecordFiles records)
        {
            _records = records;
        }

        /// <summary>The last TaxPayerInfo received for this TCC number, or null.</summary>
        public JObject Find(string tccNo)
        {
            return _records.ReadLines(PushesFile).LastOrDefault(x => x.Value<string>("TccNo") == tccNo);
        }

        public void Receive(HttpListenerContext context)
        {
            var info = Program.ReadJson<JObject>(context, m => Answer("-1", 0, m, null));
            if (info == null) return;

            var tccNo = info.Value<string>("TccNo")?.Trim();
            var utin = info.Value<string>("Utin")?.Trim();
            if (string.IsNullOrEmpty(tccNo) || string.IsNullOrEmpty(utin))
            {
                Program.WriteJson(context, 200, Answer("-1", 0, "TccNo and Utin are required.", info));
                return;
            }

            lock (_lock)
            {
                if (Find(tccNo) != null)
                {
                    Program.WriteJson(context, 200, Answer("-2", 0, $"TCC {tccNo} has already been received.", info));
                    return;
                }

                info["ReceivedAt"] = DateTime.Now;
                _records.Append(PushesFile, info);
            }

            info.Remove("ReceivedAt");
            Program.WriteJson(context, 200, Answer("00", 1, $"TCC {tccNo} for {utin} received.", info));
        }

        private static object Answer(string code, int statusId, string message, JObject info) =>
            new { StatusCode = code, StatusId = statusId, StatusMessage = message, RecordResponseObject = info };
    }
}
