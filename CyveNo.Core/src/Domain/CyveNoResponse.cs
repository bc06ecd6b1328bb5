/*
 * Response and page types. CyveNoResponse adds a reference number to GalriNoResponseStatus, and
 * its non-generic form fixes the payload to string. PageConfirmationDto carries what a
 * confirmation page shows and links to.
 */
using System;
using System.Collections.Generic; 


using GalriNo.Domain;
using Newtonsoft.Json;

namespace CyveNo.Core.Domain
{
    public class CyveNoResponse<TEntity> : GalriNoResponseStatus<TEntity>
    {
        public string ReferenceNumber { get; set; }

        // The validation answer's shape: Message and Data read and write StatusMessage and ResponseObject.
        [JsonIgnore]
        public string Message { get => StatusMessage; set => StatusMessage = value; }
        [JsonIgnore]
        public TEntity Data { get => ResponseObject; set => ResponseObject = value; }
    }

    /// <summary>
    /// Use it when the payload is only a string.
    /// </summary>
    public class CyveNoResponse : CyveNoResponse<string>
    {
    }

    public class PageConfirmationDto
    {
        public string Utin { get; set; }
        public string ReferenceNumber { get; set; }
        public string Description { get; set; }
        public string ReturnUrl { get; set; }
        public string ActionUrl { get; set; }
        public bool ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
        public string ActivationCode { get; set; }

        /// <summary>
        /// ResponseTokens is not created here, so it reads null until a list is assigned.
        /// </summary>
        public List<GalriNo.Utilities.NameValue> ResponseTokens { get; set; }
    }

    /// <summary>
    /// Takes its name and int value from NameValue&lt;int&gt; and adds a link.
    /// </summary>
    public class PendingTaskSummaryViewModel : GalriNo.Utilities.NameValue<int>
    {
        public string Url { get; set; }
    }
}
