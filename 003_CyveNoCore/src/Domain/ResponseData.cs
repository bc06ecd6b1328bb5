using System; using System.Collections.Generic; using System.Linq; using System.Web;
using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class ResponseData<T>
    {
        public ResponseData()
        {
            StatusCode = "-1";
        }

        public string StatusCode { get; set; }
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public T RecordResponseObject { get; set; }
        public bool IsSuccessful => StatusCode == "00";
    }

    public class Response<T>
    {
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public object Errors { get; set; }
        public object InnerErrors { get; set; } 
        public T Data { get; set; }
    }

    public class MessageClass
    {
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public string RecordResponseObject { get; set; }

        public bool IsSuccessful => StatusId == 1;
    }
}
