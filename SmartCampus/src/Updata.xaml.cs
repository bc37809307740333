/*
 * A window that shows update notes and, when the user confirms, downloads a setup executable into
 * the local save folder held by SQLiteConnect.savepath, showing progress as a bar and a
 * percentage. When the download finishes without error, the window closes and the downloaded
 * installer is started. The same headpath is used both as the download folder and as the folder
 * the installer is launched from. Clicking cancel sets Cancel and closes the window, so the caller
 * can read the flag afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using System.IO;
using SmartCampusCommon;

namespace SmartCampus
{
    /// <summary>
    /// Updata.xaml 的交互逻辑
    /// </summary>
    public partial class Updata : Window
    {
        private string headpath=SQLiteConnect.savepath; 
        /// <summary>
        /// 是否点击取消。
        /// </summary>
        public bool Cancel
        {
            get;
            set;
        }
        public Updata()
        {
            InitializeComponent();
            this.TxtupdataApp.Visibility = Visibility.Hidden;
            this.Txtmanage.Visibility = Visibility.Visible;
            this.Txtmanage.Text = "更新内容：\r\n1.修改通知内容显示超出界面的问题。\r\n2.更新bug问题。\r\n";
        }
        /// <summary>
        /// Keeps only the text before the first '+' and writes one line per '。'-separated part; for
        /// "A。B+x" it shows "A" and "B" on separate lines.
        /// </summary>
        public Updata(string msg):this()
        {
            this.Txtmanage.Text = "更新内容：\r\n";
            for(int i=0;i<msg.Split('+')[0].Split('。').Length;i++)
             this.Txtmanage.Text += msg.Split('+')[0].Split('。')[i]+ "\r\n";
        }
       /// <summary>
      /// 文件下载
      /// </summary>
        public string DownloadFile(string url, string name,string address)
        {
            try
            {
                WebClient web = new WebClient();
                if (!Directory.Exists(address))
                {
                    Directory.CreateDirectory(address);
                }
                //The "AsyncCompletedEventHandler" Changed Event Occurs When The File Has Completed Download
                web.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
                // DownloadFileAsync returns at once, so this method returns the name before the
                // file is written; the completion handler reports the actual result.
                web.DownloadFileAsync(new Uri(url), address+"\\" + name);
                web.DownloadProgressChanged += new DownloadProgressChangedEventHandler(
                    webclient_DownloadProgressChanged);
                return name;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                // An empty string signals that the download could not be started, for example
                // because the URL is invalid or the folder cannot be created.
                return "";
            }
        }
        #region 下载事件
        void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, so it doubles as the bar value.
            this.Txtprogress.Text = e.ProgressPercentage.ToString() + " %"; this.TxtupdataApp.Value = e.ProgressPercentage;
        }
        void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed or cut-off download is reported and its installer is not started.
            if (e.Error != null)
            {
                System.Windows.Forms.MessageBox.Show(e.Error.Message);
                this.Close();
                return;
            }
            this.Txtpgs.Text = "慧校园，软件更新完成。";
            this.Close();
            // This path must match address plus name from DownloadFile, or the installer will not
            // be found.
            System.Diagnostics.Process.Start(headpath+ @"\SmartCampusSetup.exe");
        }
        #endregion

        #region 界面事件
        private void Txtknow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swaps the notes for the progress bar and disables Txtpgs.
            this.Txtpgs.Text = "慧校园，软件更新中。。。。。。"; this.TxtupdataApp.Visibility = Visibility.Visible;
            this.Txtmanage.Visibility = Visibility.Hidden; this.Txtpgs.IsEnabled = false;
           
            DownloadFile("http://update.example/SmartCampusSetup.exe", "SmartCampusSetup.exe",headpath);
        }
        private void TxtCancel_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window that opened this one reads this flag after it closes.
            this.Cancel = true;
            this.Close();
        }
        #endregion


    }
}
