/*
 * Converts chat content between RichTextBox documents and the protocol text used for messages.
 * RichTextBoxToString flattens the send box into text carrying picture-protocol and EnterCode
 * markers. The AppendRecvRichTextBox overloads and AddToMySelf go the other way: they turn
 * emoticon and picture markers, or the send box's inlines, into Runs and ImageExtendControl
 * inlines in one paragraph, then place it through AppendMessage. AppendMessage groups consecutive
 * messages from the same sender id under one header and one List. Images copied into the receive
 * box by AddToMySelf wait in the static LoadingImgList until ReplaceReceiveRichTextBoxImage gives
 * them the bitmap from temp.jpg and clears the list.
 */
using System;
using System.Collections.Generic;
using SmartCampusModel;
using ThoughtWorks.QRCode;
using System.Windows.Documents;
using System.Windows;
using System.Drawing;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;

namespace SmartCampus.OperateRichTextBox
{
    public class RichTextBoxRealization
    {
        public static string FacePath = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Elfinface\\Elfinface.xml");

        /// <summary>
        /// Prefix of a relative resource URI. AddEmoticon appends the emoticon id and ".gif" to it
        /// to locate the image.
        /// </summary>
        public static string syscomponent = "/Ralnobex.POA.PC.UI.ElfinFace;component/Elfinface/";

        /// <summary>
        /// Static, so it is shared across every receive box. Entries added by AddToMySelf stay here
        /// until ReplaceReceiveRichTextBoxImage clears the list.
        /// </summary>
        private static List<ImageExtendControl> LoadingImgList = new List<ImageExtendControl>();

        /// <summary>
        /// Converts the send box into protocol text. Run text is copied as is, ImageExtendControl
        /// images go through GetPictureProtocol, and each LineBreak and each paragraph end becomes
        /// EnterCode. Other inline types are dropped. Every top-level block must be a Paragraph,
        /// because the foreach cast throws on any other block.
        /// </summary>
        public static string RichTextBoxToString(RichTextBox _rtb)
        {
            string SendStr = "";
           
			System.Collections.IEnumerable objCol = LogicalTreeHelper.GetChildren(_rtb.Document);
            string enter = ProtocolFactory.EnterCode;
            foreach (Paragraph pgh in objCol)
            {
                foreach (Inline inl in pgh.Inlines)
                {
                    if (inl is Run)
                    {
                        Run run = inl as Run;
                        SendStr += run.Text;
                    }
                    else if (inl is InlineUIContainer)
                    {
                        InlineUIContainer iiuic = inl as InlineUIContainer;
                        if (iiuic.Child is ImageExtendControl)
                        {
                            ImageExtendControl imgControl = iiuic.Child as ImageExtendControl;
                            SendStr += ProtocolFactory.GetPictureProtocol(imgControl);
                        }
                    }
                    else if (inl is LineBreak)
                    {
                        SendStr += enter;
                    }
                }
                SendStr += enter;
            }
            // Every paragraph appends a trailing EnterCode, and this cuts off the last one.
            // Example, with E for EnterCode: paragraphs "a" and "b" give "aEbE"; the last E is at
            // index 3, so the result is "aEb". The check spos > 0 leaves a string that begins with
            // its only E untouched.
            int spostion = SendStr.LastIndexOf(enter);
            if (spostion > 0)
            {
                SendStr = SendStr.Substring(0, spostion);
            }
            // An empty send box, with one empty paragraph, produces just "E", which the trim above
            // keeps. It is turned into an empty string here.
            int com = string.Compare(SendStr, enter);
            if (com == 0)
            {
                SendStr = "";
            }
            return SendStr;

        }
		
		
        /// <summary>
        /// 添加接受消息
        /// </summary>
        /// <param name="_rtbRecv">接收用的控件</param>
        /// <param name="font">字体设置</param>
        /// <param name="ShowName">显示的名称</param>
        /// <param name="FromUID">消息发送者ID</param>
        /// <param name="MessageContent">消息内容</param>
        /// <param name="TypeTime">时间类型 当前时间或者消息的时间</param>
        public static void AppendRecvRichTextBox(RichTextBox _rtbRecv, FontClass font, string ShowName, int FromUID, string MessageContent, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Green, string time = null)
        {
            // This overload parses emoticon markers only. Picture markers are handled by the
            // overload that also takes the image dictionary.
            Paragraph para = new Paragraph();
            AppendMsgRichTextBox(para, font, MessageContent);
            // AppendMessage returns null when the paragraph has joined the previous sender's List.
            // Otherwise it has already added a header, and the List it returns is added after that
            // header.
            List listAppend = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, para, TypeTime, time);
            if (listAppend != null)
            {
                _rtbRecv.Document.Blocks.Add(listAppend);
            }
            _rtbRecv.ScrollToEnd();
        }

        /// <summary>
        /// Groups messages by sender. If the document's last block is a List whose Tag text equals
        /// FromUID, the paragraph becomes a new ListItem there and null is returned. Otherwise a
        /// header paragraph is added to the document at once, and a new List tagged with FromUID
        /// and holding the paragraph is returned for the caller to add.
        /// </summary>
        private static List AppendMessage(RichTextBox _rtbRecv, int FromUID, string ShowName, HeaderColor hColor, Paragraph para, ShowTime TypeTime = ShowTime.Current, string time = null)
        {
            /*判断最后一块是否来自同一个人的List元素*/
            bool isAppend = false;
            List lastBlock = _rtbRecv.Document.Blocks.LastBlock as List;
            if (lastBlock != null)
            {
                // Tag is compared as text, so the int FromUID stored below matches the same id in
                // a later call. Every List built by this method has its Tag set.
                if (lastBlock.Tag.ToString() == FromUID.ToString())
                {
                    isAppend = true;
                }
            }
            if (isAppend)//如果是同一个人，则添加信息
            {
                // When a second message joins the group, the marker changes from None to Disc: a
                // lone message shows no bullet, and grouped messages each show one.
                lastBlock.MarkerStyle = TextMarkerStyle.Disc;
                ListItem li = new ListItem();
                li.Blocks.Add(para);
                lastBlock.ListItems.Add(li);
                return null;
            }
            else
            {
                _rtbRecv.Document.Blocks.Add(AddHeader(ShowName, hColor, TypeTime, time));
                ListItem li = new ListItem();
                List list = new List(li);
                list.Tag = FromUID;
                list.Margin = new Thickness(20, 0, 0, 0);
                list.MarkerOffset = 10;
                list.MarkerStyle = TextMarkerStyle.None;
                li.Blocks.Add(para);
                return list;
            }
        }

        /// <summary>
        /// 添加接收消息
        /// </summary>
        /// <param name="_rtbRecv">接收消息控件</param>
        /// <param name="font">字体设置</param>
        /// <param name="ShowName">接收消息name</param>
        /// <param name="FromUID">接收消息人id</param>
        /// <param name="MessageContent">消息内容</param>
        /// <param name="listBmpObj">撕裂图片集合</param>
        /// <param name="TypeTime">时间类型</param>
        /// <param name="hColor">头部颜色类型</param>
        /// <param name="time">消息时间</param>
        public static void AppendRecvRichTextBox(RichTextBox _rtbRecv, FontClass font, string ShowName, int FromUID,
            string MessageContent, Dictionary<string, string> listBmpObj, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Blue, string time = null)
        {
            Paragraph para = new Paragraph();
            string temp = MessageContent;
            // Splits on bmpLeft/bmpRight pairs. Example, with L and R for the markers: "hiLk1Ryo"
            // appends "hi", then the image stored under key "k1", then "yo". Each R is looked for
            // after its L.
            while (true)
            {
                int spos = temp.IndexOf(ProtocolFactory.bmpLeft);
                // epos stays -1 when there is no left marker, which sends the loop to the final
                // branch.
                int epos = spos < 0 ? -1 : temp.IndexOf(ProtocolFactory.bmpRight, spos + ProtocolFactory.bmpLeft.Length);
                if (spos >= 0 && epos >= 0)
                {
                    string lstr = temp.Substring(0, spos);
                    spos += (ProtocolFactory.bmpLeft.Length);
                    string key = temp.Substring(spos, epos - spos);
                    // Text before each picture goes through AppendMsgRichTextBox, which also turns
                    // emoticon markers into images.
                    if (!string.IsNullOrEmpty(lstr))
                        AppendMsgRichTextBox(para, font, lstr);
                    // The key is looked up with the dictionary indexer, so a key missing from
                    // listBmpObj throws KeyNotFoundException.
                    AddUserImage(para, key, listBmpObj);

                    epos += (ProtocolFactory.bmpRight.Length);
                    // temp keeps only what follows the right marker, so each pass consumes one
                    // picture.
                    temp = temp.Substring(epos);
                    continue;
                }
                else
                {
                    TextRun(temp, font, para);

                    break;
                }
            }
            List listAppend = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, para, TypeTime, time);
            if (listAppend != null)
            {
                _rtbRecv.Document.Blocks.Add(listAppend);
            }
            _rtbRecv.ScrollToEnd();
        }

        /// <summary>
        /// 处理字符串
        /// </summary>
        /// <param name="para"></param>
        /// <param name="font"></param>
        /// <param name="MessageContent"></param>
        private static void AppendMsgRichTextBox(Paragraph para, FontClass font, string MessageContent)
        {
            string temp = MessageContent;
            while (true)
            {
                int spos = temp.IndexOf(ProtocolFactory.EmoticonLeft);
                if (spos >= 0)
                {
                    // epos is one past the first right marker found at or after the left marker,
                    // which takes in exactly one character of that marker. Example, with L and R
                    // for the markers: "aL12Rb" gives spos 1 and epos 5, so "a" is shown as text,
                    // "L12R" becomes an emoticon and "b" is left. With no right marker, IndexOf
                    // returns -1, epos becomes 0 and the whole rest is shown as text.
                    int epos = temp.IndexOf(ProtocolFactory.EmoticonRight, spos) + 1;
                    if (epos <= spos)
                    {
                        TextRun(temp, font, para);
                        break;
                    }
                    string lstr = temp.Substring(0, spos);
                    string emoString = temp.Substring(spos, epos - spos);
                    TextRun(lstr, font, para);
                    AddEmoticon(para, emoString);
                    temp = temp.Substring(epos);
                    continue;
                }
                else
                {
                    TextRun(temp, font, para);
                    break;
                }
            }
        }

        /// <summary>
        /// 添加显示头部
        /// </summary>
        /// <param name="ShowName">显示头名称</param>
        /// <param name="TypeTime">显示的时间</param>
        /// <returns></returns>
        public static Paragraph AddHeader(string ShowName, HeaderColor hColor = HeaderColor.Blue, ShowTime TypeTime = ShowTime.Current, string time = null)
        {
            Paragraph para = new Paragraph();
            Run rHeader = new Run();
            if (TypeTime == ShowTime.Current)
            {
                // DateTime.Now is printed in the current culture's default date-and-time pattern.
                // For any other ShowTime, the caller's time text is used as is, and a null time
                // leaves only the name and a space.
                rHeader.Text = ShowName + " " + DateTime.Now;
            }
            else
            {
                rHeader.Text = ShowName + " " + time;
            }
            if (hColor == HeaderColor.Green)
                rHeader.Foreground = System.Windows.Media.Brushes.Green;
            else
                rHeader.Foreground = System.Windows.Media.Brushes.Blue;
            para.Inlines.Add(rHeader);
            return para;
        }

        
        /// <summary>
        /// 添加表情
        /// </summary>
        /// <param name="para">加到para里</param>
        /// <param name="Emoticon">表情的名称ID</param>
        public static void AddEmoticon(Paragraph para, string Emoticon)
        {
            // All marker occurrences are removed, leaving the id that names the gif.
            string emogifID = Emoticon.Replace(ProtocolFactory.EmoticonLeft, "").Replace(ProtocolFactory.EmoticonRight, "");
            ImageExtendControl imgControl = new ImageExtendControl();
            imgControl.Stretch = System.Windows.Media.Stretch.None;
            imgControl.Visibility = Visibility.Visible;
            string url = syscomponent + emogifID + ".gif";

            try
            {
                // GetResourceStream throws IOException when the resource cannot be found. The
                // catch below then shows the marker text instead of an image.
                System.IO.Stream myStream = System.Windows.Application.GetResourceStream(new Uri(url, System.UriKind.Relative)).Stream;
                Bitmap myimg = new Bitmap(myStream);
                imgControl.Image = myimg;
                imgControl.ToolTip = ProtocolFactory.PictrueType.System.ToString();
                para.Inlines.Add(imgControl);
            }
            catch (System.IO.IOException)
            {
                // Inlines.Add with a string adds a Run, so an emoticon that cannot be loaded stays
                // visible as its marker text.
                para.Inlines.Add(Emoticon);
            }
        }


        /// <summary>
        /// 添加用户表情图片
        /// </summary>
        /// <param name="para">paper</param>
        /// <param name="key">键</param>
        /// <param name="listBmp">集合</param>
        public static void AddUserImage(Paragraph para, string key, Dictionary<string, string> listBmp)
        {
            ImageExtendControl imgControl = new ImageExtendControl();
            imgControl.Stretch = System.Windows.Media.Stretch.None;
            imgControl.Visibility = Visibility.Visible;

            string value = listBmp[key];
            // The dictionary value is Base64 image data, and FromBase64String throws
            // FormatException on invalid text. The decoded bytes are written to a file named after
            // the key's file-name part plus ".bmp" before they are turned into a bitmap.
            byte[] imgBytes = Convert.FromBase64String(value);
            string fileName = System.IO.Path.GetFileName(key) + ".bmp";
            OperateImage.WriteToFile(imgBytes, fileName);
            Bitmap myimg = OperateImage.MSBytesToBmp(imgBytes);
            imgControl.Image = myimg;
            // Tag keeps the dictionary key, and ToolTip marks the image as a user picture.
            imgControl.Tag = key;
            imgControl.ToolTip = ProtocolFactory.PictrueType.User.ToString();
            para.Inlines.Add(imgControl);
        }
        /// <summary>
        /// 添加文本
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="_FontClass">字体设置</param>
        /// <param name="_para">添加的段落中</param>
        public static void TextRun(string content, FontClass _FontClass, Paragraph _para)
        {
            // Removes right picture markers that have no left partner, so they never appear as
            // text. If the result is empty, nothing is added.
            content = content.Replace(ProtocolFactory.bmpRight,"");
            if (!string.IsNullOrEmpty(content))
            {
                HyperLinkText.SetHyperText(content,_para,_FontClass);
               
            }
        }       
        /// <summary>
        /// c/s内部使用的(我发给别人的)
        /// 消息的表情，以及文字字体等样式处理
        /// </summary>
        /// <param name="_rtbSend"></param>
        /// <param name="_rtbReceive"></param>
        /// <param name="_FontClass"></param>
		public static void AddToMySelf(RichTextBox _rtbSend, string showName, RichTextBox _rtbReceive, FontClass _FontClass, int FromUID, HeaderColor hColor = HeaderColor.Blue)
        {
            Paragraph itemPara = new Paragraph();

            System.Collections.IEnumerable objCol = LogicalTreeHelper.GetChildren(_rtbSend.Document);
            // As in RichTextBoxToString, every top-level block is cast to Paragraph.
            foreach (Paragraph pgh in objCol)
            {
                foreach (Inline inl in pgh.Inlines)
                {
                    if (inl is Run)
                    {
                        Run run = inl as Run;
                        HyperLinkText.SetHyperText(run.Text, itemPara, _FontClass);
                    }
                    else if (inl is InlineUIContainer)
                    {
                        InlineUIContainer iiuic = inl as InlineUIContainer;
                        if (iiuic.Child is ImageExtendControl)
                        {
                            ImageExtendControl imgControl = iiuic.Child as ImageExtendControl;
                            // An image is copied only when both Tag and ToolTip are set, as
                            // MyExRichTextBox sets them for pasted pictures. AddEmoticon sets no
                            // Tag, so its images are skipped here.
                            if (imgControl.Tag != null)
                            {
                                if (imgControl.ToolTip != null)
                                {
                                    ImageExtendControl newControl = new ImageExtendControl();
                                    newControl.Stretch = System.Windows.Media.Stretch.None;
                                    newControl.Image = imgControl.Image;
                                    LoadingImgList.Add(newControl); //加入加载列表，等待上传完了图片之后释放
                                    itemPara.Inlines.Add(newControl);
                                }
                            }
                        }
                    }
                    else if (inl is LineBreak)
                    {
                        // Inlines.Add with a string adds a Run holding EnterCode.
                        itemPara.Inlines.Add(ProtocolFactory.EnterCode);
                    }
                }
                itemPara.Inlines.Add(ProtocolFactory.EnterCode);
            }
            // Drops the EnterCode appended after the last paragraph, matching the trim in
            // RichTextBoxToString.
            itemPara.Inlines.Remove(itemPara.Inlines.LastInline);
            // No TypeTime is passed, so the default ShowTime.Current makes any new header show the
            // current time.
            List listAppend = AppendMessage(_rtbReceive, FromUID, showName, hColor, itemPara);
            if (listAppend != null)
            {
                _rtbReceive.Document.Blocks.Add(listAppend);
            }
            _rtbReceive.ScrollToEnd();
            // The send box is emptied only after its content has been copied into the receive box.
            _rtbSend.Document.Blocks.Clear();
            _rtbSend.ScrollToHome();
        }

        /// <summary>
        /// c/s发送消息给自己
        /// </summary>
        /// <param name="_rtbReceive"></param>
        public static void AddToMySelf(RichTextBox _rtbReceive)
        {
            // The notice is a plain Paragraph rather than a List, so the next message from any
            // sender starts with a new header.
            Paragraph itemPara = new Paragraph();
            Run itemRun = new Run();
            itemRun.Text = "您发送的文字过多，请分条发送...........";
            itemPara.Inlines.Add(itemRun);
            _rtbReceive.Document.Blocks.Add(itemPara);
            _rtbReceive.ScrollToEnd();
        }

        /// <summary>
        /// 更换图片加载完成
        /// </summary>
        /// <param name="_rtb"></param>
        public static void ReplaceReceiveRichTextBoxImage(RichTextBox _rtb)
        {
            // Every control still waiting in LoadingImgList gets the bitmap read once from
            // "temp.jpg"; the list is then released, so a later picture replaces only its own.
            System.Drawing.Bitmap bitmap = OperateImage.OpenFileToBitmap("temp.jpg");
            foreach (ImageExtendControl image in LoadingImgList)
            {
                image.Image = bitmap;

            }
            LoadingImgList.Clear();

        }
		
        /// <summary>
        /// 文件夹路径鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void rPath_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// 打开文件路劲事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void rFile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a Run whose Tag holds a file path. Process.Start opens that file
            // with the program associated with its type.
            Run item = sender as Run;
            string filePath = item.Tag.ToString();
            if (System.IO.File.Exists(filePath))
            {
                Process.Start(filePath);
            }
            else
            {
                MessageBox.Show("打开的文件不存在");
            }


        }
        /// <summary>
        /// 改变控件光标位置
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="_ImgEx"></param>
        public static void ControlCaretPosition(RichTextBox rtb, ImageExtendControl _ImgEx)
        {
            TextSelection tt = rtb.Selection;
            // Clearing the selection first means the image replaces any selected content.
            tt.Text = "";
            TextPointer curPoint = rtb.CaretPosition;
            // This InlineUIContainer constructor inserts the container at the given pointer. The
            // caret is then moved just past the image, so typing continues after it.
            InlineUIContainer container = new InlineUIContainer(_ImgEx, curPoint);
            TextPointer point = container.ElementEnd;
            rtb.CaretPosition = point;
        }		
		public static void TestCopyFromRichTextBox(RichTextBox _rtbSend)
        {
            IEnumerable doc = LogicalTreeHelper.GetChildren(_rtbSend.Document);

            foreach (object v in doc)
            {
                Paragraph p = v as Paragraph;
                BlockUIContainer container = v as BlockUIContainer;
                
            }

            BlockCollection blocks = _rtbSend.Document.Blocks;
            foreach (Block v in blocks)
            {
                Paragraph p = v as Paragraph;
                BlockUIContainer container = v as BlockUIContainer;
                
            }
        }
    }
}
