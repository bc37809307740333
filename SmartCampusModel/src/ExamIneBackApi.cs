/*
 * Models one approval record response. ExamineModel wraps a status, a string message and one
 * Examine. An Examine carries sender, recipient and content, a form definition in controls, and
 * two participant lists, stepList and chaoSongList, each also present as a raw XML string. Form
 * fields nest two levels: ExamineItem holds typed options and child Item1 entries, while Item1's
 * own options and items are untyped arrays. No constructors run here, so every list and nested
 * object starts null.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class ExamineModel
    {
        public int status { get; set; }
        public string message { get; set; }
        public Examine data { get; set; }
    }

    public class Examine
    {
        public int id { get; set; }
        public string examNo { get; set; }
        public int modelId { get; set; }
        public string fromUserId { get; set; }
        public string toUserId { get; set; }
        public string modelData { get; set; }
        public int state { get; set; }
        public DateTime inTime { get; set; }
        public string attachFiles { get; set; }
        public string fromUserName { get; set; }
        public string toUserName { get; set; }
        public string title { get; set; }
        public int schoolId { get; set; }
        public string schoolName { get; set; }
        public string content { get; set; }
        public string statename { get; set; }
        /// <summary>
        /// Untyped, so template content is kept as whatever object the source produced.
        /// </summary>
        public object template { get; set; }
        /// <summary>
        /// Uses Controles and ExamineItem, which are distinct from Controls and Item in FormInfoApi
        /// even though their fields match, so one cannot be assigned to the other.
        /// </summary>
        public Controles controls { get; set; }
        public string approvalXml { get; set; }
        public List<Steplist> stepList { get; set; }
        public string chaoSongXml { get; set; }
        public List<ChaoSongListItem> chaoSongList { get; set; }
    }

    public class Controles
    {
        public List<ExamineItem> items { get; set; }
    }

    public class ExamineItem
    {
        public string id { get; set; }
        public int type { get; set; }
        public string title { get; set; }
        public string tips { get; set; }
        public string unit { get; set; }
        public string format { get; set; }
        public bool multiple { get; set; }
        public int minLength { get; set; }
        public int maxLength { get; set; }
        public bool required { get; set; }
        public string rule { get; set; }
        public int sort { get; set; }
        public string _default { get; set; }
        public int dataSource { get; set; }
        public List<ExamineOption> options { get; set; }
        public List<Item1> items { get; set; }
        public string value { get; set; }
    }


    public class ExamineOption
    {
        public string value { get; set; }
        public string text { get; set; }
        public int sort { get; set; }
    }

    public class Item1
    {
        public string id { get; set; }
        public int type { get; set; }
        public string title { get; set; }
        public string tips { get; set; }
        public string unit { get; set; }
        public string format { get; set; }
        public bool multiple { get; set; }
        public int minLength { get; set; }
        public int maxLength { get; set; }
        public bool required { get; set; }
        public string rule { get; set; }
        public int sort { get; set; }
        public string _default { get; set; }
        public int dataSource { get; set; }
        public object[] options { get; set; }
        public object[] items { get; set; }
        public string value { get; set; }
    }


    public class Steplist
    {
        public int id { get; set; }
        public int examId { get; set; }
        public string userId { get; set; }
        public string notes { get; set; }
        public int state { get; set; }
        public DateTime inTime { get; set; }
        /// <summary>
        /// postTime is non-nullable, so a step without a posted time reads as DateTime.MinValue.
        /// </summary>
        public DateTime postTime { get; set; }
        public int isRead { get; set; }
        public string userName { get; set; }
    }

    public class ChaoSongListItem
    {
        public int id { get; set; }
        public int examId { get; set; }
        public string userId { get; set; }
        public string notes { get; set; }
        public int state { get; set; }
        /// <summary>
        /// inTime and postTime are strings here but DateTime in Steplist, so comparing or sorting
        /// the two lists together needs a parse on this side.
        /// </summary>
        public string inTime { get; set; }
        public string postTime { get; set; }
        public string userName { get; set; }
    }
}
