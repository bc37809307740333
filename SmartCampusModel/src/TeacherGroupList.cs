/*
 * JSON shapes for school directory replies: groups or classes, the teachers of a group, and the
 * members of a class. Each is wrapped with status and message, like the other reply models.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    /// <summary>
    /// 教师分组与班级列表
    /// </summary>
    public class TeacherGroupList
    {
        public int status { get; set; }
        public object message { get; set; }
        /// <summary>
        /// GroupList declares nothing of its own, so each item has exactly TeamModel's fields.
        /// </summary>
        public List<GroupList> data { get; set; }
    }

    /// <summary>
    /// 一个分组或班级，即 TeamModel
    /// </summary>
    public class GroupList : TeamModel
    {
    }

    /// <summary>
    /// 分组内的教师列表
    /// </summary>
    public class TeacherList
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<DatumList> data { get; set; }
    }

    /// <summary>
    /// 班级成员列表
    /// </summary>
    public class StudentList
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<StudentListItem> data { get; set; }
    }

    public class StudentListItem
    {
        public string id { get; set; }
        public string name { get; set; }
        public string headImage { get; set; }
        public string studentNo { get; set; }
        /// <summary>
        /// 2：学生
        /// </summary>
        public int type { get; set; }
    }
}
