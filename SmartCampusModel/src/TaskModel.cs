/*
 * JSON shapes for a paged to-do list. TaskModel wraps status, message and TaskModelData, whose
 * dataList items carry a task name and remindBody, itself a nested JSON string.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    /// <summary>
    /// 待办任务分页列表
    /// </summary>
    public class TaskModel
    {
        public int status { get; set; }
        public object message { get; set; }
        public TaskModelData data { get; set; }
    }

    public class TaskModelData
    {
        public int pageCount { get; set; }
        public int recordCount { get; set; }
        public List<TaskItem> dataList { get; set; }
    }

    public class TaskItem
    {
        public string taskName { get; set; }
        /// <summary>
        /// JSON 文本（NoticeType、ApprovalId）
        /// </summary>
        public string remindBody { get; set; }
    }
}
