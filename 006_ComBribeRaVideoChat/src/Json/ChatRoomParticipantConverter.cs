/*
 * Reads JSON into a new ChatRoomParticipant through CustomCreationConverter, then runs FlattenJson
 * on the result; null input returns null without that step.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Com.BribeRa.VideoChat.Json
{
    public class ChatRoomParticipantConverter : CustomCreationConverter<ChatRoomParticipant>
    {
        public override ChatRoomParticipant Create(Type objectType)
        {
            return new ChatRoomParticipant();
        }

        public override bool CanConvert(Type type)
        {
            // Returning true for every type means this converter belongs on ChatRoomParticipant
            // members or on the class, not in global serializer settings.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var user = base.ReadJson(reader, objectType, existingValue, serializer) as ChatRoomParticipant;
            if (user != null)
            {
                user.FlattenJson();
            }

            return user;
        }
    }
}
