/*
 * Holds one record parsed from JSON: its field values and its identifier.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BelleVex.ODBC;
internal class DapiFieldData
{
    /// <summary>
    /// Values keyed by field name.
    /// </summary>
    [JsonProperty("fieldData")]
    internal Dictionary<string, object> Values { get; set; }

    [JsonProperty("recordId")]
    internal string RecordId { get; set; }
}
