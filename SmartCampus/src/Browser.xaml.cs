/*
 * Hosts a web page in a WPF window through an embedded Gecko browser, and holds helpers that send
 * local files to a server. The constructor stores the URL and names and starts the Gecko runtime.
 * Window_Loaded then builds the WinForms browser control, places it in GridApp and navigates. The
 * cancel button sets Cancel to "cancel" before closing, so the caller can read it afterwards.
 * Upload_Request streams a file as a multipart POST, reports progress on a ProgressBar and stores
 * the parsed reply in backupback. UploadEnclosure and SaveFile PUT whole files with WebClient, and
 * DeleteEnclosure removes a file by name.
 */
using Gecko;
using Microsoft.Win32;
using NIM;
using NimUtility;
using SmartCampusModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SmartCampusCommon;
using SmartCampusTool;
using SmartCampusBLL;
using Newtonsoft.Json;

namespace SmartCampus
{
    /// <summary>
    /// Browser.xaml 的交互逻辑
    /// </summary>
    public partial class Browser : System.Windows.Window
    {
        /// <summary>
        /// Static, so it is built once from the application directory; every constructor passes it
        /// to Xpcom.Initialize.
        /// </summary>
        private static string xulrunnerPath = UserDefinition.AppDirectory + "\\xulrunner";
        public Browser(string url, string path, string name)
        {
            this.InitializeComponent();
            _url = url;
            _path = path;
            _name = name;
            // Runs in the constructor, before Window_Loaded creates the GeckoWebBrowser, so the
            // runtime is ready before any browser control exists.
            Xpcom.Initialize(xulrunnerPath);
        }
        private string _url = "";
        private string _path = "";
        private string _name = "";
        /// <summary>
        /// Stays null unless the cancel button was pressed, so a caller can tell that close apart
        /// by checking for "cancel".
        /// </summary>
        private string _cancel = null;
        public string Reasons { get; set; }
        public string Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
        /// <summary>
        /// 网址加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //创建浏览器
            System.Windows.Forms.Integration.WindowsFormsHost wh = new System.Windows.Forms.Integration.WindowsFormsHost();
            GeckoWebBrowser browser = new GeckoWebBrowser();
            // The control is created and navigated before it is handed to the WindowsFormsHost and
            // added to GridApp.
            browser.CreateControl();
            browser.NoDefaultContextMenu = true;
            browser.Navigate(_url);
            wh.Child = browser;
            GridApp.Children.Add(wh);
            if (!string.IsNullOrEmpty(_url))
            {

            }
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel = "cancel";
            this.Close();
        }
        private void testupload()
        {
        }
        public UploadBackInfo backupback { get; set; }
        /// <summary>
        /// The full URL is UserLogin.schoolUrl + address + UserLogin.schoolid. It returns the
        /// parsed server reply. When a WebException carries no response, it returns null.
        /// </summary>
        private SmartCampusTool.UploadBackInfo Upload_Request(string address, string fileNamePath, string saveName, ProgressBar pba)
        {
            string start = ""; string end = ""; string t = ""; string s = "";
              address = UserLogin.schoolUrl + address+ UserLogin.schoolid;
              UploadBackInfo infoback = null;
            FileStream fs = new FileStream(fileNamePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            //时间戳
            string strBoundary = "----------" + DateTime.Now.Ticks.ToString("x");
            // Closing delimiter, written after the file bytes: the leading CRLF ends the file data
            // and the trailing "--" ends the multipart body.
            byte[] postData = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");
            //请求头部信息
            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(strBoundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append("file");
            sb.Append("\"; filename=\"");
            sb.Append(saveName);
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append("application/octet-stream");
            sb.Append("\r\n");
            sb.Append("\r\n");
            string strPostHeader = sb.ToString();
            // Encoded as UTF-8 so a non-ASCII saveName survives; its byte count, not its character
            // count, goes into the content length.
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strPostHeader);
            //指定uri创建Request对象
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(new Uri(address));
            httpReq.Method = "POST";
            // With buffering off, bytes go straight to the connection, which is why ContentLength
            // must be set in advance.
            httpReq.AllowWriteStreamBuffering = false;
            // Timeout is 300000 ms, that is five minutes.
            httpReq.Timeout = 300000;
            httpReq.ContentType = "multipart/form-data; boundary=" + strBoundary;
            // Exact body size: for example, a 10,000-byte file with a 150-byte header and a
            // 40-byte footer gives 10,190; the bytes written must match this.
            long length = fs.Length + postHeaderBytes.Length + postData.Length;
            long fileLength = fs.Length;
            httpReq.ContentLength = length;
            try
            {
                pba.Maximum = fileLength;
                pba.Minimum = 0;
                pba.Value = 0;
                int bufferLength = 4096;
                byte[] buffer = new byte[bufferLength];
                long offset = 0;
                DateTime startTime = DateTime.Now;
                // The first chunk is read before the loop; each pass reads the next one at its
                // end, so a read of 0 bytes ends the upload, and an empty file skips the loop.
                int size = r.Read(buffer, 0, bufferLength);
                Stream postStream = httpReq.GetRequestStream();
                //发送请求头部消息
                postStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);
                while (size > 0)
                {
                    postStream.Write(buffer, 0, size);
                    offset += size;
                    TimeSpan span = DateTime.Now - startTime;
                    // Invoke runs synchronously on the UI thread, so each chunk waits for the
                    // progress update and the closure sees the current offset.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        pba.Value = offset;
                        double totalSecond = span.TotalSeconds;
                        start = "已用时：" + totalSecond.ToString("F2") + "秒";
                        
                        if (totalSecond > 0.0001)
                        {
                            // offset / 1024 is integer division, so partial kilobytes drop before
                            // dividing by seconds: 2,097,152 bytes after 4 s gives 2048 / 4 =
                            // 512.00 KB/s. The 0.0001 s guard avoids dividing by almost zero.
                            end = " 平均速度：" + (offset / 1024 / totalSecond).ToString("0.00") + "KB/秒";
                        }
                        else
                        {
                            end = " 平均速度太快，系统放弃计算";
                        }

                         // For example, 4,096 of 16,384 bytes gives "25.00%"; fileLength is never
                         // 0 here because an empty file never enters the loop.
                         t = "已上传：" + (offset * 100.0 / fileLength).ToString("F2") + "%";
                        // Above 1 MiB (1048576 bytes) sizes are shown in MB: 524,288 of 2,097,152
                        // gives "0.50M/2.00M"; smaller files are shown in KB.
                        if (fileLength > 1048576)
                        {
                            s= (offset / 1048576.0).ToString("F2") + "M/" + (fileLength / 1048576.0).ToString("F2") + "M";
                        }
                        else
                        {
                            s = (offset / 1024.0).ToString("F2") + "KB/" + (fileLength / 1024.0).ToString("F2") + "KB";
                        }
                    }));
                    size = r.Read(buffer, 0, buffer.Length);
                }
                postStream.Write(postData, 0, postData.Length);
                // Closing the request stream completes the body; only then can GetResponse read
                // the server's reply.
                postStream.Close();
                //发送请求并获取相应回应数据
                HttpWebResponse response = (HttpWebResponse)httpReq.GetResponse();
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                Stream instream = response.GetResponseStream();
                StreamReader sr = new StreamReader(instream);
                //返回结果
                string content = sr.ReadLine();
                infoback = PackReflectionEntity.Deserialize<UploadBackInfo>(content);
                // Kept in a public property so callers can read the reply after the call returns.
                backupback = infoback;
                instream.Close();
                sr.Close();
            }
            //返回错误代码类
            catch (WebException ex)
            {
                // Timeouts and connection failures carry no response; infoback is still null then,
                // so null is returned.
                HttpWebResponse rsp = (HttpWebResponse)ex.Response;
                if (rsp == null)
                    return infoback;
                StreamReader srj = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8);
                string js = srj.ReadToEnd();
                infoback = PackReflectionEntity.Deserialize<UploadBackInfo>(js);
                backupback = infoback;
                // Reports the upload using fields from the error reply. fileSize comes from the
                // _path file, not fileNamePath, as whole kilobytes formatted "F2": 5,000 bytes
                // gives 4, shown as "4.00".
                Dictionary<string, string> dic = new Dictionary<string, string>()
                {
                    {"fileSize",(new FileInfo(_path).Length/1024).ToString("F2") },
                    { "folderId", "0"},
                    { "oSSUrl", backupback.data.oSSUrl},
                    { "fileName", backupback.data.fileName},
                    { "guid", backupback.data.guid },
                    { "schoolId", UserLogin.schoolid}
                };
                string packagemessageIdReceipt = PackReflectionEntity.DictionaryJson(dic);
                AccountManage.PostProUploadFiles(packagemessageIdReceipt);
            }
            finally
            {
                fs.Close();
                r.Close();
            }
            return infoback;
        }
        /// <summary>
        /// Pushes a nested dispatcher frame that ends when a Background-priority callback runs, so
        /// queued work of higher priority (input, rendering) is handled first.
        /// </summary>
        private static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame(true);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate (object arg)
            {
                DispatcherFrame fram = arg as DispatcherFrame;
                fram.Continue = false;
            }), frame);
            Dispatcher.PushFrame(frame);
        }

        private void spltask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// The file name is the text after the last backslash: "C:\docs\a.txt" gives "a.txt", and a
        /// path with no backslash is used whole. The target is sServerPath\EnclouseFolder\name.
        /// Returns false only when the server stream cannot be written.
        /// </summary>
        private bool UploadEnclosure(string sServerPath, string sEnclosurePath)
        {
            //传送方向：本地 ==> 服务器

            //目的文件夹全路径
            //--如需固定存放文件夹，可在此写死
            string sDestination = "";

            //--获取正文文件名
            int nLeftLoc = sEnclosurePath.LastIndexOf("\\");
            string sFileName = sEnclosurePath.Substring(nLeftLoc + 1);		//文件名

            //目的文件夹全路径
            sDestination = sServerPath + "\\EnclouseFolder\\" + sFileName;

            WebClient wc = new WebClient();
            wc.Credentials = CredentialCache.DefaultCredentials;

            FileStream fs = new FileStream(sEnclosurePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // The whole file is read into memory, and the (int) cast means its length must fit in
            // an int.
            byte[] b = br.ReadBytes((int)fs.Length);
            // OpenWrite uses the PUT method; the buffered bytes are sent when the stream is
            // closed.
            Stream svrstream = wc.OpenWrite(sDestination, "PUT");//还有GET/POST方式

            if (svrstream.CanWrite)
            {
                svrstream.Write(b, 0, b.Length);
                svrstream.Close();
                return true;
            }
            else
                return false;
        }

        private void GridApp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Takes the name after the last backslash, scans sServerPath\EnclouseFolder and deletes
        /// the first file whose name matches exactly (case-sensitive ==). GetFiles throws if that
        /// folder does not exist.
        /// </summary>
        private void DeleteEnclosure(string sServerPath, string sEnclosurePath)
        {
            string sDestination = "";
            //--获取正文文件名
            int nLeftLoc = sEnclosurePath.LastIndexOf("\\");
            string sFileName = sEnclosurePath.Substring(nLeftLoc + 1);		//文件名
            sDestination = sServerPath + "\\EnclouseFolder";
            DirectoryInfo curDir = new DirectoryInfo(sDestination);
            FileInfo[] files = curDir.GetFiles();
            foreach (FileInfo info in files)
            { //如果存在则删除该附件
                if (info.Name == sFileName)
                {
                    string strFilePath = sDestination + "\\" + sFileName;
                    File.Delete(strFilePath);
                    break;
                }
            }
        }
        /// <summary>
        /// Reads StartupPath\EnclouseFolder\sFileTitle and PUTs it to sFileCopyPath; any exception
        /// is swallowed, so the caller gets no sign of failure.
        /// </summary>
        public void SaveFile(string sFileTitle, string sFileCopyPath)
        {
            try
            {
                string currentLocalUrl = System.Windows.Forms.Application.StartupPath;

                string sEnclosurePath = currentLocalUrl + "\\EnclouseFolder\\" + sFileTitle;

                WebClient wc = new WebClient();
                wc.Credentials = CredentialCache.DefaultCredentials;

                FileStream fs = new FileStream(sEnclosurePath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                byte[] b = br.ReadBytes((int)fs.Length);
                Stream svrstream = wc.OpenWrite(sFileCopyPath, "PUT");//还有GET/POST方式

                if (svrstream.CanWrite)
                {
                    svrstream.Write(b, 0, b.Length);
                    svrstream.Close();
                }
            }
            catch
            { }
        }
    }
}
