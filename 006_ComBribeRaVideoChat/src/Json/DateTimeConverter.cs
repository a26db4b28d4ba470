/*
 * Writes DateTime as invariant month/day/year 12-hour AM/PM text, but reads with DateTime.Parse,
 * so other invariant layouts also parse.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Com.BribeRa.VideoChat.Json
{
    public class DateTimeConverter : DateTimeConverterBase
    {
        private const string Format = @"M/d/yyyy h:mm:ss tt";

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

            // A DateTime already produced by the reader goes to invariant text and back, keeping
            // whole seconds and giving Kind Unspecified.
            return DateTime.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
    }
}
