/*
 * Data holders for file-transfer progress. DownLoadFile carries a thread count and an event that
 * publishes DownMsg values. DownMsg turns its byte counts and speed into display text and a
 * percentage.
 */
using System;

namespace SmartCampus
{
    /// <summary>
    /// 网盘下载的线程数和进度消息
    /// </summary>
    public class DownLoadFile
    {
        public int ThreadNum = 3;

        public delegate void dlgSendMsg(DownMsg msg);
        public event dlgSendMsg doSendMsg;
    }

    /// <summary>
    /// 上传进度
    /// </summary>
    public class UpLoadFile
    {
        public int Percentage { get; set; }
    }

    /// <summary>
    /// 传输进度消息
    /// </summary>
    public class DownMsg
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DownStatus Tag { get; set; }
        /// <summary>
        /// 文件总长度（字节）
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// 已传输的字节数
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// 速度（字节/秒）
        /// </summary>
        public double Speed { get; set; }
        public string ErrMessage { get; set; }

        /// <summary>
        /// All three display texts format through CommonInfo.FileSizeUnit with the same first
        /// argument, so they share one unit style; SpeedInfo appends "/s".
        /// </summary>
        public string LengthInfo { get { return CommonInfo.FileSizeUnit("1", Length); } }
        public string SizeInfo { get { return CommonInfo.FileSizeUnit("1", Size); } }
        public string SpeedInfo { get { return CommonInfo.FileSizeUnit("1", Speed) + "/s"; } }
        /// <summary>
        /// 进度百分比
        /// </summary>
        public double Progress { get { return Length > 0 ? Math.Min(100.0, Size * 100.0 / Length) : 0; } }
    }
}
