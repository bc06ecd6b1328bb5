// Part of the SQL Server stand-in (see TdsServer.cs): the stored procedures of catalog CyveNo (StoredProcedureConStr),
// written from their callers in CyveNo.Data. They read and write the site's own data through CyveNoSuiteDataContext,
// so they see what EF wrote a moment before; this is why the stand-in runs inside the site's (or the tests') process.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Data;

namespace SqlServerStandIn
{
    public static class CyveNoCatalog
    {
        public static Dictionary<string, Procedure> Procedures => new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase)
        {
            ["GetTCCInfoStatus"] = GetTccInfoStatus,
            ["GetAssessmentFilingStatus"] = GetAssessmentFilingStatus,
            ["GetAssessmentObjectionSummaryAndDetails"] = GetAssessmentObjectionSummaryAndDetails,
            ["SelecteApprovedTccForWebSite"] = SelectApprovedTccForWebSite,
            ["SelectApprovedTCCAndPushOnlineBasedOnTccNo"] = a => SelectApprovedTccToPush(Arg<string>(a, "@ApprovedTccNo"), null),
            ["SelectApprovedTCCAndPushOnline"] = a => SelectApprovedTccToPush(null, Arg<string>(a, "@MerchantCode")),
            ["UpdateTccPushOnlineToTrue"] = UpdateTccPushOnlineToTrue,
        };

        /// <summary>The latest TCC application of a payer (reference number), in a tax year when one is given.</summary>
        private static ProcedureResult GetTccInfoStatus(IDictionary<string, object> a)
        {
            var refNo = Arg<string>(a, "@TaxPayerRefNo");
            var year = Arg<int?>(a, "@TaxYear");
            var table = Table(("ReturnCode", typeof(string)), ("ReturnMessage", typeof(string)), ("Requested", typeof(DateTime)),
                ("ValidatedDate", typeof(DateTime)), ("ApprovedDate", typeof(DateTime)));
            using (var db = new CyveNoSuiteDataContext())
            {
                var application = db.TccApplications
                    .Where(x => x.TaxPayerReferenceNumber == refNo && x.IsValid && (year == null || x.TaxYear == year))
                    .OrderByDescending(x => x.ApplicationDate).FirstOrDefault();
                if (application == null)
                    table.Rows.Add("-1", $"No TCC application found for {refNo}" + (year == null ? "" : $" in {year}"));
                else
                    table.Rows.Add("00",
                        application.IsApproved == true ? $"TCC {application.TccNo} approved"
                        : application.IsApproved == false || application.IsValidated == false ? "TCC application declined"
                        : application.IsValidated == true ? "TCC application validated, awaiting approval"
                        : "TCC application awaiting validation",
                        application.ApplicationDate, Db(application.ValidatedDate), Db(application.ApprovedDate));
            }

            return Result(table);
        }

        /// <summary>The latest valid assessment of a payer (UTIN), in an assessment year when one is given: "00" once it is
        /// approved, else "-1" with what it awaits. The dates of validation and approval are those of the validator's and
        /// the approver's postings; an assessment created approved (employer returns) has its creation date for both.</summary>
        private static ProcedureResult GetAssessmentFilingStatus(IDictionary<string, object> a)
        {
            var utin = Arg<string>(a, "@PayerUtin");
            var year = Arg<int?>(a, "@AssessmentYear");
            var table = Table(("StatusCode", typeof(string)), ("StatusMessage", typeof(string)), ("AssessmentId", typeof(long)),
                ("InitiatedDate", typeof(DateTime)), ("ValidatedDate", typeof(DateTime)), ("ApprovedDate", typeof(DateTime)));
            using (var db = new CyveNoSuiteDataContext())
            {
                var assessment = (from x in db.Assessments
                        join p in db.TaxPayers on x.TaxPayerReferenceNumber equals p.TaxPayerReferenceNumber
                        where p.PayerUtin == utin && x.IsValid && !x.IsDeleted && (year == null || x.AssessmentYear == year)
                        select x)
                    .OrderByDescending(x => x.AssessmentYear).ThenByDescending(x => x.CreatedDate).FirstOrDefault();
                if (assessment == null)
                {
                    table.Rows.Add("-1", $"No assessment filed for {utin}" + (year == null ? "" : $" in {year}"));
                    return Result(table);
                }

                var postings = db.AssessmentDetails.Where(x => x.AssessmentId == assessment.AssessmentId).ToList();
                DateTime? PostedOn(AssessmentUserRoleTypeEnum role, bool? done) => done != true ? null
                    : postings.Where(x => x.UserRoleType == (int)role).Select(x => (DateTime?)x.CreatedDate).Max() ?? assessment.CreatedDate;
                var validated = PostedOn(AssessmentUserRoleTypeEnum.Validator, assessment.IsValidated);
                var approved = PostedOn(AssessmentUserRoleTypeEnum.Approver, assessment.IsApproved);
                table.Rows.Add(approved != null ? "00" : "-1",
                    approved != null ? $"Assessment {assessment.AssessmentNo} approved"
                    : $"Assessment {assessment.AssessmentNo} filed on {assessment.CreatedDate:dd MMM yyyy} is awaiting {(validated == null ? "validation" : "approval")}",
                    assessment.AssessmentId, assessment.CreatedDate, Db(validated), Db(approved));
            }

            return Result(table);
        }

        /// <summary>The valid objections to a payer's assessments, each row carrying their count.</summary>
        private static ProcedureResult GetAssessmentObjectionSummaryAndDetails(IDictionary<string, object> a)
        {
            var refNo = Arg<string>(a, "@TaxPayerReferenceNumber");
            var table = Table(("TotalCount", typeof(int)), ("AssessmentId", typeof(long)), ("ObjectionId", typeof(int)),
                ("GrossIncome", typeof(decimal)), ("Tax", typeof(decimal)));
            using (var db = new CyveNoSuiteDataContext())
            {
                var objections = (from o in db.AssessmentObjections
                    join x in db.Assessments on o.AssessmentId equals x.AssessmentId
                    where x.TaxPayerReferenceNumber == refNo && o.IsValid
                    orderby o.ObjectionId
                    select o).ToList();
                foreach (var o in objections) table.Rows.Add(objections.Count, o.AssessmentId, o.ObjectionId, o.GrossIncome, o.Tax);
            }

            return Result(table);
        }

        /// <summary>An approved TCC for the public check: its years (income and tax), the payments whose receipts it
        /// names, and the business incomes of its assessments. Three empty tables when no approved TCC has the number.</summary>
        private static ProcedureResult SelectApprovedTccForWebSite(IDictionary<string, object> a)
        {
            var tccNo = Arg<string>(a, "@TccNo");
            var years = Table(("Income", typeof(decimal)), ("TaxPaid", typeof(decimal)), ("TaxYear", typeof(int)), ("TccTaxYear", typeof(int)),
                ("TccNo", typeof(string)), ("PayerAddress", typeof(string)), ("Utin", typeof(string)), ("CourtesyTitle", typeof(string)),
                ("Lastname", typeof(string)), ("Firstname", typeof(string)), ("Othernames", typeof(string)), ("BusinessName", typeof(string)));
            var payments = Table(("ReceiptNo", typeof(string)), ("PaymentDate", typeof(DateTime)), ("Amount", typeof(decimal)), ("PayerName", typeof(string)));
            var businesses = Table(("BusinessName", typeof(string)), ("NetProfit", typeof(decimal)), ("ComputedTaxPayable", typeof(decimal)),
                ("AssessmentYear", typeof(int)));
            using (var db = new CyveNoSuiteDataContext())
            {
                var tcc = db.TaxCertificates.FirstOrDefault(x => x.TccNo == tccNo && x.IsApproved == true && !x.IsDeleted);
                var details = tcc == null ? new List<TaxCertificatePaymentDetail>()
                    : db.TaxCertificatePaymentDetails.Where(x => x.TccNo == tccNo).OrderBy(x => x.TaxYear).ToList();
                foreach (var d in details)
                    years.Rows.Add(Db(d.TotalIncome), Db(d.TaxPaid), d.TaxYear, tcc.TaxYear, tcc.TccNo, tcc.Address, tcc.Utin, tcc.CourtesyTitle,
                        tcc.Lastname, tcc.Firstname, tcc.Othernames, tcc.BusinessName);

                var receipts = details.Where(x => !string.IsNullOrEmpty(x.PaymentReceipt)).Select(x => x.PaymentReceipt).ToList();
                foreach (var p in db.PaymentNormalisations.Where(x => receipts.Contains(x.ReceiptNo)).OrderBy(x => x.PaymentDate).ToList())
                    payments.Rows.Add(p.ReceiptNo, p.PaymentDate, p.Amount, p.PayerName);

                var assessmentIds = details.Select(x => x.AssessmentId).ToList();
                foreach (var b in (from i in db.PayerReturnsBusinessItems
                             join x in db.Assessments on i.AssessmentId equals x.AssessmentId
                             where assessmentIds.Contains(i.AssessmentId)
                             orderby x.AssessmentYear
                             select new { i.BusinessName, i.NetProfit, x.TaxPayable, x.AssessmentYear }).ToList())
                    businesses.Rows.Add(b.BusinessName, b.NetProfit, b.TaxPayable, b.AssessmentYear);
            }

            return Result(years, payments, businesses);
        }

        /// <summary>The rows (one per year) of one approved TCC to send to the older CyveNo: the TCC with this number, or
        /// else the earliest issued TCC of the merchant that hasn't been sent yet.</summary>
        private static ProcedureResult SelectApprovedTccToPush(string tccNo, string merchantCode)
        {
            var table = Table(("TaxPayerReferenceNumber", typeof(string)), ("PayerUtin", typeof(string)), ("PayerName", typeof(string)),
                ("ProcessingStation", typeof(string)), ("RevenueOfficeId", typeof(long)), ("AssessmentYear", typeof(long)),
                ("Requestedby", typeof(string)), ("Approvedby", typeof(string)), ("IssuedDate", typeof(DateTime)), ("TccNo", typeof(string)),
                ("ExpiryDate", typeof(DateTime)), ("EmployerName", typeof(string)), ("BusinessClass", typeof(string)),
                ("TaxAgentUtin", typeof(string)), ("TotalIncome", typeof(decimal)), ("TaxPaid", typeof(decimal)),
                ("PaymentReceipt", typeof(string)), ("TaxYear", typeof(long)));
            using (var db = new CyveNoSuiteDataContext())
            {
                var approved = db.TaxCertificates.Where(x => x.IsApproved == true && !x.IsDeleted);
                var tcc = tccNo != null
                    ? approved.FirstOrDefault(x => x.TccNo == tccNo)
                    : approved.Where(x => x.Merchant.MerchantCode == merchantCode && !x.IsDownloadToOldCyveNo).OrderBy(x => x.IssuedDate).FirstOrDefault();
                if (tcc == null) return Result(table);

                var application = db.TccApplications.FirstOrDefault(x => x.TccNo == tcc.TccNo);
                var payer = db.TaxPayers.FirstOrDefault(x => x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber);
                var agentUtin = db.TaxAgents.Where(x => x.TaxAgentReferenceNumber == payer.TaxAgentReferenceNumber).Select(x => x.TaxAgentUtin).FirstOrDefault();
                foreach (var d in db.TaxCertificatePaymentDetails.Where(x => x.TccNo == tcc.TccNo).OrderBy(x => x.TaxYear).ToList())
                    table.Rows.Add(tcc.TaxPayerReferenceNumber, tcc.Utin, $"{tcc.Lastname} {tcc.Firstname} {tcc.Othernames}".Trim(),
                        tcc.ProcessingStation, tcc.RevenueOfficeId, d.TaxYear, application?.RequestedBy, application?.ApprovedBy,
                        tcc.IssuedDate, tcc.TccNo, tcc.ExpiryDate, payer?.EmployerName, tcc.IncomeSource, agentUtin,
                        d.TotalIncome ?? 0m, d.TaxPaid ?? 0m, d.PaymentReceipt, tcc.TaxYear);
            }

            return Result(table);
        }

        /// <summary>Marks the TCC of this number and payer UTIN (@AgentUtin) as received by the older CyveNo.</summary>
        private static ProcedureResult UpdateTccPushOnlineToTrue(IDictionary<string, object> a)
        {
            var tccNo = Arg<string>(a, "@TccNo");
            var utin = Arg<string>(a, "@AgentUtin");
            using (var db = new CyveNoSuiteDataContext())
            {
                var certificates = db.TaxCertificates.Where(x => x.TccNo == tccNo && x.Utin == utin).ToList();
                certificates.ForEach(x => x.IsDownloadToOldCyveNo = true);
                db.TccApplications.Where(x => x.TccNo == tccNo && x.PayerUtin == utin).ToList().ForEach(x => x.IsPushed = true);
                db.SaveChanges();
                return new ProcedureResult { RowsAffected = certificates.Count };
            }
        }

        internal static T Arg<T>(IDictionary<string, object> args, string name)
        {
            if (!args.TryGetValue(name, out var value) || value == null) return default(T);
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        private static object Db<T>(T? value) where T : struct => value.HasValue ? (object)value.Value : DBNull.Value;

        private static DataTable Table(params (string Name, Type Type)[] columns)
        {
            var table = new DataTable();
            foreach (var column in columns) table.Columns.Add(column.Name, column.Type);
            return table;
        }

        private static ProcedureResult Result(params DataTable[] tables)
        {
            var result = new ProcedureResult();
            result.Tables.AddRange(tables);
            return result;
        }
    }
}
