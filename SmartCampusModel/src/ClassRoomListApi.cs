/*
 * Models a class-list response. ClassRoomList wraps a status, an untyped message and a list of
 * classlist entries that starts empty. A classlist can be built empty and filled through its
 * setters, or built in one step with the ten-argument constructor.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class ClassRoomList
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<classlist> data { get; set; }
        /// <summary>
        /// 初始化，初始化list集合
        /// </summary>
        public ClassRoomList()
        {
            data = new List<classlist>();
        }
    }

    public class classlist
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public classlist()
        {

        }
        /// <summary>
        /// 班级初始化
        /// </summary>
        public classlist(int classid, string classname, string classsplice, string classlogo, int userflag, int schoolid, int gradeid, string gradename, int state, string headteacher)
        {
            // The constructor arguments map one-to-one onto the properties, in the same order they
            // are declared below.
            classId = classid;
            className = classname;
            classSplice = classsplice;
            classLogo = classlogo;
            userFlag = userflag;
            schoolId = schoolid;
            gradeId = gradeid;
            gradeName = gradename;
            // The parameter state has the same name as the property, so this. is required; without
            // it the parameter would be assigned to itself and the property would stay 0.
            this.state = state;
            headTeacher = headteacher;
        }
        public int classId { get; set; }
        public string className { get; set; }
        public string classSplice { get; set; }
        public string classLogo { get; set; }
        public int userFlag { get; set; }
        public int schoolId { get; set; }
        public int gradeId { get; set; }
        public string gradeName { get; set; }
        public int state { get; set; }
        public string headTeacher { get; set; }
    }
}
