/*
 * Deserializes a UserFriend by letting CustomCreationConverter populate a fresh instance and then
 * calling its FlattenJson, which runs only when the result is not null.
 */
using System;
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json.Converters;

namespace Com.BribeRa.VideoChat.Json
{
    public class UserFriendConverter : CustomCreationConverter<UserFriend>
    {
        public override UserFriend Create(Type objectType)
        {
            return new UserFriend();
        }

        public override bool CanConvert(Type type)
        {
            // True for any type; registered globally, it would turn every object read into a
            // UserFriend.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var friend = base.ReadJson(reader, objectType, existingValue, serializer) as UserFriend;
            if (friend != null)
            {
                friend.FlattenJson();
            }

            return friend;
        }
    }
}
