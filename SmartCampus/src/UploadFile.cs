/*
 * Keeps a list of unstarted threads, each built by AddDown to run download on one path. StartDown
 * starts queued threads in list order. Every message sent through doSendMsg reaches Change, which
 * starts one more thread after each Error or End, so the queue drains as jobs finish. download
 * reads the file length with FileInfo, sends a Start message, wraps it in a
 * DownloadProgressListener that forwards to the same event, and calls uplaod. uplaod runs the
 * DownloadThread slots and polls them every 900 ms, reporting the shared byte count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace SmartCampus
{
    public class UploadFile
    {
        /// <summary>  
        /// 下载文件线程对象  
        /// </summary>  
        private DownloadThread[] threads;
        /// <summary>  
        /// 下载文件保存路径  
        /// </summary>  
        private string saveFile;
        /// <summary>  
        /// 缓存各线程下载的长度  
        /// </summary>  
        public Dictionary<int, long> data = new Dictionary<int, long>();
        /// <summary>  
        /// 每条线程下载的长度  
        /// </summary>  
        private long block;
        /// <summary>  
        /// 下载路径  
        /// </summary>  
        private string downloadUrl;
        //线程数量
        public int ThreadNum = 3;
        List<Thread> lstupload = new List<Thread>();
        private long downloadSize = 0;
        private long fileSize = 0;

        public UploadFile()
        {
            // Change is subscribed first, so it runs before any later subscriber for every
            // message, including those the listener forwards.
            doSendMsg += Change;
        }

        public delegate void dlgSendMsg(DownMsg msg);
        public event dlgSendMsg doSendMsg;
        /// <summary>
        /// Each finished or failed job starts exactly one more queued thread, which keeps the
        /// number running roughly steady.
        /// </summary>
        private void Change(DownMsg msg)
        {

            if (msg.Tag == DownStatus.Error || msg.Tag == DownStatus.End)
            {
                this.StartDown(1);
            }
        }

        /// <summary>
        /// The thread is only created and queued here; nothing runs until StartDown is called.
        /// </summary>
        public void AddDown(string DownUrl,int Id=0,string FileName="")
        {
            Thread dThread = new Thread(() => { download(DownUrl,FileName,Id); });
            lstupload.Add(dThread);
        }

        /// <summary>  
        /// 启动上传
        /// </summary> 
        public void StartDown(int StartNum =3)
        {
            // Each pass starts the first unstarted or suspended thread in list order; extra passes
            // find nothing when fewer threads are queued. Example: with five queued, StartDown()
            // starts the first three, and two later End messages start the fourth and fifth.
            for (int j = 0; j < StartNum; j++)
            {
                //加锁来同步队列的访问  
                lock (lstupload)
                {
                    // Change calls StartDown from worker threads. The lock stops two callers from
                    // starting the same thread, which would throw ThreadStateException.
                    for (int i = 0; i < lstupload.Count; i++)
                    {
                        if (lstupload[i].ThreadState == System.Threading.ThreadState.Unstarted || lstupload[i].ThreadState == System.Threading.ThreadState.Suspended)
                        {
                            lstupload[i].Start();
                            break;
                        }
                    }
                }
            }
        }


        private void download(string path, string filename, int id = 0)
        {
            try
            {
                DownMsg msg = new DownMsg();

                msg.Id = id;
                msg.Tag = DownStatus.Start;
                FileInfo files = new FileInfo(path);
                msg.Length = (int)files.Length;
                doSendMsg(msg);
                DownloadProgressListener dpl = new DownloadProgressListener(msg);
                // The listener raises the same event, so its progress messages reach Change and
                // the other subscribers.
                dpl.doSendMsg = new DownloadProgressListener.dlgSendMsg(doSendMsg);
                this.uplaod(dpl);
            }
            catch (Exception ex)
            {
                // The failure message carries length 0 and the exception text; through Change it
                // also starts the next queued thread.
                DownMsg msg = new DownMsg();
                msg.Id = id;
                msg.Length = 0;
                msg.Tag = DownStatus.Error;
                msg.ErrMessage = ex.Message;
                doSendMsg(msg);
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>  
        /// 获取下载文件的线程的数量  
        /// </summary>  
        /// <returns></returns>  
        public int getThreadSize()
        {
            //返回此下载文件的线程的数量  
            return threads.Length;
        }

        /// <summary>  
        /// 获取文件大小  
        /// </summary> 
        public long getFileSize()
        {
            return fileSize;
        }

        /// <summary>  
        /// 累计已下载大小  
        /// 用于多线程下载更新数据之用  
        /// </summary>  
        /// <param name="size"></param>  
        public void append(long size)
        {
            // Worker threads call this concurrently, and the lock keeps the read-add-write of the
            // long total from losing updates.
            lock (this)
            {
                //更新已下载大小  
                downloadSize += size;
            }
        }

        /// <summary>  
        /// 更新指定线程最后下载的位置  
        /// </summary>  
        /// <param name="threadId">线程id</param>  
        /// <param name="pos">最后下载的位置</param>  
        public void update(int threadId, long pos)
        {
            // Inserts or overwrites the last position for a thread id; uplaod uses ids starting at
            // 1.
            if (data.ContainsKey(threadId))
            {
                data[threadId] = pos;
            }
            else
            {
                data.Add(threadId, pos);
            }
        }

        /// <summary>  
        /// 下载文件  
        /// </summary>  
        /// <param name="listener"></param>  
        /// <returns>已下载文件大小</returns>  
        public long uplaod(IDownloadProgressListener listener)
        {
            try
            {
                bool notFinished = false;
                //如果存在下载的数据，则初始化DownloadThread的数据读取的开始位置  
                if (data.Count != threads.Length)
                {
                    data.Clear();
                    for (int i = 0; i < threads.Length; i++)
                    {
                        data.Add(i + 1, 0);
                    }
                }
                for (int i = 0; i < threads.Length; i++)
                {
                    //读取已下载的数据长度  
                    long downLength = data[i + 1];
                    //判断线程是否已经完成下载，否则继续下载  
                    if (downLength < block && downloadSize < fileSize)
                    {
                        threads[i].ThreadRun();
                    }
                    else
                    {
                        threads[i] = null;
                    }
                }
                notFinished = true;
                // Polling continues until every non-null slot reports finished. A slot whose
                // getDownLength is -1 is started again, and each pass reports downloadSize to the
                // listener.
                while (notFinished)
                {
                    Thread.Sleep(900);
                    notFinished = false;
                    for (int i = 0; i < threads.Length; i++)
                    {
                        if (threads[i] != null && !threads[i].isFinish())
                        {
                            notFinished = true;
                            if (threads[i].getDownLength() == -1)
                            {
                                threads[i].ThreadRun();

                            }
                        }
                    }
                    if (listener != null)
                    {
                        listener.OnDownloadSize(this.downloadSize);
                        Console.WriteLine(downloadSize);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Any failure is replaced by a generic exception, and the original message is only
                // written to the console.
                throw new Exception("下载文件失败");
            }
            return downloadSize;
        }
    }
}
