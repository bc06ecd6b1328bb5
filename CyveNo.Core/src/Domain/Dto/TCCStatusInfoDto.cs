/*
 * Both types report a certificate's request date alongside nullable validation and approval dates;
 * TCCStatusInfo also carries a return code and message.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class TCCStatusInfo
    {
        public DateTime Requested { get; set; }
        public DateTime? ValidatedDate { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public string ReturnCode { get; set; }
        public string ReturnMessage { get; set; }
    }

    public class TCCInfoStatusDto
    {
        public DateTime Requested { get; set; }
        public DateTime? ValidatedDate { get; set; }
        public DateTime? ApprovedDate { get; set; }
    }
}
