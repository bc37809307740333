using System.Collections.Generic;

namespace SmartCampusModel
{
    /// <summary>
    /// 自定义群组
    /// </summary>
    public class DefinedGroup
    {
        /// <summary>
        /// Reply listing custom groups. data starts empty so an empty reply reads as no groups.
        /// </summary>
        public int status { get; set; }
        public object message { get; set; }
        public List<CustomGroup> data { get; set; }

        /// <summary>
        /// 初始化，初始化集合
        /// </summary>
        public DefinedGroup()
        {
            data = new List<CustomGroup>();
        }
    }

    /// <summary>
    /// Group with one typed level of children below it.
    /// </summary>
    public class CustomGroup
    {
        /// <summary>
        /// 所属学校ID
        /// </summary>
        public int schoolId { get; set; }
        /// <summary>
        /// 所属学校、幼儿园名称
        /// </summary>
        public string schoolName { get; set; }
        /// <summary>
        /// 用户类型
        /// </summary>
        public string numtype { get; set; }
        /// <summary>
        /// 所属角色
        /// 0 教师
        /// 1 学生
        /// 2 家长
        /// 3 学校服务号
        /// 100 老师
        /// </summary>
        public int typeId { get; set; }
        /// <summary>
        /// 群组ID
        /// 此值为0时表示此群组为根群组
        /// </summary>
        public int groupId { get; set; }
        /// <summary>
        /// 群组名称
        /// </summary>
        public string groupName { get; set; }
        /// <summary>
        /// 父群组ID
        /// </summary>
        public int parentId { get; set; }
        /// <summary>
        /// 群集合
        /// </summary>
        public List<ChildGroup> childs { get; set; }

        /// <summary>
        /// 初始化，初始化集合
        /// </summary>
        public CustomGroup()
        {
            // Starts empty so a group without subgroups needs no null check.
            childs = new List<ChildGroup>();
        }
    }

    /// <summary>
    /// Subgroup. Its own children are untyped objects, so typed nesting stops at two levels.
    /// </summary>
    public class ChildGroup
    {
        /// <summary>
        /// 所属学校ID
        /// </summary>
        public int schoolId { get; set; }
        /// <summary>
        /// 所属学校、幼儿园名称
        /// </summary>
        public string schoolName { get; set; }
        /// <summary>
        /// 用户类型
        /// </summary>
        public string numtype { get; set; }
        /// <summary>
        /// 所属角色
        /// 0 教师
        /// 1 学生
        /// 2 家长
        /// 3 学校服务号
        /// 100 老师
        /// </summary>
        public int typeId { get; set; }
        /// <summary>
        /// 群组ID
        /// 此值为0时表示此群组为根群组
        /// </summary>
        public int groupId { get; set; }
        /// <summary>
        /// 群组名称
        /// </summary>
        public string groupName { get; set; }
        /// <summary>
        /// 父群组ID
        /// </summary>
        public int parentId { get; set; }
        /// <summary>
        /// 群集合
        /// </summary>
        public object[] childs { get; set; }
    }
}
