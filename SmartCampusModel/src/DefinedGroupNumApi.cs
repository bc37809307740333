using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    /// <summary>
    /// 自定义群内人员
    /// </summary>
    public class DefinedGroupNum
    {
        /// <summary>
        /// Reply listing custom group members. data has no initialiser and is null when absent.
        /// </summary>
        public int status { get; set; }
        public object message { get; set; }
        public List<DefinedGroupList> data { get; set; }

    }

    /// <summary>
    /// Member entry. userId is a string while customerId is an int.
    /// </summary>
    public class DefinedGroupList
    {
        /// <summary>
        /// Id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 自定义群ID
        /// </summary>
        public int cusGroupId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int sortId { get; set; }
        /// <summary>
        /// 添加用户ID
        /// </summary>
        public string addUserId { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime inTime { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        public string face { get; set; }
        /// <summary>
        /// 个人全局ID
        /// </summary>
        public int customerId { get; set; }
        /// <summary>
        /// 用户登录次数
        /// </summary>
        public int loginCount { get; set; }
    }
}
