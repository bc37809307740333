/*
 * Holds one flat record for a scheduled class entry. It pairs subject, room, teacher, class and
 * school names with numeric ids for the entry, table, room, subject and sheet, plus a weekday, a
 * state and a timestamp. It has no logic, and GoClassTeach keeps a list of these.
 */
using System;

namespace SmartCampusModel
{
   public class GoClassList
    {
        public string subject_name { get; set; }
        public string roomName { get; set; }
        public string teacherName { get; set; }
        public int studentCount { get; set; }
        public string className { get; set; }
        public string electiveClassName { get; set; }
        public string school_name { get; set; }
        public string numtype { get; set; }
        public int id { get; set; }
        public int tableId { get; set; }
        public int classRoomId { get; set; }
        public int subjectId { get; set; }
        public string courseName { get; set; }
        public int sheetId { get; set; }
        public int sheetOrder { get; set; }
        public int weekDays { get; set; }
        public int state { get; set; }
        /// <summary>
        /// intime is a non-nullable DateTime, so an instance that is never given a value holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime intime { get; set; }
        public string userId { get; set; }
    }
}
