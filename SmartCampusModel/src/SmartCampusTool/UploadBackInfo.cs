/*
 * Models the reply to a file upload, placed in namespace SmartCampusTool rather than
 * SmartCampusModel. It holds a status, an untyped message and a Data record that describes the
 * stored file.
 */
using System;

namespace SmartCampusTool
{
    public class UploadBackInfo
    {
        public int status { get; set; }
        public object message { get; set; }
        public Data data { get; set; }
    }

    /// <summary>
    /// The generic name Data sits in SmartCampusTool, so code that imports another namespace with
    /// its own Data type must qualify the name.
    /// </summary>
    public class Data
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
        /// <summary>
        /// Non-nullable, so a file with no deletion time reads as DateTime.MinValue.
        /// </summary>
        public DateTime delTime { get; set; }
    }
}
