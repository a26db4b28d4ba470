using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Com.BribeRa.VideoChat.Json
{
    public class DateTimeConverter : DateTimeConverterBase
    {
        private const string Format = @"M/d/yyyy h:mm:ss tt";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToString(Format));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }

            return DateTime.TryParse(reader.Value.ToString(), out DateTime result) ? result : DateTime.Now;
        }
    }
}
