/*
 * Describes one field parsed from JSON metadata.
 */
using Newtonsoft.Json;

namespace BelleVex.ODBC;
internal class DapiFieldMetadata
{
    [JsonProperty("name")]
    internal string Name { get; set; }

    [JsonProperty("type")]
    internal string FieldType { get; set; }

    /// <summary>
    /// The JSON key is "result"; the property name differs from it.
    /// </summary>
    [JsonProperty("result")]
    internal string DataType { get; set; }

    [JsonProperty("global")]
    internal bool Global { get; set; }
}
