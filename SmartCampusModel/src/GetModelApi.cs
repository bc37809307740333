/*
 * Models a single document-detail response. GetModel wraps a status, a message and one
 * GetModelData, which stores numeric codes beside their readable names: officialType with
 * officialTypeName, cunDangType with cunDangTypeName, isShenHe with isShenHeName, and state with
 * stateStr. It also holds four lists: copied recipients, local attachments, cloud-drive
 * attachments and processing steps. Chaosonglist stores its times as DateTime, while StepListItem
 * keeps them as strings.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class GetModel
    {
        public int status { get; set; }
        public object message { get; set; }
        public GetModelData data { get; set; }
    }

    public class GetModelData
    {
        public int id { get; set; }
        public string title { get; set; }
        public string officialNo { get; set; }
        public int officialType { get; set; }
        public int officialSourceType { get; set; }
        public int isCunDang { get; set; }
        public int cunDangType { get; set; }
        /// <summary>
        /// Non-nullable, so it reads as DateTime.MinValue when the source gives no end time.
        /// </summary>
        public DateTime cunDangEndTime { get; set; }
        public int isShenHe { get; set; }
        public string fromUserId { get; set; }
        public int schoolId { get; set; }
        public string fromUserName { get; set; }
        public string officialTypeName { get; set; }
        public string officialSourceTypeName { get; set; }
        public string cunDangTypeName { get; set; }
        public string isShenHeName { get; set; }
        public string content { get; set; }
        public int state { get; set; }
        public int pageType { get; set; }
        public string stateStr { get; set; }
        public DateTime inTime { get; set; }
        public List<Chaosonglist> chaoSongList { get; set; }
        public List<Localfilelist> localFileList { get; set; }
        public List<Yunpanfilelist> yunPanFileList { get; set; }
        /// <summary>
        /// isPublisher and isRead are ints rather than bools, so a check tests for a number and not
        /// true or false.
        /// </summary>
        public int isPublisher { get; set; }
        public int isRead { get; set; }
        public List<StepListItem> stepList { get; set; }

        /// <summary>
        /// Makes all four lists empty so that a document with no recipients, files or steps can be
        /// enumerated directly.
        /// </summary>
        public GetModelData()
        {
            chaoSongList = new List<Chaosonglist>();
            localFileList = new List<Localfilelist>();
            yunPanFileList = new List<Yunpanfilelist>();
            stepList = new List<StepListItem>();
        }
    }

    public class Chaosonglist
    {
        public int id { get; set; }
        public int officialId { get; set; }
        public string userId { get; set; }
        public string userName { get; set; }
        public string notes { get; set; }
        public int state { get; set; }
        public DateTime inTime { get; set; }
        public DateTime postTime { get; set; }
        public int isRead { get; set; }
    }

    public class Localfilelist
    {
        public int fileId { get; set; }
        public string fileName { get; set; }
        public string fileUrl { get; set; }
    }

    /// <summary>
    /// Has the same fields as Data in SmartCampusTool's UploadBackInfo but is a separate type, so
    /// an upload result must be copied field by field to become one of these.
    /// </summary>
    public class Yunpanfilelist
    {
        public int id { get; set; }
        public string guid { get; set; }
        public string fileName { get; set; }
        public float fileSize { get; set; }
        public int fileType { get; set; }
        public DateTime createTime { get; set; }
        public string fileUrl { get; set; }
        public string oSSMD5 { get; set; }
        public string oSSUrl { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public object ownnerSchoolId { get; set; }
        public int state { get; set; }
        public int folderID { get; set; }
        public DateTime delTime { get; set; }
    }

    public class StepListItem
    {
        public int id { get; set; }
        public int officialId { get; set; }
        public string userId { get; set; }
        public string userName { get; set; }
        public string notes { get; set; }
        public int state { get; set; }
        public string stateStr { get; set; }
        /// <summary>
        /// inTime and postTime are strings here, unlike the DateTime fields in Chaosonglist.
        /// </summary>
        public string inTime { get; set; }
        public string postTime { get; set; }
        public int isRead { get; set; }
    }
}
