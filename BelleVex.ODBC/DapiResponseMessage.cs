/*
 * One status message from a reply: a code string and its text.
 */
using Newtonsoft.Json;

namespace BelleVex.ODBC;
internal class DapiResponseMessage
{
    [JsonProperty("code")]
    internal string Code { get; set; }

    [JsonProperty("message")]
    internal string Message { get; set; }
}
