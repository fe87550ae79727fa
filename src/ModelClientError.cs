/*
 * Maps an error JSON body whose "errors" array holds objects with status, title and detail keys,
 * named through JsonProperty.
 */
using Newtonsoft.Json;

namespace ObviNo.Connectors45.OroCommerce
{
    public class ClientErrorCollection
    {
        [JsonProperty("errors")]
        public ClientError[] Errors { get; set; }
    }

    public class ClientError
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("detail")]
        public string Detail { get; set; }
    }
}
