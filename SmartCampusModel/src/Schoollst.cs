/*
 * Describes one school record: an id, area and name, two URL strings, a timestamp, a state, the
 * appKeymd5 and appSecretmd5 strings and the yschoolId number, with no behaviour.
 */
using System;

namespace SmartCampusModel
{
   public class Schoollst
    {
        public int id { get; set; }
        public string school_area { get; set; }
        public string school_name { get; set; }
        public string apiUrl { get; set; }
        public string wapUrl { get; set; }
        public DateTime intime { get; set; }
        public int state { get; set; }
        public string appKeymd5 { get; set; }
        public string appSecretmd5 { get; set; }
        public int yschoolId { get; set; }
    }
}
