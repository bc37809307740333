using System.Collections.Generic;

namespace SmartCampusModel
{
    /// <summary>
    /// Outgoing custom message. The content and file list depend on type.
    /// </summary>
    public class CustomNotice
    {
        /// <summary>
        /// 消息类型
        /// 文本：text
        /// 图片：image
        /// 名片：card
        /// 录音：audio
        /// 文件：file
        /// 视频：media
        /// 邮件：email
        /// 链接：link
        /// 外部小应用：url
        /// 通知单：notice
        /// 自定义小应用：custom
        /// 作业：work
        /// 评论：comment
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 消息内容，通知消息此字段为空
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 是否是名片
        /// </summary>
        public bool isSelectedCityCard { get; set; }
        /// <summary>
        /// 文件消息
        /// </summary>
        public List<fileInfo> fileInfos { get; set; }
        /// <summary>
        /// 是否是群组信息
        /// </summary>
        public int isGroup { get; set; }
        /// <summary>
        /// msgId,每个信息id
        /// </summary>
        public string msgId { get; set; }
    }
    /// <summary>
    /// File attached to a message. Size is a string here, unlike the float used in drive records.
    /// </summary>
    public class fileInfo
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string fileName { get; set; }
        /// <summary>
        /// 阿里云oss服务器地址
        /// </summary>
        public string ossUrl { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string fileSize { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public int fileType { get; set; }
        /// <summary>
        /// 获取文件的guid
        /// </summary>
        public string guid { get; set; }

    }
}
