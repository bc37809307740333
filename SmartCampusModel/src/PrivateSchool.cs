/*
 * Wraps a status code, a message and a list of Schoollst records, and the constructor starts data
 * as an empty list.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
   public class PrivateSchool
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<Schoollst> data { get; set; }

        public PrivateSchool()
        {
            data = new List<Schoollst>();
        }
    }
}
