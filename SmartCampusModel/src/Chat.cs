/*
 * Holds one chat message record: sender and receiver ids and names, the message text and
 * attachment link, plus session and device details.
 */
using System.Security.Cryptography;

namespace SmartCampusModel
{
    public class Chat
    {
        public int ids { get; set; }
        public string send_userid { get; set; }
        public string send_name { get; set; }
        public string msgid { get; set; }
        public string receive_userid { get; set; }
        public string receive_name { get; set; }
        public int phone { get; set; }
        public long infotime { get; set; }
        public string info { get; set; }
        public string info_url { get; set; }
        /// <summary>
        /// isdownload, infotype, session_type and sendorreceive are strings rather than bools or
        /// numbers, so any check on them is a text comparison.
        /// </summary>
        public string isdownload { get; set; }
        public string infotype { get; set; }
        public string session_type { get; set; }
        public string sendorreceive { get; set; }
        public string headimage { get; set; }
        public string from_device_id { get; set; }
        public int from_client_type { get; set; }
    }
}
