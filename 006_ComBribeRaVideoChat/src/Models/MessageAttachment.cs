/*
 * Describes a file attached to a chat message as read from JSON, classifies it by MIME type, and
 * builds the smaller JSON object sent when attaching a file.
 */
using System;
using Com.BribeRa.VideoChat.Json;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;

namespace Com.BribeRa.VideoChat.Models
{
    public class MessageAttachment : WebServiceError
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("messageId")]
        public int MessageId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("mimetype")]
        public string MimeType { get; set; }

        [JsonProperty("s3Key")]
        public string S3Key { get; set; }

        [JsonProperty("createdAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Substring match, so "image/png" counts as an image; anything neither image nor video,
        /// such as "application/pdf", is a file.
        /// </summary>
        [JsonIgnore]
        public bool IsImage { get { return MimeType.Contains("image"); } }

        [JsonIgnore]
        public bool IsVideo { get { return MimeType.Contains("video"); } }

        [JsonIgnore]
        public bool IsFile { get { return !IsImage && !IsVideo; } }

        public MessageAttachment()
        { }

        /// <summary>
        /// Includes only name, MIME type and S3 key; id, message id, URL and creation date are not
        /// part of this object.
        /// </summary>
        public JObject ToJObject()
        {
            return new JObject
            {
                {"name", Name},
                {"mimetype", MimeType},
                {"s3Key", S3Key}
            };
        }
    }
}
