using Newtonsoft.Json;
using System;

namespace BelleVex.SA.Common
{
    public class TimeSpanConverter : JsonConverter
    {
        private const string FORMAT = @"hh\:mm\:ss\.ffff";

        public override bool CanConvert(Type objectType)
        {
            // Plain TimeSpan is not matched.
            return objectType == typeof(TimeSpan?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Null, or text matching neither FORMAT nor the constant format that spans of a day or
            // more and negative spans are written in, reads as null instead of throwing.
            if (reader.Value != null && (TimeSpan.TryParseExact((string)reader.Value, FORMAT, null, out var span) || TimeSpan.TryParseExact((string)reader.Value, "c", null, out span)))
            {
                return span;
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is TimeSpan?)
            {
                var span = value as TimeSpan?;
                // Null writes as zero, so it reads back as a zero span, not null. FORMAT has no days
                // and no sign, so spans outside 0 to 24 hours keep them in the constant format.
                writer.WriteValue(span.HasValue ? span.Value.ToString(span.Value.Days != 0 || span.Value < TimeSpan.Zero ? "c" : FORMAT) : "00:00:00.0000");
            }
            else
            {
                writer.WriteValue("00:00:00.0000");
            }
        }
    }
}
