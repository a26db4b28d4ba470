/*
 * Does the same fixed-pattern date conversion as DateTimeConverter, except that values it reads
 * are shifted to local time.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BribeRa.Mobile.WebServices.Json
{
    public class JsonSqliteDateTimeConverter : DateTimeConverterBase
    {
        private const string Format = "M/d/yyyy h:mm:ss tt";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToString(Format, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }

            // ToLocalTime treats a parsed value of unspecified kind as UTC and shifts it; text that
            // fails to parse throws.
            return DateTime.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).ToLocalTime();
        }
    }
}
