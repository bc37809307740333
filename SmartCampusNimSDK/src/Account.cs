/*
 * Name and password pair whose JSON keys are fixed to Name and Password.
 */
using Newtonsoft.Json;

namespace SmartCampusNimSDK
{
    public class Account
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }
    }
}
