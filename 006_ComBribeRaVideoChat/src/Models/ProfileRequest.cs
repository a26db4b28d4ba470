/*
 * Builds the JSON body for a profile update, turning blank optional fields into JSON nulls.
 */
using System;
using Newtonsoft.Json.Linq;
using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat.Models
{
    public class ProfileRequest : IJsonWebServiceContent
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
        public string Role { get; set; }
        public string Website { get; set; }
        public string Facebook { get; set; }
        public string Twitter { get; set; }
        public string LinkedIn { get; set; }

        public ProfileRequest()
        { }

        public string ToJsonContent()
        {
            // Username is sent as given, while every other field goes through blankToNull.
            var request = new JObject()
            {
                { "username", this.Username },
                { "name", blankToNull(this.Name) },
                { "phone", blankToNull(this.Phone) },
                { "company", blankToNull(this.Company) },
                { "role", blankToNull(this.Role) },
                { "website", blankToNull(this.Website) },
                { "facebook", blankToNull(this.Facebook) },
                { "twitter", blankToNull(this.Twitter) },
                { "linkedin", blankToNull(this.LinkedIn) }
            };
            return request.ToString();
        }

        private string blankToNull(string value)
        {
            // Empty or whitespace-only strings become null. Null stays null, because
            // null?.Trim().Length is null, which does not equal 0. Non-blank text such as " Ann "
            // is kept untrimmed.
            return value?.Trim().Length == 0 ? null : value;
        }
    }
}
