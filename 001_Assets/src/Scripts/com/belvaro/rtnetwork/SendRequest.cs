/*
 * Describes one send attempt. RTNetworkManager builds it with the current eTag and message, and
 * the sender fills in status, errorMessage and, on success, response, whose eTag becomes the next
 * one to send with. The JsonProperty attributes fix the JSON field names.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace com.belvaro.rtnetwork
{
    public class SendRequest
    {
        [JsonProperty(PropertyName = "eTag")] 
        public string eTag;

        [JsonProperty(PropertyName = "message")] 
        public ISendNetworkMessage message;

        // this part is optional
        // We don't care about other output params
        [JsonProperty(PropertyName = "response")] 
        public NetworkResponse response;

        [JsonProperty(PropertyName = "status")] 
        public NetworkStatus status;

        [JsonProperty(PropertyName = "errorMessage")] 
        public string errorMessage;

        public SendRequest(string eTag, ISendNetworkMessage message)
        {
            this.eTag = eTag;
            this.message = message;
        }

    }
}
