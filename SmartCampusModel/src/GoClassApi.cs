/*
 * Holds one page of students for a class. GoClassStudent wraps a status, a message and a
 * GoClassStu, which carries an untyped course, the student list and paging numbers.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class GoClassStudent
    {
        public int status { get; set; }
        public object message { get; set; }
        public GoClassStu data { get; set; }
    }

    public class GoClassStu
    {
        public object course { get; set; }
        public List<Studentlist> studentList { get; set; }
        public int pageCount { get; set; }
        public int pageIndex { get; set; }
        public int pageSize { get; set; }

        /// <summary>
        /// Starts studentList empty so that a page with no students enumerates cleanly.
        /// </summary>
        public GoClassStu()
        {
            studentList = new List<Studentlist>();
        }
    }
}
