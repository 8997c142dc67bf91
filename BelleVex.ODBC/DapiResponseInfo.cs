/*
 * Payload of a reply; which of these properties get filled depends on the JSON received, and
 * absent keys leave them null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Dynamic;

namespace BelleVex.ODBC;
internal class DapiResponseInfo
{
    [JsonProperty("recordId")]
    internal string RecordId { get; set; }

    [JsonProperty("modId")]
    internal string ModificationId { get; set; }

    [JsonProperty("token")]
    internal string Token { get; set; }

    [JsonProperty("data")]
    internal List<DapiFieldData> Data { get; set; }

    /// <summary>
    /// ExpandoObject takes members dynamically, so portal data needs no fixed class.
    /// </summary>
    [JsonProperty("portalData")]
    internal ExpandoObject PortalData { get; set; }

    [JsonProperty("fieldMetaData")]
    internal List<DapiFieldMetadata> FieldMetaData { get; set; }
}
