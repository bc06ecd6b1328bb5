/*
 * Result wrappers, each with alias properties over its own storage. ResponseData keeps success in
 * StatusCode, where "00" means success and the default constructor sets "-1". Response keeps
 * success in Succeeded. MessageClass keeps it in StatusId, where 1 means success, and also carries
 * mail fields and attachments. The aliases marked JsonIgnore are left out of serialised output, so
 * only the backing names appear in JSON.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Web;
using System.IO;
using System.Net.Mail;
using GalriNo.Extensions;
using Newtonsoft.Json;

namespace CyveNo.Core.Domain
{
    public class ResponseData<T>
    {
        /// <summary>
        /// A new instance reads as failed until Status is set true or StatusCode is set to "00".
        /// </summary>
        public ResponseData()
        {
            StatusCode = "-1";
        }

        /// <summary>
        /// Runs the default constructor first. Status true then writes "00" and false writes "-1";
        /// data goes to RecordResponseObject.
        /// </summary>
        public ResponseData(bool status, T data) : this()
        {
            Status = status;
            Data = data;
        }

        public string StatusCode { get; set; }
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public T RecordResponseObject { get; set; }
        /// <summary>
        /// Exact string comparison, so codes such as "0" or " 00" count as failure.
        /// </summary>
        public bool IsSuccessful => StatusCode == "00";

        // Second shape of the same answer: Status, Message and Data read and write StatusCode ("00"),
        // StatusMessage and RecordResponseObject.
        [JsonIgnore]
        public bool Status { get => IsSuccessful; set => StatusCode = value ? "00" : "-1"; }
        [JsonIgnore]
        public string Message { get => StatusMessage; set => StatusMessage = value; }
        [JsonIgnore]
        public T Data { get => RecordResponseObject; set => RecordResponseObject = value; }
        /// <summary>
        /// An untyped slot that is separate from RecordResponseObject and Data.
        /// </summary>
        public object ResponseObject { get; set; }
        public string ProxyRefId { get; set; }
        public MessageClass MessageClass { get; set; }
        public string ApiResponseCode { get; set; }
        public string ApiResponseMessage { get; set; }
    }

    public class Response<T>
    {
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public object Errors { get; set; }
        public object InnerErrors { get; set; } 
        public T Data { get; set; }
        public ResponseMeta Meta { get; set; }

        // Status, StatusMessage and RecordResponseObject read and write Succeeded, Message and Data.
        [JsonIgnore]
        public bool Status { get => Succeeded; set => Succeeded = value; }
        [JsonIgnore]
        public string StatusMessage { get => Message; set => Message = value; }
        [JsonIgnore]
        public T RecordResponseObject { get => Data; set => Data = value; }

        /// <summary>
        /// Sets only Succeeded; Message, Errors and Data keep their values.
        /// </summary>
        public void MarkAsSuccess()
        {
            Succeeded = true;
        }
    }

    public class MessageClass
    {
        public MessageClass()
        {
        }

        public MessageClass(bool status, string statusMessage)
        {
            Status = status;
            StatusMessage = statusMessage;
        }

        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public string RecordResponseObject { get; set; }

        /// <summary>
        /// Any StatusId other than 1 reads as unsuccessful, including the 0 of a new instance;
        /// setting Status false writes 0.
        /// </summary>
        public bool IsSuccessful => StatusId == 1;

        // Status reads and writes StatusId (1 = successful).
        public bool Status { get => IsSuccessful; set => StatusId = value ? 1 : 0; }
        public string Event { get; set; }
        public string AssessmentNo { get; set; }
        public string InvoiceNo { get; set; }
        public string PayerName { get; set; }
        public string PayerReferenceNo { get; set; }
        public string PayerUTIN { get; set; }
        public string PayerEmail { get; set; }
        public string From { get; set; }
        public string FromName { get; set; }
        public string Subject { get; set; }
        public string MailMessage { get; set; }
        /// <summary>
        /// The stream and attachments are excluded from JSON, so they are lost if the object is
        /// serialised and read back.
        /// </summary>
        [JsonIgnore]
        public MemoryStream PdfAttachment { get; set; }
        [JsonIgnore]
        public List<Attachment> Attachments { get; set; }
    }
}
