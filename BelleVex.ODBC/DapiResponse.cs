/*
 * Top-level shape of a parsed reply: a payload object plus a list of status messages.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BelleVex.ODBC;
internal class DapiResponse
{
    [JsonProperty("response")]
    internal DapiResponseInfo ResponseInfo { get; set; }

    [JsonProperty("messages")]
    internal List<DapiResponseMessage> Messages { get; set; }
}
