/*
 * Generic form of the same envelope: result deserializes into T and stays default(T) when absent,
 * while Code and Message read through to error, giving 0 and an empty string when there is none.
 */
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class WebServiceResponse<T>
    {
        [JsonProperty("error")]
        public WebServiceError Error { get; set; }

        [JsonProperty("result")]
        public T Result { get; set; }

        [JsonIgnore]
        public bool IsConnectionError { get; set; }


        [JsonIgnore]
        public bool IsError => IsConnectionError || Error != null;

        [JsonIgnore]
        public int Code
        {
            get => Error == null ? 0 : Error.Code;

            set
            {
                if (Error == null)
                    Error = new WebServiceError();

                Error.Code = value;
            }
        }

        [JsonIgnore]
        public string Message
        {

            get => Error == null ? "" : Error.Message;

            set
            {
                // Writing Message on a response without Error creates one, so IsError becomes true
                // even for an empty message.
                if (Error == null)
                    Error = new WebServiceError();

                Error.Message = value;
            }
        }
    }
}
