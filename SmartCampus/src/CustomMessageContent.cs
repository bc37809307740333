/*
 * Defines the JSON shape of a custom IM message that shares a file: {"type": ..., "data": {...}},
 * with the file's details in CustomMessageDate. FileCustomMessage wraps that content as an NIM
 * custom-type message with Extention set to "1".
 */
using System;
using Newtonsoft.Json;
using NIM;

namespace SmartCampus
{
   internal class CustomMessageContent
    {
        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("data")]
        public CustomMessageDate Data { get; set; }

        public CustomMessageContent()
        {
            // Data is created up front, so callers can set file fields without a null check.
            Data = new CustomMessageDate();
        }
    }
    internal class CustomMessageDate
    {
        [JsonProperty("guid")]
        public string Guid { get; set; }
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("fileSize")]
        public string FileSize { get; set; }
        [JsonProperty("fileType")]
        public string FileType { get; set; }
        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; }
        [JsonProperty("createTime")]
        public string CreateTime { get; set; }
        /// <summary>
        /// Serialized under the key "folderID", with capital ID, exactly as written here.
        /// </summary>
        [JsonProperty("folderID")]
        public string FolderID { get; set; }
    
    }
    /// <summary>
    /// 自定义文件存储消息
    /// </summary>
    class FileCustomMessage : NIMCustomMessage<CustomMessageContent>
    {
        public override CustomMessageContent CustomContent { get; set; }


        public FileCustomMessage()
            : base()
        {
            MessageType = NIMMessageType.kNIMMessageTypeCustom;
            CustomContent = new CustomMessageContent();

            Extention = "1";
        }

    }
}
