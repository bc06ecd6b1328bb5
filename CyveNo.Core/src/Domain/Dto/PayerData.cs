/*
 * The payer the JTB TIN check answers with (ApiResponse.Data): the names registered for the TIN.
 */
using System.Text.Json.Serialization;

namespace CyveNo.Core.Domain.Dto
{
    public class PayerData
    {
        [JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [JsonPropertyName("lastName")]
        public string LastName { get; set; }
    }
}
