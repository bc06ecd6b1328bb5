/*
 * The payer documents of the assessment mails: report requests (an RDL report definition under ~/Rdl/ and its
 * parameter), the report generated from them, and the mail that carries it.
 * Rendering RDL to PDF is a report server's work: RdlDocumentGenerator stands in for it with a plain PDF (the
 * report header, the parameter, then each field the definition names with the value of the record's member).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity
{
    public interface IDocumentGenerator<in TSource, out TDocument>
    {
        TDocument Generate(TSource source, PreQueryRequestDto request);
    }

    public enum FormParameters
    {
        PDF,
    }

    public enum BatchHeader
    {
        [Description("Pensioner Assessment")]
        PENSIONER_ASSESSMENT,
    }

    public class RequestParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class PreQueryRequestDto
    {
        public string FilePath { get; set; }
        public string ReportHeader { get; set; }
        public RequestParameter Parameter { get; set; }
        public FormParameters RequestFormat { get; set; }
    }

    /// <summary>File names of the default images under the mail template folders.</summary>
    public static class TemplateStorageAttribute
    {
        public const string DefaultHeaderImage = "Header.png";
        public const string DefaultWatermarkImage = "Watermark.png";
    }

    public class TaxPayerTemplateReader
    {
        /// <summary>The physical path of an application path ("~/…"); works on background (Hangfire) threads too.</summary>
        public string GetServicePath(string virtualPath)
        {
            var root = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(root, virtualPath.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }
    }

    public class PayerBillDeliveryAddress
    {
        public int? StateId { get; set; }
        public int? LGAId { get; set; }
        public string TaxOffice { get; set; }
        public string TaxOfficeName { get; set; }
        public long AddressId { get; set; }
        public string Email { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
    }

    public class RdlDocumentGenerator<T> : IDocumentGenerator<T, MemoryStream>
    {
        public MemoryStream Generate(T source, PreQueryRequestDto request)
        {
            var definition = File.ReadAllText(new TaxPayerTemplateReader().GetServicePath(request.FilePath));
            var lines = new List<string> { request.ReportHeader?.Replace("''", "'") };
            if (request.Parameter != null)
                lines.Add($"{request.Parameter.Name}: {request.Parameter.Value}");
            var fields = Regex.Matches(definition, @"Fields!(\w+)\.Value").Cast<Match>().Select(m => m.Groups[1].Value).Distinct();
            foreach (var field in fields)
            {
                var value = typeof(T).GetProperty(field)?.GetValue(source);
                lines.Add($"{field}: {Convert.ToString(value, CultureInfo.InvariantCulture)}");
            }
            return WritePdf(lines);
        }

        // One A4 page of Helvetica text lines.
        private static MemoryStream WritePdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL");
            foreach (var line in lines)
                text.Append(" (").Append((line ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*");
            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {Encoding.GetEncoding(1252).GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream"
            };
            var encoding = Encoding.GetEncoding(1252);
            var stream = new MemoryStream();
            var offsets = new List<long>();
            void Write(string s) { var bytes = encoding.GetBytes(s); stream.Write(bytes, 0, bytes.Length); }
            Write("%PDF-1.4\n");
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(stream.Position);
                Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = stream.Position;
            Write($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets) Write($"{offset:D10} 00000 n \n");
            Write($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            stream.Position = 0;
            return stream;
        }
    }

    public static partial class ContextExtensions
    {
        /// <summary>
        /// The report of the request for the record: ResponseObject holds the document (a MemoryStream), or is null
        /// with the reason in StatusMessage.
        /// </summary>
        public static ResponseData<GenerateInvoiceResponse> GenerateTaxPayerReport<T>(this CyveNoSuiteDataContext context, T source,
            out IDocumentGenerator<T, MemoryStream> generator, PreQueryRequestDto request)
        {
            var response = new ResponseData<GenerateInvoiceResponse>();
            generator = new RdlDocumentGenerator<T>();
            try
            {
                response.ResponseObject = generator.Generate(source, request);
                response.Status = true;
            }
            catch (IOException ex)
            {
                response.Status = false;
                response.StatusMessage = $"Report {request.FilePath} could not be read: {ex.Message}";
            }
            return response;
        }
    }

    public static class TaxPayerExtensions
    {
        /// <summary>
        /// The notice mail of an assessment for the payer, in response.MessageClass (sent from the configured sender),
        /// with the report attached when there is one.
        /// </summary>
        public static ResponseData<GenerateInvoiceResponse> GenerateMail(PayerBillDeliveryAddress address, ResponseData<GenerateInvoiceResponse> response,
            string assessmentNo, string email, string payerName, bool isAgency, string payerReferenceNo, MemoryStream report, string invoiceNo)
        {
            var body = $"<p>Dear {payerName},</p><p>Attached to this mail is the notice of your assessment {assessmentNo}" +
                       (string.IsNullOrEmpty(invoiceNo) ? "" : $" (payment code {invoiceNo})") + ".</p>" +
                       $"<p>{address.AddressLine1}<br/>{address.AddressLine2}</p>";
            response.MessageClass = new MessageClass
            {
                Status = !string.IsNullOrWhiteSpace(email),
                AssessmentNo = assessmentNo,
                InvoiceNo = invoiceNo,
                PayerName = payerName,
                PayerReferenceNo = payerReferenceNo,
                PayerEmail = email,
                Subject = "Notice of Assessment",
                MailMessage = body,
                PdfAttachment = report,
                Attachments = report != null && report.Length > 0
                    ? new List<Attachment> { new Attachment(report, $"Assessment Notice {assessmentNo.Replace('/', '-')}.pdf", "application/pdf") }
                    : null
            };
            return response;
        }
    }

    public partial class EntityManager
    {
        /// <summary>
        /// The merchant's assessment of that number, for its notice. The header and watermark image paths are those of
        /// the notice layout; the plain report stand-in draws no images.
        /// </summary>
        public Assessment GetAssessment(string assessmentNo, string watermarkImagePath, string headerImagePath)
        {
            return _context.Assessments.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.AssessmentNo == assessmentNo);
        }
    }
}
