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
            // Null, or text not matching FORMAT exactly, reads as null instead of throwing.
            if (reader.Value != null && TimeSpan.TryParseExact((string)reader.Value, FORMAT, null, out var span))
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
                // Null writes as zero, so it reads back as a zero span, not null.
                writer.WriteValue(span.HasValue ? span.Value.ToString(FORMAT) : "00:00:00.0000");
            }
            else
            {
                writer.WriteValue("00:00:00.0000");
            }
        }
    }
}
