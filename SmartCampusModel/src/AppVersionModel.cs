/*
 * Holds a version reply: a status and message plus an AppInfo with the version number, content
 * text and time.
 */
using System;

namespace SmartCampusModel
{

    #region 客户端版本
    public class AppVersion
    {
        public int status { get; set; }
        public Object message { get; set; }
        public AppInfo data { get; set; }
    }

    public class AppInfo
    {
        public string verNo { get; set; }
        public string content { get; set; }
        public DateTime inTime { get; set; }
    }
    #endregion
}
