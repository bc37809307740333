using System;
using System.IO;
using System.Net.Http;
using System.Threading;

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

        public string LengthInfo { get { return CommonInfo.FileSizeUnit("1", Length); } }
        public string SizeInfo { get { return CommonInfo.FileSizeUnit("1", Size); } }
        public string SpeedInfo { get { return CommonInfo.FileSizeUnit("1", Speed) + "/s"; } }
        /// <summary>
        /// 进度百分比
        /// </summary>
        public double Progress { get { return Length > 0 ? Math.Min(100.0, Size * 100.0 / Length) : 0; } }
    }

    /// <summary>
    /// 把已传输的字节数写进消息并发出
    /// </summary>
    public class DownloadProgressListener : IDownloadProgressListener
    {
        public delegate void dlgSendMsg(DownMsg msg);
        public dlgSendMsg doSendMsg;
        private readonly DownMsg msg;
        private readonly DateTime start = DateTime.Now;

        public DownloadProgressListener(DownMsg msg)
        {
            this.msg = msg;
        }

        public void OnDownloadSize(long size)
        {
            msg.Size = size;
            double seconds = (DateTime.Now - start).TotalSeconds;
            msg.Speed = seconds > 0 ? size / seconds : 0;
            msg.Tag = size >= msg.Length ? DownStatus.End : DownStatus.DownLoad;
            doSendMsg?.Invoke(msg);
        }
    }

    /// <summary>
    /// 分块下载的一个线程：把第 threadId 块（从 1 起，每块 block 字节）写进文件
    /// </summary>
    public class DownloadThread
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly UploadFile owner;
        private readonly string url;
        private readonly string saveFile;
        private readonly long block;
        private readonly int threadId;
        private long downLength;
        private bool finish;

        public DownloadThread(UploadFile owner, string url, string saveFile, long block, long downLength, int threadId)
        {
            this.owner = owner;
            this.url = url;
            this.saveFile = saveFile;
            this.block = block;
            this.downLength = downLength;
            this.threadId = threadId;
        }

        public void ThreadRun()
        {
            finish = false;
            if (downLength < 0)
                downLength = 0;
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            try
            {
                long start = block * (threadId - 1) + downLength;
                long end = block * threadId - 1;
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(start, end);
                using (var response = client.Send(request, HttpCompletionOption.ResponseHeadersRead))
                using (var input = response.Content.ReadAsStream())
                using (var output = new FileStream(saveFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    output.Seek(start, SeekOrigin.Begin);
                    byte[] buffer = new byte[8192];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        downLength += read;
                        owner.update(threadId, downLength);
                        owner.append(read);
                    }
                }
                finish = true;
            }
            catch (Exception)
            {
                downLength = -1;
            }
        }

        public bool isFinish()
        {
            return finish;
        }

        public long getDownLength()
        {
            return downLength;
        }
    }
}
