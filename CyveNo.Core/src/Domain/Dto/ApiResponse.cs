/*
 * JSON reply envelope with a success flag, a message, loosely typed errors and a PayerData
 * payload.
 */
using System.Text.Json.Serialization;

namespace CyveNo.Core.Domain.Dto
{
    public class ApiResponse
    {
        [JsonPropertyName("succeeded")]
        public bool Succeeded { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }

        /// <summary>
        /// Typed as object, so System.Text.Json reads any shape here into a JsonElement.
        /// </summary>
        [JsonPropertyName("errors")]
        public object Errors { get; set; }

        [JsonPropertyName("innerErrors")]
        public object InnerErrors { get; set; }

        [JsonPropertyName("data")]
        public PayerData Data { get; set; }

    }
}
