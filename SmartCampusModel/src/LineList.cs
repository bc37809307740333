/*
 * Holds a server address, an app key and a room-list server address as strings.
 */
namespace SmartCampusModel
{
    public class LineList
    {
        public string server { get; set; }
        public string app_key { get; set; }
        public string roomlistserver { get; set; }
    }
}
