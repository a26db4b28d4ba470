/*
 * Pairs a plan code with its description, both read straight from JSON.
 */
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
    public class AccountPlan
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
