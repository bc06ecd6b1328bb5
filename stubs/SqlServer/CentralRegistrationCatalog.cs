// Part of the SQL Server stand-in (see TdsServer.cs): the stored procedures of catalog CentralRegistration
// (CentralRegistrationConStr), the central registry's database, written from their callers in CyveNo.Data. They find
// the payer or agent by the merchant's reference number in the merchant's own data (catalog CyveNo) and change the
// registry record that the registry stand-in serves (stubs/CyveNoRemoteServices, api/reg/updateRecord at the
// merchant setting RegistrationApiRemoteUrl). Each answers @ErrID 1 when the record was changed, else 0, and @ErrMsg.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using CyveNo.Core.Domain;
using CyveNo.Data;
using CyveNo.Data.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SqlServerStandIn
{
    public static class CentralRegistrationCatalog
    {
        public static Dictionary<string, Procedure> Procedures => new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase)
        {
            ["mapEmployeeToTaxAgent"] = MapEmployeeToTaxAgent,
            ["UpdatePayerInformationFromCyveNo"] = UpdatePayerInformation,
        };

        /// <summary>Records the payer's tax agent (employer) on the payer's registry record.</summary>
        private static ProcedureResult MapEmployeeToTaxAgent(IDictionary<string, object> a)
        {
            var merchantCode = CyveNoCatalog.Arg<string>(a, "@MerchantCode");
            var agentRef = CyveNoCatalog.Arg<string>(a, "@TaxAgentReferenceNumber");
            using (var db = new CyveNoSuiteDataContext())
            {
                var agentUtin = db.TaxAgents.Where(x => x.Merchant.MerchantCode == merchantCode && x.TaxAgentReferenceNumber == agentRef)
                    .Select(x => x.TaxAgentUtin).FirstOrDefault();
                if (agentUtin == null) return Answer(0, $"Unknown tax agent {agentRef}");
                return UpdateRecord(db, merchantCode, CyveNoCatalog.Arg<string>(a, "@TaxPayerReferenceNumber"), "ind",
                    new JObject { ["TaxAgentTIN"] = agentUtin });
            }
        }

        /// <summary>Changes the revenue office and JTB TIN (those given) of a payer's ('ind') or agent's registry record.</summary>
        private static ProcedureResult UpdatePayerInformation(IDictionary<string, object> a)
        {
            var fields = new JObject();
            var office = CyveNoCatalog.Arg<long?>(a, "@RevenueOfficeId");
            var jtbTin = CyveNoCatalog.Arg<string>(a, "@JtbTin");
            if (office != null) fields["RevenueOfficeId"] = office;
            if (!string.IsNullOrEmpty(jtbTin)) fields["JtbTin"] = jtbTin;
            using (var db = new CyveNoSuiteDataContext())
                return UpdateRecord(db, CyveNoCatalog.Arg<string>(a, "@MerchantCode"), CyveNoCatalog.Arg<string>(a, "@TaxPayerReferenceNumber"),
                    CyveNoCatalog.Arg<string>(a, "@PayerType"), fields);
        }

        private static ProcedureResult UpdateRecord(CyveNoSuiteDataContext db, string merchantCode, string referenceNumber, string type, JObject fields)
        {
            var isPayer = string.Equals(type, "ind", StringComparison.OrdinalIgnoreCase);
            var utin = isPayer
                ? db.TaxPayers.Where(x => x.Merchant.MerchantCode == merchantCode && x.TaxPayerReferenceNumber == referenceNumber).Select(x => x.PayerUtin).FirstOrDefault()
                : db.TaxAgents.Where(x => x.Merchant.MerchantCode == merchantCode && x.TaxAgentReferenceNumber == referenceNumber).Select(x => x.TaxAgentUtin).FirstOrDefault();
            if (utin == null) return Answer(0, $"Unknown {(isPayer ? "payer" : "agent")} {referenceNumber}");

            string registryUrl;
            using (var entityManager = new EntityManager(merchantCode))
                registryUrl = entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RegistrationApiRemoteUrl);
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var body = new JObject { ["Utin"] = utin, ["Type"] = isPayer ? "ind" : "org", ["Fields"] = fields };
                var reply = JObject.Parse(client.UploadString(registryUrl.TrimEnd('/') + "/api/reg/updateRecord", body.ToString(Formatting.None)));
                return Answer(reply.Value<string>("StatusCode") == "00" ? 1 : 0, reply.Value<string>("StatusMessage"));
            }
        }

        private static ProcedureResult Answer(int errId, string errMsg)
        {
            var result = new ProcedureResult { RowsAffected = errId };
            result.Outputs["@ErrID"] = errId;
            result.Outputs["@ErrMsg"] = errMsg;
            return result;
        }
    }
}
