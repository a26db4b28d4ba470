/*
 * Newtonsoft converter that creates a CallHistory, lets the base class fill it from the JSON, then
 * calls FlattenJson; a JSON null comes back as null and skips that call.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Com.BribeRa.VideoChat.Json
{
    public class CallHistoryConverter : CustomCreationConverter<CallHistory>
    {
        public override CallHistory Create(Type objectType)
        {
            return new CallHistory();
        }

        public override bool CanConvert(Type type)
        {
            // Accepts any type, so if applied globally it would read every object as a
            // CallHistory.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var call = base.ReadJson(reader, objectType, existingValue, serializer) as CallHistory;
            if (call != null)
            {
                call.FlattenJson();
            }

            return call;
        }
    }
}
