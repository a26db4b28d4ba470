/*
 * Builds the chatRoom:message:add message carrying text and optional attachments. SendWrapper also
 * maps id, room id, user and creation time for Json.NET, but ToJObject sends only the message and
 * the attachments.
 */
using System;
using System.Collections.Generic;
using Com.BribeRa.VideoChat.Json;
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class SendMessageEvent : VideoChatSocketMessage
    {
        [JsonProperty("payload")]
        public SendWrapper Data;

        public SendMessageEvent(string chatRoomId, string message, List<MessageAttachment> attachments = null)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "chatRoom:message:add";

            // Attachments stays null when the caller passes none.
            Data = new SendWrapper { Message = message, Attachments = attachments };
        }

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Data.ToJObject());
        }
    }

    public class SendWrapper
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("chatRoomId")]
        public string ChatRoomId { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("attachments")]
        public List<MessageAttachment> Attachments { get; set; }

        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        /// <summary>
        /// Defaults to the UTC time at which the wrapper is created; Json.NET overwrites it when it
        /// reads a createdAt value.
        /// </summary>
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime SentAt { get; set; } = DateTime.UtcNow;

        public JObject ToJObject()
        {
            JObject obj = new JObject();
            obj.Add("message", Message);

            // Null and empty lists both leave out the attachments key, so a text-only message
            // becomes just {"message":"hi"}.
            if (Attachments != null && Attachments.Count > 0)
            {
                JArray arr = new JArray();

                // Each attachment is written through its own ToJObject, and list order is kept.
                foreach (MessageAttachment attachment in Attachments)
                {
                    arr.Add(attachment.ToJObject());
                }

                obj.Add("attachments", arr);
            }

            return obj;
        }
    }
}
