/*
 * Queues a thread-pool work item that sleeps one second for each entry in selectmodel. The private
 * list starts empty, so the work item returns at once. FileSelectModel holds three strings set by
 * its constructor.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace SmartCampus
{
   public class NewDownloadFile
    {
        private List<FileSelectModel> selectmodel = new List<FileSelectModel>();
        public void 启动后台线程()
        {
            ThreadPool.QueueUserWorkItem(PrintTest);
        }

        private void PrintTest(object state)
        {
            for (int i = 0; i < selectmodel.Count; i++)
            {
                Thread.Sleep(1000);
            }

        }
    }
    /// <summary>
    /// The constructor takes the guid before the ids, which is the reverse of the property order.
    /// </summary>
    public class FileSelectModel
    {
        public FileSelectModel(string guid,string ids,string name)
        {
            this.FileIds = ids;
            this.FileGuid = guid;
            this.FileName = name;
        }
        public string FileIds { get; set; }
        public string FileGuid { get; set; }
        public string FileName { get; set; }
    }
}
