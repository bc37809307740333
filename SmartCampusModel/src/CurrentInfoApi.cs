/*
 * Models the current user's profile response. CurrentInfo wraps a status, a string message and one
 * DataUser, which holds personal fields plus three lists that link the user to classes. TeachClass
 * rows pair a class with a subject and a teacher id. StudentMyClass rows pair a class with a
 * student and parent-side fields such as parentId and relation, and the same type serves both
 * studentClass and studentMyClass. No constructor creates any of these lists, so each is null
 * until assigned.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class TeachClass
    {
        public int schoolId { get; set; }
        public string numType { get; set; }
        public string schoolName { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int subjectId { get; set; }
        public int sysSubjectId { get; set; }
        public string subjectName { get; set; }
        public int userType { get; set; }
        public int teacherId { get; set; }
        public int grade { get; set; }
        public string gradename { get; set; }
    }

    public class StudentMyClass
    {
        public int schoolId { get; set; }
        public string numType { get; set; }
        public string schoolName { get; set; }
        public int grade { get; set; }
        public string gradename { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int studentId { get; set; }
        public string studentName { get; set; }
        public string photo { get; set; }
        public int parentId { get; set; }
        public string callName { get; set; }
        public int relation { get; set; }
        public string student_num { get; set; }
        /// <summary>
        /// The birthday is kept as text rather than as a DateTime, so any date parsing is up to
        /// whoever reads it.
        /// </summary>
        public string birthday { get; set; }
    }

    public class DataUser
    {
        public string id { get; set; }
        public List<StudentMyClass> studentClass { get; set; }
        public List<TeachClass> teachClass { get; set; }
        public List<StudentMyClass> studentMyClass { get; set; }
        public int loginCount { get; set; }
        public string image { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Each …Flag bool sits next to the value it is named after; the two are stored
        /// independently, and nothing here links them.
        /// </summary>
        public bool nameFlag { get; set; }
        public string nickName { get; set; }
        public string otherName { get; set; }
        public bool otherNameFlag { get; set; }
        public int sex { get; set; }
        public string birthday { get; set; }
        public string address { get; set; }
        public string mobile { get; set; }
        public bool mobileFlag { get; set; }
        public string homePhone { get; set; }
        public bool homePhoneFlag { get; set; }
    }

    public class CurrentInfo
    {
        public int status { get; set; }
        /// <summary>
        /// message is a string here, whereas most other response wrappers in these models type it
        /// as object.
        /// </summary>
        public string message { get; set; }
        public DataUser data { get; set; }
    }
}
