/*
 * Wraps a status code, an untyped message and a list of GoClassList entries, and the constructor
 * sets data to an empty list.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
   public class GoClassTeach
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<GoClassList> data { get; set; }

        public GoClassTeach()
        {
            data = new List<GoClassList>();
        }
    }
}
