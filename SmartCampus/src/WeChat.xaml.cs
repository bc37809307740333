/*
 * A chat page bound to one contact or group. The constructor fixes the peer id, name and session
 * type. Page_Loaded registers the page as UserDefinition.WinTalk and, the first time only, fills
 * it from the local chat store. Sending has three sources: the rich text box; forwarded or dropped
 * files, which pass one path through imagestr[0] plus a flag; and Atsb and Quote, which only
 * append text to the box. Each message built by FileMessage or as text goes through Send, which
 * hands it to TalkAPI and then to MainWin.AppendToOpenChat for display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NIM;
using NIM.Session;
using SmartCampus.OperateRichTextBox;
using SmartCampusCommon;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 聊天页：显示与一个联系人或群的聊天记录，发送文字、图片和文件
    /// </summary>
    public partial class WeChat : Page
    {
        private readonly string userId;
        private readonly string userName;
        private readonly NIMSessionType sessionType;
        private readonly bool flag;
        /// <summary>
        /// These are compared in lower case against Path.GetExtension, which keeps the leading dot.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

        /// <summary>
        /// 转发：发送 imagestr[0] 中的文件
        /// </summary>
        public bool forward;
        /// <summary>
        /// 拖入的文件：发送 imagestr[0] 中的文件
        /// </summary>
        public bool _fileDroped;
        /// <summary>
        /// Holds a single path: forwarding and dropping both overwrite imagestr[0] before
        /// SendMessageToFriend_Click reads it.
        /// </summary>
        public string[] imagestr = new string[1];
        /// <summary>
        /// 已向对方发出“文件已接收”的通知
        /// </summary>
        public bool _downloadnotify;

        public WeChat(string userId, string userName, NIMSessionType type, bool flag)
        {
            InitializeComponent();
            this.userId = userId;
            this.userName = userName;
            this.sessionType = type;
            this.flag = flag;
            chatname.Text = userName;
        }

        /// <summary>
        /// 成为当前聊天页，首次加载时显示本地保存的聊天记录：与 MessageTemplate.QueryMsg 相同，
        /// 最上面是“查看更多”，每条消息上面是它的时间
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            UserDefinition.WinTalk = this;
            // History is added only while the panel is empty, so loading the page again does not
            // duplicate it.
            if (messageinfo.Children.Count == 0)
            {
                messageinfo.Children.Add(MessageTemplate.searchMsg(userId, "查看更多"));
                foreach (Chat chat in SQLiteConnect.GetChatMsg(userId, 1))
                {
                    StackPanel row = MessageRow(chat);
                    // Messages of an unknown type are skipped together with their time line.
                    if (row == null)
                        continue;
                    DateTime time = SmartCampusTool.DateTimeConvert.FromTimetag(chat.infotime, true);
                    messageinfo.Children.Add(MessageTemplate.searchMsg(userId, time.ToShortDateString() + " " + time.ToLongTimeString()));
                    messageinfo.Children.Add(row);
                }
            }
            messageScroll.ScrollToEnd();
        }

        /// <summary>
        /// 与 MainWin.AppendToOpenChat 相同的行：自己发的用 self*，别人发的用 friend*
        /// </summary>
        private StackPanel MessageRow(Chat chat)
        {
            bool self = chat.sendorreceive == "send";
            // Group chats pass the group id to the templates; other sessions pass the message's
            // sender id.
            string sid = sessionType == NIMSessionType.kNIMSessionTypeTeam ? userId : chat.send_userid;
            switch (chat.infotype)
            {
                case "kNIMMessageTypeText":
                    return self ? MessageTemplate.selfText(sid, chat) : MessageTemplate.friendText(sid, chat);
                case "kNIMMessageTypeImage":
                    return self ? MessageTemplate.selfImage(sid, chat) : MessageTemplate.friendImage(sid, chat);
                case "kNIMMessageTypeFile":
                case "kNIMMessageTypeCustom":
                    return self ? MessageTemplate.selfFile(false, sid, chat) : MessageTemplate.friendFile(sid, chat);
                case "DownloadNotify":
                    // A received-file notice uses the same template as the time lines, with
                    // chat.info as its text.
                    return MessageTemplate.searchMsg(sid, chat.info);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 发送：转发或拖入的文件；否则输入框里的图片和文字。输入框为空时不发送
        /// </summary>
        public void SendMessageToFriend_Click(object sender, RoutedEventArgs e)
        {
            // Forwarded or dropped files bypass the input box. Both flags are reset before the
            // existence check, so a missing file ends the call without leaving the page in file
            // mode.
            if (forward || _fileDroped)
            {
                forward = false;
                _fileDroped = false;
                if (File.Exists(imagestr[0]))
                    Send(FileMessage(imagestr[0]));
                return;
            }

            string text = "";
            List<string> pictures = new List<string>();
            // Runs add their text and line breaks add CRLF. Embedded ImageExtendControl pictures
            // that hold a bitmap are saved as new PNG files. Other inline kinds and bitmap-less
            // images add nothing.
            foreach (Paragraph paragraph in MyMessageBox.Document.Blocks.OfType<Paragraph>())
            {
                foreach (Inline inline in paragraph.Inlines)
                {
                    if (inline is Run)
                        text += ((Run)inline).Text;
                    else if (inline is LineBreak)
                        text += "\r\n";
                    else if (inline is InlineUIContainer && ((InlineUIContainer)inline).Child is ImageExtendControl)
                    {
                        ImageExtendControl image = (ImageExtendControl)((InlineUIContainer)inline).Child;
                        if (image.Image == null)
                            continue;
                        Directory.CreateDirectory(SQLiteConnect.RootPath + "image");
                        // A new GUID file name keeps each saved picture from overwriting an
                        // earlier one.
                        string path = SQLiteConnect.RootPath + "image" + Path.DirectorySeparatorChar + Guid.NewGuid().ToString("N") + ".png";
                        image.Image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                        pictures.Add(path);
                    }
                }
                // Every paragraph ends with CRLF, and the Trim below strips the trailing one along
                // with blank edges. For example, paragraphs "hi" and "" give "hi" followed by two
                // CRLFs, which is trimmed to "hi".
                text += "\r\n";
            }
            text = text.Trim();
            if (text == "" && pictures.Count == 0)
                return;

            // Each picture goes as its own message first, then all the text as one message. The
            // box is cleared only when something was sent.
            foreach (string path in pictures)
                Send(FileMessage(path));
            if (text != "")
                Send(new NIMTextMessage { TextContent = text });
            MyMessageBox.Document.Blocks.Clear();
        }

        /// <summary>
        /// 图片按图片消息发送，其余按文件消息
        /// </summary>
        private NIMIMMessage FileMessage(string path)
        {
            string ext = Path.GetExtension(path);
            string name = Path.GetFileNameWithoutExtension(path);
            long size = new FileInfo(path).Length;
            // For example, "a.PNG" has extension ".PNG", lowercased to ".png", so it is sent as an
            // image message; "a.pdf" is sent as a file message.
            if (ImageExtensions.Contains(ext.ToLower()))
            {
                NIMImageMessage image = new NIMImageMessage();
                image.ImageAttachment.DisplayName = name;
                image.ImageAttachment.FileExtension = ext.TrimStart('.');
                image.ImageAttachment.Size = size;
                // The bitmap is opened only to read its width and height, and is disposed right
                // after.
                using (var bitmap = OperateImage.OpenFileToBitmap(path))
                {
                    image.ImageAttachment.Width = bitmap.Width;
                    image.ImageAttachment.Height = bitmap.Height;
                }
                image.LocalFilePath = path;
                return image;
            }
            NIMFileMessage file = new NIMFileMessage();
            file.FileAttachment.DisplayName = name;
            file.FileAttachment.FileExtension = ext.TrimStart('.');
            file.FileAttachment.Size = size;
            file.LocalFilePath = path;
            return file;
        }

        /// <summary>
        /// 发给本会话，加上自己的一行并保存记录（MainWin.AppendToOpenChat）
        /// </summary>
        private void Send(NIMIMMessage message)
        {
            // Receiver and session type are set here, so FileMessage and the text branch leave
            // them unset.
            message.ReceiverID = userId;
            message.SessionType = sessionType;
            // No send callback is passed; the row is drawn right away rather than after a send
            // result.
            TalkAPI.SendMessage(message, null);
            UserDefinition.MainWindow.AppendToOpenChat(message, UserLogin.nameid, messageinfo);
            messageScroll.ScrollToEnd();
        }

        /// <summary>
        /// 在输入框里 @ 某人
        /// </summary>
        public void Atsb(string name)
        {
            MyMessageBox.AppendText("@" + name + " ");
            MyMessageBox.Focus();
        }

        /// <summary>
        /// 引用一段文字
        /// </summary>
        public void Quote(string text)
        {
            MyMessageBox.AppendText("「" + text + "」\r\n");
            MyMessageBox.Focus();
        }

        private void MyMessageBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Files are accepted as a copy and the event is marked handled, so the drop reaches
            // MyMessageBox_PreviewDrop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 拖入文件即发送
        /// </summary>
        private void MyMessageBox_PreviewDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null)
                return;
            e.Handled = true;
            // Files are sent one at a time: each pass sets imagestr[0] and the flag, and
            // SendMessageToFriend_Click clears the flag again. Paths that are not existing files,
            // such as folders, are skipped.
            foreach (string file in files.Where(File.Exists))
            {
                imagestr[0] = file;
                _fileDroped = true;
                SendMessageToFriend_Click(sender, e);
            }
        }
    }
}
