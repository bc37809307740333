/*
 * Lists the schools the user belongs to. Each SchoolRole pairs a school id and name with an array
 * of user-type strings, and the wrapper's list starts empty.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class CurrentSchoolRole
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<SchoolRole> data { get; set; }

        public CurrentSchoolRole()
        {
            data = new List<SchoolRole>();
        }
    }

    public class SchoolRole
    {
        public int school_id { get; set; }
        public string school_name { get; set; }
        /// <summary>
        /// An array rather than a list and not initialised, so it is null when absent.
        /// </summary>
        public string[] usertype { get; set; }
    }
}
