// Stands in for the maker's invoice/notice service (settings TaxPayerRegServiceUrl, PayerPortalBaseUrl), whose
// `api/v1/Invoice/int/…` links CyveNo opens in the browser and its TCC mail jobs fetch:
//   generate-cyveno-assessment-notice?assessmentNo={UTIN}/{year}/{n}   assessment notice
//   generate-cyveno-assessment-summary-notice?payerutin={UTIN}          summary notice of a payer
//   view-tcc-certificate?tccNo={partner code(2)}{yy}{day of year(3)}{sequence}{check digit}
// Each answers a one-page PDF built from the number asked for: its parts, the payer's registry record and, for a
// TCC, what the TCC receiver was sent for it. A malformed number is refused with 400, an unknown payer with 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CyveNoRemoteServices
{
    public class NoticeService
    {
        private readonly Registry _registry;
        private readonly TccReceiver _tcc;

        public NoticeService(Registry registry, TccReceiver tcc)
        {
            _registry = registry;
            _tcc = tcc;
        }

        public void AssessmentNotice(HttpListenerContext context)
        {
            var number = context.Request.QueryString["assessmentNo"]?.Trim() ?? "";
            var match = Regex.Match(number, @"^(?<utin>[^/]+)/(?<year>\d{4})/(?<n>\d+)$");
            if (!match.Success)
            {
                Program.WriteText(context, 400, $"Invalid assessment number '{number}': expected UTIN/year/number.");
                return;
            }

            var utin = match.Groups["utin"].Value;
            var lines = new List<string>
            {
                $"Assessment number: {number}",
                $"Year of assessment: {match.Groups["year"].Value}",
                $"Assessment {match.Groups["n"].Value} of the year for this taxpayer",
                "",
            };
            lines.AddRange(PayerLines(utin, _registry.FindPayer(utin)));
            lines.Add("");
            lines.Add($"Issued {DateTime.Now:dd MMM yyyy HH:mm}");
            Program.Write(context, 200, "application/pdf", Pdf("Notice of Assessment", lines));
        }

        public void AssessmentSummaryNotice(HttpListenerContext context)
        {
            var utin = context.Request.QueryString["payerutin"]?.Trim() ?? "";
            if (utin.Length == 0)
            {
                Program.WriteText(context, 400, "payerutin is required.");
                return;
            }

            var payer = _registry.FindPayer(utin);
            if (payer == null)
            {
                Program.WriteText(context, 404, $"No taxpayer with UTIN {utin} is registered.");
                return;
            }

            var lines = PayerLines(utin, payer).ToList();
            lines.Add($"JTB TIN: {payer.Value<string>("JtbTin") ?? "none"}");
            lines.Add($"Registered: {payer.Value<DateTime?>("DateCreated")?.ToString("dd MMM yyyy") ?? "-"}");
            lines.Add("");
            lines.Add($"Issued {DateTime.Now:dd MMM yyyy HH:mm}");
            Program.Write(context, 200, "application/pdf", Pdf("Assessment Summary Notice", lines));
        }

        public void TccCertificate(HttpListenerContext context)
        {
            var tccNo = context.Request.QueryString["tccNo"]?.Trim() ?? "";
            var match = Regex.Match(tccNo, @"^(?<bpc>[A-Za-z0-9]{2})(?<yy>\d{2})(?<day>\d{3})(?<seq>\d+)(?<check>\d)$");
            var day = match.Success ? int.Parse(match.Groups["day"].Value) : 0;
            if (!match.Success || day < 1 || day > 366)
            {
                Program.WriteText(context, 400, $"Invalid TCC number '{tccNo}'.");
                return;
            }

            var issued = new DateTime(2000 + int.Parse(match.Groups["yy"].Value), 1, 1).AddDays(day - 1);
            var lines = new List<string>
            {
                $"Certificate number: {tccNo}",
                $"Business partner code: {match.Groups["bpc"].Value}",
                $"Issued on: {issued:dd MMM yyyy} (serial {match.Groups["seq"].Value}, check digit {match.Groups["check"].Value})",
                "",
            };

            var info = _tcc.Find(tccNo);
            if (info == null)
            {
                lines.Add("No certificate details have been received for this number.");
            }
            else
            {
                lines.AddRange(PayerLines(info.Value<string>("Utin"), _registry.FindPayer(info.Value<string>("Utin")), info.Value<string>("PayerName")));
                lines.Add($"Tax office: {info.Value<string>("TaxOffice")} ({info.Value<long?>("TaxOfficeCode")})");
                lines.Add($"Certificate for tax year: {info.Value<int?>("TaxYear")}");
                lines.Add($"Approved: {info.Value<DateTime?>("DateApproved"):dd MMM yyyy} by {info.Value<string>("Approvedby")}");
                lines.Add($"Expires: {info.Value<DateTime?>("ExpiryDate"):dd MMM yyyy}");
                lines.Add("");
                lines.Add($"{"Year",-6}{"Total income",16}{"Tax paid",16}   Receipt");
                foreach (var year in (info.Value<string>("AccessDetails") ?? "").Split(new[] { '>' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = year.Split('=').Concat(new[] { "", "", "", "" }).ToArray();
                    lines.Add($"{parts[0],-6}{parts[1],16}{parts[2],16}   {parts[3]}");
                }
            }

            Program.Write(context, 200, "application/pdf", Pdf("Tax Clearance Certificate", lines));
        }

        private static IEnumerable<string> PayerLines(string utin, JObject payer, string nameSent = null)
        {
            yield return $"Taxpayer UTIN: {utin}";
            if (payer == null)
            {
                yield return nameSent != null ? $"Taxpayer: {nameSent}" : "Taxpayer: not found in the registry";
                yield break;
            }

            var name = string.Join(" ", new[] { "Surname", "FirstName", "OtherName" }.Select(f => payer.Value<string>(f)).Where(x => !string.IsNullOrEmpty(x)));
            yield return $"Taxpayer: {name}";
            var address = string.Join(", ", new[] { "Address1", "Address2", "City", "LgaName", "StateName" }.Select(f => payer.Value<string>(f)).Where(x => !string.IsNullOrEmpty(x)));
            if (address.Length > 0) yield return $"Address: {address}";
        }

        /// <summary>A one-page A4 PDF: the title in bold, then the lines in Courier.</summary>
        private static byte[] Pdf(string title, IEnumerable<string> lines)
        {
            var content = new StringBuilder();
            content.Append($"BT /F2 16 Tf 50 790 Td ({PdfText(title)}) Tj ET\n");
            content.Append("BT /F1 10 Tf 50 760 Td 14 TL\n");
            foreach (var line in lines) content.Append($"({PdfText(line)}) Tj T*\n");
            content.Append("ET\n");

            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R /F2 5 0 R >> >> /Contents 6 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold >>",
                $"<< /Length {content.Length} >>\nstream\n{content}endstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }

            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>Text for a PDF string: ASCII only, with \, ( and ) escaped.</summary>
        private static string PdfText(string text)
        {
            var ascii = new string((text ?? "").Select(c => c < 32 || c > 126 ? '?' : c).ToArray());
            return ascii.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }
}
