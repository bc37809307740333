/*
 * JSON shapes for cloud-disk replies. SchoolYunPan wraps one SearchData listing; SearchPublicYun
 * wraps the visible class list together with one class's SearchData.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    /// <summary>
    /// 学校云盘目录树，与个人云盘搜索的结构相同
    /// </summary>
    public class SchoolYunPan
    {
        public int status { get; set; }
        public object message { get; set; }
        public SearchData data { get; set; }
    }

    /// <summary>
    /// 班级云盘：可见的班级和当前班级的目录与文件
    /// </summary>
    public class SearchPublicYun
    {
        public int status { get; set; }
        public object message { get; set; }
        public SearchPublicYunData data { get; set; }
    }

    public class SearchPublicYunData
    {
        public List<classlist> classes { get; set; }
        public SearchData classPan { get; set; }
    }
}
