/*
 * Lists one sender's stored messages as notice cards and lets the user download their attachments.
 * Page_Loaded reads the messages from SQLiteConnect and asks the static showNotice to build a
 * Border card for each one not yet shown. Each attachment name on a card keeps its download URL in
 * Tag. Clicking a name opens a save dialog, and DownloadFile fetches the file in the background
 * while the card's progress bar tracks it. Page_SizeChanged keeps each card's width in step with
 * the page.
 */
using System;
using System.Collections.Generic;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Resources;
using SmartCampusNimSDK;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Net;


namespace SmartCampus
{
    public partial class RecentNotice : System.Windows.Controls.Page
    {
        /// <summary>
        /// Sender uid whose messages the page lists; only the constructor sets it.
        /// </summary>
        private string userid = null;
        public RecentNotice(string uid, string name)
        {
            InitializeComponent();
            txtNoticeName.Text = name;
            txtNoticeName.Tag = uid; // 保存当前员工的uid
            userid = uid;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                int startindex = 0;
                List<Chat> chat = SQLiteConnect.GetChatMsg(userid, 1);
                if (chat != null)
                {
                    if (lsbNoticeList.Children.Count == 0)
                    {
                        startindex = 0;
                    }
                    else
                    {
                        // The current card count is the resume index, so when Loaded fires again
                        // only messages past those already shown are added. With 5 cards and 8
                        // messages, indices 5 to 7 are built.
                        startindex = lsbNoticeList.Children.Count;
                    }
                    for (int i = startindex; i < chat.Count; i++)
                    {
                        // Each message is built inside its own try, so a failing one is skipped
                        // and the loop goes on.
                        try
                        {
                            Border Bor = showNotice(chat[i].send_userid, chat[i].info, chat[i].info_url, chat[i].infotime, this);
                            if (Bor != null)
                            {
                                lsbNoticeList.Children.Add(Bor);
                            }
                        }
                        catch (Exception ex)
                        { }
                        
                    }

                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Builds one card from top to bottom: sender label, body, an optional attachment row with
        /// a hidden progress bar, then the sender and time line. infourl holds JSON that is
        /// deserialized into CustomNotice. Any exception is logged and null is returned, and
        /// Page_Loaded then skips that message. This includes one from a null CustomNotice when the
        /// body falls back to its content.
        /// </summary>
        public static Border showNotice(string nameid, string info, string infourl, long infotime, RecentNotice recetn)
        {
            try
            {
                CustomNotice customs = PackReflectionEntity.Deserialize<CustomNotice>(infourl);

                Border Bor = new Border();
                // Starts at the page's current width minus 20 px for the side margins;
                // Page_SizeChanged adjusts it later.
                Bor.Width = recetn.ActualWidth - 20;
                Bor.CornerRadius = new CornerRadius(5);
                Bor.Background = new SolidColorBrush(Colors.White);
                Bor.Margin = new Thickness(10, 10, 10, 0);
                StackPanel stpl = new StackPanel();
                stpl.Background = new SolidColorBrush(Colors.Transparent);
                stpl.Orientation = System.Windows.Controls.Orientation.Vertical;
                stpl.Margin = new Thickness(0, 0, 0, 1);
                TextBlock txtname = new TextBlock();
                txtname.Text = recetn.txtNoticeName.Text;
                txtname.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                txtname.FontSize = 18;
                txtname.Margin = new Thickness(20, 15, 20, 10);
                System.Windows.Controls.TextBox txtDatetime = new System.Windows.Controls.TextBox();
                txtDatetime.IsReadOnly = true;
                txtDatetime.Margin = new Thickness(20, 10, 20, 15);
                txtDatetime.BorderThickness = new Thickness(0, 0, 0, 0);
                txtDatetime.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));
                txtDatetime.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                

                // The first element from lookUserInfo is used as the display name. If it is
                // missing or empty, the line falls back to a generic colleague label. Both lines
                // format infotime through DateTimeConvert.FromTimetag.
                string[] user = CommonInfo.lookUserInfo(nameid);
                if (user != null && user[0] != null && user[0] != "")
                {
                    txtDatetime.Text = "来自  [" + user[0] + "]  " + DateTimeConvert.FromTimetag(infotime,true).ToString();
                }
                else
                {
                    txtDatetime.Text = "你的同事发来  " + DateTimeConvert.FromTimetag(infotime, true).ToString();
                }
                
                System.Windows.Controls.TextBox txtinfo = new System.Windows.Controls.TextBox();
                txtinfo.TextWrapping = TextWrapping.Wrap;
                txtinfo.IsReadOnly = true;
                // The plain info text comes first, then the notice content from the JSON, then an
                // empty string.
                txtinfo.Text = !String.IsNullOrEmpty(info) ? info : (!String.IsNullOrEmpty(customs.content) ? customs.content : "");
                txtinfo.FontSize = 16;
                txtinfo.BorderThickness = new Thickness(0, 0, 0, 0);
                txtinfo.Margin = new Thickness(20, 3, 20, 3);
                txtinfo.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));

                stpl.Children.Add(txtname);
                stpl.Children.Add(txtinfo);
                WrapPanel wrapOssUrl = new WrapPanel();
                // The row is added only when there is a payload with a file list. The panel then
                // holds name, body, attachment row, progress bar and time in that order, and
                // Txt_Download takes the bar at index 3.
                if (!string.IsNullOrEmpty(infourl) && customs.fileInfos != null)
                {
                    txtDatetime.Margin = new Thickness(20, 5, 20, 15);
                    wrapOssUrl.Margin = new Thickness(20, 5, 20, 0);
                    wrapOssUrl.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    TextBlock txtpfix = new TextBlock();
                    txtpfix.TextWrapping = TextWrapping.Wrap;
                    txtpfix.Text = info;
                    txtinfo.FontSize = 16;
                    txtpfix.Margin = new Thickness(3, 0, 0, 0);
                    txtpfix.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                    txtpfix.Text = "附件：";
                    txtpfix.ToolTip = "单击文件名可下载!";
                    wrapOssUrl.Children.Add(txtpfix);
                    for (int j = 0; j < customs.fileInfos.Count; j++)
                    {
                        TextBlock txt = new TextBlock();
                        txt.TextWrapping = TextWrapping.Wrap;
                        txt.Text = info;
                        txtinfo.FontSize = 16;
                        txt.ToolTip = info;
                        txt.Margin = new Thickness(5, 0, 0, 0);
                        txt.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                        // The name is shown and the download URL goes in Tag for Txt_Download.
                        txt.Text = customs.fileInfos[j].fileName;
                        txt.Tag = customs.fileInfos[j].ossUrl;
                        txt.MouseLeftButtonDown += recetn.Txt_Download;
                        wrapOssUrl.Children.Add(txt);
                    }
                    // One hidden bar per card. Its range of 0 to 100 matches the percentage that
                    // WebClient reports.
                    System.Windows.Controls.ProgressBar prbar = new System.Windows.Controls.ProgressBar();
                    prbar.Height = 3;
                    prbar.Margin = new Thickness(0, 3, 0, 0);
                    prbar.Visibility = Visibility.Hidden;
                    prbar.Maximum = 100;
                    prbar.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(70, 130, 231));
                    stpl.Children.Add(wrapOssUrl);
                    stpl.Children.Add(prbar);
                }
                stpl.Children.Add(txtDatetime);
                Bor.Child = stpl;
                return Bor;
            }
            catch (Exception ex)
            {
                WriteLog.WriteError(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Climbs from the clicked name through its WrapPanel to the card's StackPanel and takes
        /// the progress bar at index 3. It offers a save dialog prefilled with the file name and,
        /// on OK, downloads the URL in Tag to the chosen path.
        /// </summary>
        private void Txt_Download(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.ProgressBar pgbar = ((((sender as TextBlock).Parent as WrapPanel).Parent) as StackPanel).Children[3] as System.Windows.Controls.ProgressBar;
            
            SaveFileDialog sdialog = new SaveFileDialog();
            sdialog.Filter = "所有文件(*.*;)|*.*;";
            sdialog.FilterIndex = 2;
            sdialog.RestoreDirectory = true;
            sdialog.FileName = (sender as TextBlock).Text.ToString();
            if (sdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DownloadFile((sender as TextBlock).Tag.ToString(), (sender as TextBlock).Text.ToString(), sdialog.FileName.ToString(), pgbar);
            }
        }

        /// <summary>
        /// The page width is capped at 720 and cards are 20 narrower. A 1000-wide page gives
        /// 700-wide cards; a 500-wide page gives 480.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double Bleavewith = this.ActualWidth;
            if (this.ActualWidth > 720)
            {
                Bleavewith = 720;
            }

            // Only showNotice cards are ever added to lsbNoticeList, so each child casts to
            // Border.
            foreach (Border bors in lsbNoticeList.Children)
            {
                bors.Width = Bleavewith - 20;
            }
        }

        /// <summary>
        /// DownloadFileAsync returns at once, so the name comes back while the file is still being
        /// written. The handlers move the bar as percentages arrive and hide it when the download
        /// ends. An error while starting the download is shown in a message box, and an empty
        /// string is returned.
        /// </summary>
        public static string DownloadFile(string url, string name, string address, System.Windows.Controls.ProgressBar pgbar)
        {
            try
            {
                pgbar.Visibility = Visibility.Visible;
                WebClient client = new WebClient();
                client.DownloadFileAsync(new Uri(url), address);
                client.DownloadProgressChanged += (s, e) =>
                {
                    pgbar.Value = e.ProgressPercentage;
                };
                client.DownloadFileCompleted += (s, e) =>

                {
                    pgbar.Visibility = Visibility.Hidden;
                };
                return name;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                return "";
            }

        }
    }
}
