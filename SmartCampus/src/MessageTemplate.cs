using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SmartCampusModel;
using NIM;
using NIM.Session;
using System.Collections.Generic;
using SmartCampusTool;
using System.Windows.Media.Imaging;
using SmartCampusCommon;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;
using SmartCampusBLL;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Interop;

namespace SmartCampus
{
    /// <summary>
    /// The static builders and handlers share the class-level fields below. StrToFlDoc is the one
    /// instance method, so it needs a MessageTemplate object, while everything else is called on
    /// the type.
    /// </summary>
    public class MessageTemplate
    {
        private static string atsb = "";
        /// <summary>
        /// Kind of the row whose menu is about to be built. The builders set "Text", "Image",
        /// "File", "selfText", "selfImage" or "selfFile", and fun_MouseLeftButtonDown copies a file
        /// border's Name into it. rightButtonMenu reads it at call time, so the assignment has to
        /// come before the rightButtonMenu call, or the menu gets the items meant for the previous
        /// row.
        /// </summary>
        private static string Local = null;
        private static DateTime Revoke = new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static StackPanel splrecall = null;
        private static string recallsign = null;
        /// <summary>
        /// isdownload value of the file message whose "〓" link was last clicked, copied in
        /// fun_MouseLeftButtonDown. rightButtonMenu reads it for "File" and "selfFile" menus, where
        /// "1" adds forwarding; any other value, including the initial empty string, is handled as
        /// not downloaded.
        /// </summary>
        private static string _download = "";

        /// <summary>
        /// 是文本消息填入流文本
        /// </summary>
        /// <param name="str"></param>
        /// <param name="fld"></param>
        /// <param name="par"></param>
        private void StrToFlDoc(string str, FlowDocument fld, Paragraph par)
        {
            // The first call appends the whole string as one Run and then clears it, so the
            // recursive call sees an empty string and adds the paragraph to the document. A
            // non-empty input therefore recurses once, and an empty input adds the paragraph with
            // no Run in it.
            if (str.Length > 0)
            {
                par.Inlines.Add(new Run(str));
                str = str.Remove(0, str.Length);
                StrToFlDoc(str, fld, par);
            }
            else
            {
                fld.Blocks.Add(par);

                return;

            }
        }
        /// <summary>
        /// 朋友聊天界面左边图片消息模版
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel friendImageText(string userid, Chat te)
        {
            // Builds a received-message row laid out like friendText: a 30×30 avatar Border, then
            // a vertical panel holding the grey sender name and a white Border around a read-only,
            // wrapping TextBox with te.info. Any exception is shown in a message box and null is
            // returned, so the caller gets no row for that message.
            try
            {
                StackPanel spnl = null;
                // Set before rightButtonMenu is called further down, so this row's TextBox gets
                // the received-text menu: copy, forward and delete, with no recall.
                Local = "Text";
                string textstr = te.info;
               
                    spnl = new StackPanel();
                    spnl.Tag = te.msgid.ToString();
                    spnl.HorizontalAlignment = HorizontalAlignment.Left;
                    spnl.Margin = new Thickness(15, 5, 10, 5);
                    spnl.Orientation = Orientation.Horizontal;

                    Border head = new Border();
                    head.CornerRadius = new CornerRadius(5);
                    head.VerticalAlignment = VerticalAlignment.Top;
                    head.Margin = new Thickness(0, 15, 0, 0);
                    // The main window's own avatar brush is only a starting value; the lookup
                    // below replaces it in both branches, with either the user's image or the
                    // packaged header icon.
                    head.Background = UserDefinition.MainWindow.head.Background;
                    head.Width = 30;
                    head.Height = 30;
                    head.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                    // Team sessions give the avatar a one-item "@name" menu (ImgrightButtonMenu),
                    // whose click handler AtSB_Click finds the sender name through this row's
                    // layout.
                    if (te.session_type == "kNIMSessionTypeTeam")
                    {
                        head.ContextMenu = ImgrightButtonMenu(te.send_name);
                    }
                    head.Tag = userid;

                    // Index 1 of the returned array is used as the avatar address.
                    string[] userInfo = CommonInfo.lookUserInfo(te.send_userid);

                    // A null array or a null or empty address gives the default header icon. An
                    // array with fewer than two entries throws on index 1, which the outer catch
                    // turns into a message box and a null row.
                    if (userInfo != null && userInfo[1] != "" && userInfo[1] != null)
                    {
                        if (userInfo[1].Length > 20 && userInfo[1].Substring(0, 7) == "http://")
                        {
                            // The BitmapImage is built from the absolute URI, so WPF fetches the
                            // picture from that address and the Border paints it as its
                            // background.
                            head.Background = new ImageBrush(new BitmapImage(new Uri(userInfo[1])));
                        }
                        else
                        {
                            head.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));

                        }
                    }
                    else
                    {
                        head.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }

                    spnl.Children.Add(head);

                    StackPanel stlmsg = new StackPanel();                   
                    
                    // Tag "ft" marks the inner panel of a received text row; Revoke_Click and
                    // deleteFile_Click look for it to climb one more level, from the bubble's
                    // parent panel to the row itself.
                    stlmsg.Tag = "ft";
                    stlmsg.Margin = new Thickness(10, 5, 10, 5);

                    stlmsg.Orientation = Orientation.Vertical;
                    TextBox name = new TextBox()
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(0),
                        FontSize = 13,
                        Foreground = new SolidColorBrush(Color.FromRgb(127, 127, 127)),
                        TextWrapping = TextWrapping.Wrap,
                        IsReadOnly = true,
                        Text = te.send_name
                    };
                    // The bubble Border keeps the whole Chat in its Tag, while the TextBox inside
                    // keeps only the message id string, which is what the text-row handlers read.
                    Border border = new Border()
                    {
                        Tag = te,
                        Name = "Text",
                        Margin = new Thickness(0),
                        Background = new SolidColorBrush(Colors.White),
                        BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                        BorderThickness = new Thickness(5, 5, 5, 5),
                        CornerRadius = new CornerRadius(2)
                    };
                    TextBox textbox = new TextBox();
                    // Right-click first selects the whole text when nothing is selected
                    // (AddTree_MouseRightButtonUp), so the copy and quote handlers, which use
                    // SelectedText, act on the full message by default.
                    textbox.MouseRightButtonUp += new MouseButtonEventHandler(AddTree_MouseRightButtonUp);
                    // The menu is attached to the TextBox itself, so the menu handlers receive
                    // this TextBox from ContextMenuService.GetPlacementTarget and navigate from
                    // it: TextBox → bubble Border → "ft" panel → row → message list.
                    textbox.ContextMenu = rightButtonMenu();//新添加的鼠标右键
                    textbox.MaxWidth = 450;
                    textbox.VerticalAlignment = VerticalAlignment.Center;
                    textbox.Background = new SolidColorBrush(Colors.White);
                    textbox.BorderThickness = new Thickness(0);
                    textbox.Margin = new Thickness(-1);
                    textbox.FontSize = 15;
                    textbox.TextWrapping = TextWrapping.Wrap;
                    textbox.IsReadOnly = true;
                    textbox.Text = textstr;
                    textbox.Tag = te.msgid.ToString();
                    border.Child = textbox;

                    stlmsg.Children.Add(name);
                    stlmsg.Children.Add(border);
                    // Resulting tree: row child 0 is the avatar Border and row child 1 the
                    // vertical panel whose Children[0] is the name TextBox and Children[1] the
                    // bubble Border. AtSB_Click reads the name by exactly these indexes, so
                    // reordering the children here breaks @-mentions.
                    spnl.Children.Add(stlmsg);                        
               


                return spnl;
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
                return null;
            }
        }
        /// <summary>
        /// 朋友聊天界面左边文本消息模版
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel friendText(string userid, Chat te)
        {
            // Builds the same left-hand text row as friendImageText (avatar, then an "ft" panel
            // with name and bubble) with the same Local setting and menu. The one difference is
            // the failure path: the exception text goes to WriteLog.WriteError instead of a
            // message box, and null is returned.
            try
            {
                StackPanel spnl = null;
                Local = "Text";
                string textstr = te.info;

                spnl = new StackPanel();
                spnl.Tag = te.msgid.ToString();
                spnl.HorizontalAlignment = HorizontalAlignment.Left;
                spnl.Margin = new Thickness(15, 5, 10, 5);
                spnl.Orientation = Orientation.Horizontal;
                      
                 Border headimage = new Border();
                    headimage.CornerRadius = new CornerRadius(5);
                    headimage.VerticalAlignment = VerticalAlignment.Top;
                    headimage.Margin = new Thickness(0, 15, 0, 0);
                    headimage.Background = UserDefinition.MainWindow.head.Background;
                    headimage.Width = 30;
                    headimage.Height = 30;
                    headimage.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                if (te.session_type == "kNIMSessionTypeTeam")
                {
                    headimage.ContextMenu = ImgrightButtonMenu(te.send_name);
                }
                    headimage.Tag = userid;

                    string[] userInfo = CommonInfo.lookUserInfo(te.send_userid);
                    if (userInfo != null && !string.IsNullOrEmpty(userInfo[1]))
                    {
                        if (userInfo[1].Length > 20 && userInfo[1].Substring(0, 7) == "http://")
                        {
                            headimage.Background = new ImageBrush(new BitmapImage(new Uri(userInfo[1])));
                        }
                        else
                        {
                            headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));

                        }
                    }
                    else
                    {
                        headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }
                    

                    spnl.Children.Add(headimage);
                StackPanel stlmsg = new StackPanel();
                                  
                    stlmsg.Tag = "ft";
                    stlmsg.Margin = new Thickness(10, 5, 10, 5);

                    stlmsg.Orientation = Orientation.Vertical;
                    TextBox name = new TextBox()
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(0),
                        FontSize = 13,
                        Foreground = new SolidColorBrush(Color.FromRgb(127, 127, 127)),
                        TextWrapping = TextWrapping.Wrap,
                        IsReadOnly = true,
                        Text = te.send_name
                    };
                    Border textborder = new Border()
                    {
                        Tag = te,
                        Name = "Text",
                        Margin = new Thickness(0),
                        Background = new SolidColorBrush(Colors.White),
                        BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                        BorderThickness = new Thickness(5, 5, 5, 5),
                        CornerRadius = new CornerRadius(2)
                    };
                    TextBox textbox = new TextBox();
                    textbox.MouseRightButtonUp += new MouseButtonEventHandler(AddTree_MouseRightButtonUp);
                    // Local was set to "Text" at the top of this method, so this menu holds copy,
                    // forward and delete.
                    textbox.ContextMenu = rightButtonMenu();//新添加的鼠标右键
                    textbox.MaxWidth = 450;
                    textbox.VerticalAlignment = VerticalAlignment.Center;
                    textbox.Background = new SolidColorBrush(Colors.White);
                    textbox.BorderThickness = new Thickness(0);
                    textbox.Margin = new Thickness(-1);
                    textbox.FontSize = 15;
                    textbox.TextWrapping = TextWrapping.Wrap;
                    textbox.IsReadOnly = true;
                    textbox.Text = textstr;
                    textbox.Tag = te.msgid.ToString();

                    textborder.Child = textbox;

                    stlmsg.Children.Add(name);
                    stlmsg.Children.Add(textborder);
                
                spnl.Children.Add(stlmsg);
                return spnl;
            }
            catch (Exception et)
            {
                WriteLog.WriteError(et.ToString());
                return null;
            }
        }

        /// <summary>
        /// Emoji表情限制的计算 
        /// </summary>
        /// <param name="fld"></param>
        /// <returns></returns>
        private static double GetSMessage(string fld)
        {
            // Returns the pixel width of the widest line of fld when drawn by WinForms
            // TextRenderer in 15-point Microsoft YaHei, or 450 when fld is null. Example: lines
            // measuring 120, 80 and 200 px give 200.
            if (fld == null) return 450;

            // Splitting on '\r' and '\n' separately leaves an empty piece between the two
            // characters of each "\r\n", so "ab\r\ncd" becomes "ab", "", "cd"; the empty piece is
            // measured like any other line.
            string[] split = fld.Split(new char[] { '\n', '\r' });

            int[] len = new int[split.Length];

            for (int i = 0; i < split.Length; i++)
            {
                System.Drawing.Font fnt = new System.Drawing.Font("Microsoft YaHei", 15f,
                 System.Drawing.FontStyle.Regular);
                System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(split[i], fnt);
                len[i] = size.Width;
            }

            if (len != null)
            {
                // Swaps len[i] with any later smaller value, so after pass i the smallest
                // remaining width sits at position i; when the loops finish the array is ascending
                // and its last element is the maximum. Example: [120, 80, 200] becomes [80, 120,
                // 200] after the first pass, and 200 is returned.
                for (int i = 0; i < len.Length; i++)
                {
                    for (int j = i; j < len.Length; j++)
                    {
                        if (len[i] > len[j])
                        {
                            int tmp = len[i];
                            len[i] = len[j];
                            len[j] = tmp;
                        }
                    }
                }
            }
            // String.Split returns at least one piece, so len has at least one entry and this
            // index is valid for any non-null input, including the empty string.
            return len[len.Length - 1];
        }


        /// <summary>
        /// 消息出现Emoji的判断
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool containsEmoji(string source)
        {
            // Scans the UTF-16 code units and returns true at the first one that isEmojiCharacter
            // rejects, false if none is rejected; an empty string returns false and a null string
            // throws. A character beyond U+FFFF, such as 😀 (U+1F600), is stored as a surrogate
            // pair in 0xD800–0xDFFF, outside the accepted ranges, so "hi😀" returns true at index
            // 2.
            int len = source.Length;
            for (int i = 0; i < len; i++)
            {
                char codePoint = source[i];
                if (!isEmojiCharacter(codePoint))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Accepts NUL, tab, line feed, carriage return, 0x20–0xD7FF and 0xE000–0xFFFD. Among the
        /// values a char can hold, it rejects the other control characters below 0x20, the
        /// surrogate range 0xD800–0xDFFF, and 0xFFFE and 0xFFFF; a rejected value is what
        /// containsEmoji counts as a hit.
        /// </summary>
        private static bool isEmojiCharacter(char codePoint)
        {
           return (codePoint == 0x0) || (codePoint == 0x9) || (codePoint == 0xA) ||
           (codePoint == 0xD) || ((codePoint >= 0x20) && (codePoint <= 0xD7FF)) ||
           ((codePoint >= 0xE000) && (codePoint <= 0xFFFD)) ||
           ((codePoint >= 0x10000) && (codePoint <= 0x10FFFF));
        }


        /// <summary>
        /// 朋友聊天界面左边图像消息模版
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel friendImage(string userid, Chat te)
        {
            // Builds a received image row: avatar, then a vertical panel tagged "fi" holding the
            // sender name and a grey-edged Border named "Image" that wraps an Image carrying the
            // Chat in its Tag. The picture comes from the local file te.info when it exists,
            // otherwise from the URL in the info_url JSON, otherwise the packaged error image, and
            // the Border is sized from the picture's pixel dimensions.
            StackPanel spnl = null;
            try
            {
                // Set before rightButtonMenu is called on the Border below, giving copy, forward,
                // save-as and delete.
                Local = "Image";
                spnl = new StackPanel();
                spnl.Tag = te.msgid;

                spnl.Margin = new Thickness(15, 5, 10, 5);
                spnl.Orientation = Orientation.Horizontal;

                Border headimage = new Border();
                    headimage.CornerRadius = new CornerRadius(5);
                    headimage.VerticalAlignment = VerticalAlignment.Top;
                    headimage.Background = UserDefinition.MainWindow.head.Background;
                    headimage.Width = 30;
                    headimage.Height = 30;
                    headimage.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                if (te.session_type == "kNIMSessionTypeTeam")
                {
                    headimage.ContextMenu = ImgrightButtonMenu(te.send_name);
                }
                headimage.Margin = new Thickness(0, 15, 0, 0);
                    headimage.Tag = userid;
                string[] user = CommonInfo.lookUserInfo(te.send_userid);
                    

                    if (user != null && !string.IsNullOrEmpty(user[1]))
                    {
                        if (user[1].Length > 20 && user[1].Substring(0, 7) == "http://")
                        {
                            headimage.Background = new ImageBrush(new BitmapImage(new Uri(user[1])));
                        }
                        else
                        {
                            headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                        }
                    }
                    else
                    {
                        headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }

                    spnl.Children.Add(headimage);
                StackPanel stlmsg = new StackPanel();                
                    // Tag "fi" lets Revoke_Click and deleteFile_Click climb from the image's
                    // Border past this panel to the whole row.
                    stlmsg.Tag = "fi";
                    stlmsg.Margin = new Thickness(10, 5, 10, 5);

                    stlmsg.Orientation = Orientation.Vertical;
                    TextBox name = new TextBox()
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(0),
                        FontSize = 13,
                        Foreground = new SolidColorBrush(Color.FromRgb(127, 127, 127)),
                        TextWrapping = TextWrapping.Wrap,
                        IsReadOnly = true,
                        Text = te.send_name
                    };

                    Border border = new Border();
                    border.Name = "Image";
                    border.BorderBrush = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                    // The menu hangs on the Border, not on the Image, so handlers get the Border
                    // as placement target, reach the Image through
                    // VisualTreeHelper.GetChild(target, 0), and read the Chat from the Image's
                    // Tag.
                    border.MouseRightButtonUp += new MouseButtonEventHandler(AddTree_MouseRightButtonUp);
                    border.ContextMenu = rightButtonMenu();//新添加的鼠标右键
                    border.BorderThickness = new Thickness(3, 3, 3, 3);
                    border.CornerRadius = new CornerRadius(5);
                    border.Margin = new Thickness(0, 0, 0, 0);
                    Image image = new Image();
                    image.Tag = te;
                    image.Tag = te;
                    // Left-click opens a preview dialog; image_MouseLeftButtonDown decides from
                    // the image source whether to pass a path or the Chat.
                    image.MouseLeftButtonDown += new MouseButtonEventHandler(image_MouseLeftButtonDown);

                    image.VerticalAlignment = VerticalAlignment.Center;

                    // te.info holds a local path once the picture is on disk; when no file exists
                    // there, the remote data in info_url is used instead.
                    if (!File.Exists(te.info))
                    {
                        if (te.info_url != "" && te.info_url != null)
                        {
                            // info_url is a JSON object like the one QueryMsg_MouseLeftButtonDown
                            // builds, with name, ext, size, url, height and width as strings. A
                            // non-numeric width or height makes Convert.ToInt32 throw, which ends
                            // in the catch below.
                            info_Image info = PackReflectionEntity.Deserialize<info_Image>(te.info_url);
                            image.Source = new BitmapImage(new Uri(info.url, UriKind.Absolute));
                            int width = Convert.ToInt32(info.width);
                            int height = Convert.ToInt32(info.height);
                            // Display-size rule, shared with the local-file branch and selfImage:
                            // if either side is under 100 px the picture keeps its pixel size;
                            // 100–299 wide and 100–199 high is scaled by 0.3 (250×150 → 75×45);
                            // both sides 200–999 by 0.2 (800×600 → 160×120); a side of 1000 or
                            // more by 0.15 (1920×1080 → 288×162). Sizes matching none of these,
                            // such as 150×400, leave Width and Height unset.
                            if (width < 100 || height < 100)
                            {
                                border.Width = width;
                                border.Height = height;
                            }
                            else if (width < 300 && height < 200 && width >= 100 && height >= 100)
                            {
                                border.Width = width * 0.3;
                                border.Height = height * 0.3;
                            }
                            else if (width < 1000 && height < 1000 && height >= 200 && width >= 200)
                            {
                                border.Width = width * 0.2;
                                border.Height = height * 0.2;
                            }
                            else if (width >= 1000 || height >= 1000)
                            {
                                border.Width = width * 0.15;
                                border.Height = height * 0.15;
                            }
                        }
                        else
                        {
                            // With no local file and no info_url the packaged error GIF is shown,
                            // and image_MouseLeftButtonDown ignores clicks on it by comparing the
                            // source string.
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/ImageError.gif", UriKind.Absolute));
                        }
                    }
                    else
                    {
                        // System.Drawing reads the file's pixel width and height for the sizing
                        // rule, while WPF displays the same file through a file URI.
                        System.Drawing.Image img = System.Drawing.Image.FromFile(te.info);
                        image.Source = new BitmapImage(new Uri(te.info, UriKind.Absolute));
                        if (img.Width < 100 || img.Height < 100)
                        {
                            border.Width = img.Width;
                            border.Height = img.Height;
                        }
                        else if (img.Width < 300 && img.Height < 200 && img.Width >= 100 && img.Height >= 100)
                        {
                            border.Width = img.Width * 0.3;
                            border.Height = img.Height * 0.3;
                        }
                        else if (img.Width < 1000 && img.Height < 1000 && img.Height >= 200 && img.Width >= 200)
                        {
                            border.Width = img.Width * 0.2;
                            border.Height = img.Height * 0.2;
                        }
                        else if (img.Width >= 1000 || img.Height >= 1000)
                        {
                            border.Width = img.Width * 0.15;
                            border.Height = img.Height * 0.15;
                        }
                    }
                    border.Child = image;

                    stlmsg.Children.Add(name);
                    stlmsg.Children.Add(border);
                    spnl.Children.Add(stlmsg);
                    
                
                return spnl;

            }
            catch (Exception err)
            {
                // The row built so far is returned: null if the failure came before the StackPanel
                // was created, otherwise a row that may lack some of its children.
                System.Windows.MessageBox.Show(err.ToString());
                return spnl;
            }
        }
        /// <summary>
        /// 图片消息（点击缩略图查看用）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens PicturePreview for a clicked thumbnail. Clicks on the packaged error GIF and
            // on images with no Tag are ignored, and any exception, such as one from a non-Image
            // sender, is swallowed.
            try
            {
                Image image = sender as Image;
                if (image.Source.ToString() == "pack://application:,,,/uiresources/SysImage/ImageError.gif")
                    return;
                if (image.Tag == null) return;
                string data = image.Tag.ToString();
                // A Tag whose ToString is "SmartCampusModel.Chat" is handled as a Chat: a source
                // string starting "file" (a local file URI) is previewed by that string, any other
                // source by the Chat itself, and a source of four characters or fewer does
                // nothing. Any other Tag is passed to PicturePreview as a string.
                if (image.Tag.ToString() == "SmartCampusModel.Chat")
                {
                    if (image.Source.ToString().Length > 4)
                    {
                        if (image.Source.ToString().Substring(0, 4) == "file")
                        {
                            PicturePreview pv = new PicturePreview(image.Source.ToString());
                            pv.ShowDialog();
                        }
                        else
                        {
                            PicturePreview pv = new PicturePreview((Chat)image.Tag);
                            pv.ShowDialog();
                        }
                    }
                    else
                        return;

                }
                else
                {
                    PicturePreview pv = new PicturePreview(image.Tag.ToString());
                    pv.ShowDialog();
                }

            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// 头像单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void headimage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 图片的右键菜单
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static ContextMenu ImgrightButtonMenu(string name)
        {
            // One-item avatar menu reading "@" followed by the name. Headers of six characters or
            // more get a width of 10 px per character, for example "@abcde" (6 characters) → 60 px
            // and a 12-character header → 120 px; shorter headers keep the default width.
            MenuItem MenAtsb = new MenuItem()
            {
                Header = '@' + name
            };
            if(MenAtsb.Header.ToString().Length>=6)
            {
                MenAtsb.Width = MenAtsb.Header.ToString().Length * 10;
            }
          
            MenAtsb.Click += AtSB_Click;

            ContextMenu r = new ContextMenu();
            r.Items.Add(MenAtsb);
            return r;
        }
        /// <summary>
        /// //@SB函数调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void AtSB_Click(object sender, EventArgs e)
        {
            // Inserts an @-mention of the avatar's owner. The menu item's logical parent is the
            // ContextMenu, whose placement target is the avatar Border; from there the row's
            // Children[1] is the sender panel and its Children[0] the name TextBox built by the
            // friend templates. A non-empty name goes to UserDefinition.WinTalk.Atsb; a different
            // layout makes a cast throw, and the exception is swallowed.
            try
            {
                if(ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem))is Border)
                {
                    Border bd = (Border)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                    StackPanel sp = (StackPanel)bd.Parent;
                    sp = (StackPanel)sp.Children[1];
                    TextBox txt = (TextBox)sp.Children[0];
                    if(txt.Text!="")
                    {
                        UserDefinition.WinTalk.Atsb(txt.Text);
                    }
                    
                }

            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Right-click on a text bubble: with no selection the whole text is selected, and the box
        /// takes focus so the selection shows; an existing selection is kept. For other senders,
        /// such as the file and selfImage Borders that also use this handler, the as-cast yields
        /// null and nothing happens.
        /// </summary>
        private static void AddTree_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if (txt != null)
            {
                if (txt.SelectedText == "")
                {
                    txt.SelectAll();
                }
                txt.Focus();
            }
        }

        /// <summary>
        /// 右键复制、转发、另存、删除、分享、撤回 菜单
        /// </summary>
        /// <returns></returns>
        private static ContextMenu rightButtonMenu()
        {
            // Builds a new menu on each call, starting from copy and forward, and shapes it by
            // Local and _download. "Text" keeps copy, forward, delete; "Image" and "selfImage" add
            // save-as; "File" clears, then has save-as, cloud upload, forward when _download is
            // "1", and delete; "selfFile" with "1" drops copy and adds save-as and cloud upload,
            // otherwise clears to save-as and cloud upload. Recall is added for every Local other
            // than the three received kinds, and delete goes last.
            try
            {
                MenuItem copy = new MenuItem()
                {
                    Header = "复制"
                };
                // Each handler wired in this method recovers the clicked element through
                // ContextMenuService.GetPlacementTarget of the item's logical parent, the
                // ContextMenu, so the menu must be attached to, or opened over, the message
                // control it acts on.
                copy.Click += CopyMsg_Click;
                MenuItem forward = new MenuItem()
                {
                    Header = "转发"
                };
                forward.Click += forward_Click;

                MenuItem recallMsg = new MenuItem()
                {
                    Header = "撤回"
                };
                recallMsg.Click += Revoke_Click;
                MenuItem Quotemsg = new MenuItem()
                {
                    Header = "引用"
                };
                Quotemsg.Click += Quotemsg_Click;
                MenuItem sharingMsg = new MenuItem()
                {
                    Header = "分享"
                };
                MenuItem downloadMsg = new MenuItem()
                {
                    Header = "下载"
                };
                downloadMsg.Click += DownloadFile_Click;
                MenuItem saveImage = new MenuItem()
                {
                    Header = "另存"
                };
                saveImage.Click += SaveImage_Click;

                MenuItem openFolder = new MenuItem()
                {
                    Header = "文件中显示"
                };
                openFolder.Click += openFolder_Click;
                MenuItem delMsg = new MenuItem()
                {
                    Header = "删除"
                };
                delMsg.Click += deleteFile_Click;

                MenuItem uploadCloud = new MenuItem()
                {
                    Header = "存入云盘"
                };
                uploadCloud.Click += UploadCloudDisk_Click;
                ContextMenu r = new ContextMenu();
                r.Width=78;
                r.Items.Add(copy);
                r.Items.Add(forward);


                if (Local == "Text") //别人发送的文本消息的右键菜单
                {
                }
                else if (Local == "Image") //别人发送的图像消息的右键菜单
                {
                    r.Items.Add(saveImage);
                }
                else if (Local == "File") //别人发送的文件消息的右键菜单
                {
                    // Received files drop the default copy and forward, then get save-as and cloud
                    // upload, with forward re-added after them only when _download is "1".
                    r.Items.Clear();
                    r.Items.Add(saveImage);
                    r.Items.Add(uploadCloud);
                    if (_download == "1")
                    {
                        r.Items.Add(forward);
                    }
                }
                else if (Local == "selfImage") //自己发送的图像消息的右键菜单
                {
                    r.Items.Add(saveImage);
                }
                else if (Local == "selfFile") //自己发送的文件消息的右键菜单
                {
                    // Own file, already downloaded: [copy, forward] loses copy and gains save-as
                    // and cloud upload, giving forward, save-as, cloud upload, followed by recall
                    // and delete below.
                    if (_download == "1")
                    {
                        r.Items.Remove(copy);
                        r.Items.Add(saveImage);
                        r.Items.Add(uploadCloud);
                    }
                    else
                    {
                        r.Items.Clear();
                        r.Items.Add(saveImage);
                        r.Items.Add(uploadCloud);
                    }
                }
                // A Local of "selfText", "selfImage", "selfFile" or any other value, including
                // null before the first builder runs, gets a recall item; the three received kinds
                // do not.
                if (Local != "Text" && Local != "Image" && Local != "File")
                {
                    r.Items.Add(recallMsg);
                }
                r.Items.Add(delMsg);

                return r;
            }
            catch (Exception et)
            {
                // If building the menu fails, the error is shown and null is returned, so the
                // control ends up with no context menu.
                System.Windows.MessageBox.Show(et.ToString());
                return null;
            }

        }

        private static void openFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private static string LocalFileName(string name)
        {
            // Keeps only the text after the last '\' or '/', so "dir/sub\a.txt" becomes "a.txt"
            // and "a.txt" is unchanged; null and empty strings are returned as they are.
            // DownloadFile and the file builders apply it before joining a name to a folder path.
            if (string.IsNullOrEmpty(name)) return name;
            int cut = name.LastIndexOfAny(new char[] { '\\', '/' });
            return cut >= 0 ? name.Substring(cut + 1) : name;
        }

        /// <summary>
        /// 文件上传云盘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UploadCloudDisk_Click(object sender, EventArgs e)
        {
            // Cloud-upload command, reached from the file menus that fun_MouseLeftButtonDown opens
            // over the "〓" TextBlock; that TextBlock sits in the file Grid whose Tag is the Chat.
            // A target of any other type does nothing.
            bool cry = false;

            UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
            if (target is TextBlock)
            {
                TextBlock txt = (TextBlock)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));//内容
                Grid gd = (Grid)txt.Parent;
                Chat fileinfo = (Chat)gd.Tag;//获得全部信息
                // The Chat's info must name an existing local file. Its path and byte length are
                // then handed to ChatFileUploadYun, queued on the dispatcher at normal priority so
                // the work starts after this click handler returns.
                if (!string.IsNullOrEmpty(fileinfo.info) && System.IO.File.Exists(fileinfo.info))
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        ChatFileUploadYun(fileinfo.info, new FileInfo(fileinfo.info).Length);
                    }));
                }
                else
                {
                    MessageBox.Show("该文件不存在，可能被删或移动。可重新下载。");
                }
            }
        }
        /// <summary>
        /// 文件发送上传云盘通用方法
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <param name="fsize"></param>
        private static void ChatFileUploadYun(string fileExtension, double fsize)
        {
            //1、调用接口去获取上传地址
            UploadBackInfo upbackInfo = AccountManage.PostPanUploadFiles(UserLogin.nameid, UserLogin.schoolid, fileExtension);
            // The first parameter receives the file's full local path from UploadCloudDisk_Click.
            // AccountManage.PostPanUploadFiles has already returned upload details on the line
            // above; their oSSUrl, fileName and guid, the size and the school id are packed into a
            // JSON body for PostProUploadFiles, and a CloudYun record with the same guid and name
            // is then stored through SQLiteConnect.fillCloud.
            Dictionary<string, string> mapParam = new Dictionary<string, string>();
            // Size is sent in kilobytes as a plain double string, for example 2048 bytes → "2" and
            // 1536 bytes → "1.5"; the local CloudYun record below stores the same value.
            mapParam.Add("fileSize", (fsize / 1024).ToString());
            mapParam.Add("folderId", "0");
            mapParam.Add("oSSUrl", upbackInfo.data.oSSUrl);
            mapParam.Add("fileName", upbackInfo.data.fileName);
            mapParam.Add("guid", upbackInfo.data.guid);
            mapParam.Add("schoolId", UserLogin.schoolid);
            string json = SmartCampusTool.PackReflectionEntity.DictionaryJson(mapParam);

            #region 保存文件状态
            //保存文件状态的方法
            AccountManage.PostProUploadFiles(json);
            #endregion
            CloudYun cloud = new CloudYun();
            cloud.guid = upbackInfo.data.guid;
            cloud.fileName = upbackInfo.data.fileName;
            cloud.fileSize = (fsize / 1024).ToString();
            cloud.folderID = 0;
            cloud.createTime = DateTime.Now;
            cloud.upordown = 1;
            cloud.type = 1;

            SQLiteConnect.fillCloud(cloud);

        }

        /// <summary>
        /// 撤回消息中间方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Revoke_Click(object sender, EventArgs e)
        {
            // Recalls one of the user's own messages. The clicked element decides the path: a
            // TextBox for text rows, a Border whose first visual child is an Image for image rows,
            // or a TextBlock for file rows opened through the "〓" link. Each path climbs to the
            // row StackPanel, remembers its parent and index, and calls TalkAPI.RecallMessage with
            // the message id; nothing changes on screen until the callback reports success.
            try
            {
                //通知服务器撤回消息，成功后再更新界面UI
                StackPanel topsp = null;
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                if (target is TextBox)
                {
                    TextBox txt = (TextBox)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                    if (txt.Parent is Border)
                    {
                        Border bd= (Border)txt.Parent;
                        if(bd.Parent is StackPanel)
                        {
                            topsp = (StackPanel)bd.Parent;
                            // Own text rows put the bubble Border directly in the row, so the
                            // row's Tag is the message id and no extra climb happens; a received
                            // row's "ft" panel is skipped to reach the row.
                            if (topsp.Tag != null && topsp.Tag.ToString() == "ft")
                            {
                                topsp = (StackPanel)topsp.Parent;
                            }
                            StackPanel pp = (StackPanel)topsp.Parent;
                            // The index is taken now, before the asynchronous recall, and used in
                            // the callback to find the separator just above the row.
                            int numsel = pp.Children.IndexOf(topsp);
                            TalkAPI.RecallMessage(txt.Tag.ToString(), "撤回消息", (ResponseCode code, RecallNotification[] Notifications) =>
                            {

                                // A refused recall is taken as the recall time limit being
                                // exceeded. The user is told the limit is 3 minutes.
                                if (code == ResponseCode.kNIMResSuccess)
                                {

                                    // Panel changes go through Dispatcher.Invoke because WPF
                                    // elements can only be changed on the thread that owns them,
                                    // and this callback is invoked by TalkAPI.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // The separator above is removed first, by index, while
                                        // numsel - 1 still points at it; the row is then removed
                                        // by reference, so the index shift does not matter.
                                        // Example: separator at 6 and row at 7 → RemoveAt(6), then
                                        // Remove(row).
                                        StackPanel spp = (StackPanel)pp.Children[numsel - 1];
                                        if (spp.Tag.ToString() == "dtime")
                                        {
                                            pp.Children.RemoveAt(numsel - 1);
                                        }
                                        pp.Children.Remove(topsp);
                                        // Local history is deleted only after the server has
                                        // accepted the recall and the row has left the screen.
                                        SmartCampusCommon.SQLiteConnect.DeleteMsg(txt.Tag.ToString());//删本地数据库

                                    }));
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("撤回失败，该消息发送时间已超出3分钟。");
                                }
                            });
                        }
                    }

                }
                else if (target is Border)
                {
                    // For image rows the Border's first visual child is the Image, whose Tag holds
                    // the Chat with the message id.
                    DependencyObject res = VisualTreeHelper.GetChild(target, 0);
                    if (res is Image)
                    {
                        Image img = res as Image;
                        Chat chat = (Chat)img.Tag;
                        Border bd = (Border)img.Parent;
                        topsp = (StackPanel)bd.Parent;
                        if (topsp.Tag != null && topsp.Tag.ToString() == "fi")
                        {
                            topsp = (StackPanel)topsp.Parent;
                        }
                        StackPanel pp = (StackPanel)topsp.Parent;
                        int numsel = pp.Children.IndexOf(topsp);
                        TalkAPI.RecallMessage(chat.msgid.ToString(), "撤回消息", (ResponseCode code, RecallNotification[] Notifications) =>
                        {
                            if (code == ResponseCode.kNIMResSuccess)
                            {

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    StackPanel spp = (StackPanel)pp.Children[numsel - 1];
                                    if (spp.Tag.ToString() == "dtime")
                                    {
                                        pp.Children.RemoveAt(numsel - 1);
                                    }
                                    // The row is removed from UserDefinition.WinTalk.messageinfo,
                                    // while the separator comes out of pp, the row's own parent.
                                    UserDefinition.WinTalk.messageinfo.Children.Remove(topsp);
                                    SmartCampusCommon.SQLiteConnect.DeleteMsg(chat.msgid.ToString());//删本地数据库

                                }));
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("撤回失败，该消息发送时间已超出3分钟。");
                            }
                        });
                    }
                }
                //文件消息
                if (target is TextBlock)
                {
                    TextBlock txt = (TextBlock)target;
                    Grid gd = txt.Parent as Grid;
                    Chat chat = (Chat)gd.Tag;
                    Border bd= (Border)gd.Parent;
                    topsp = (StackPanel)bd.Parent;
                    if (topsp.Tag != null && topsp.Tag.ToString() == "ff")
                    {
                        topsp = (StackPanel)topsp.Parent;
                    }
                    StackPanel pp = (StackPanel)topsp.Parent;
                    int numsel = pp.Children.IndexOf(topsp);
                    TalkAPI.RecallMessage(chat.msgid.ToString(), "撤回消息", (ResponseCode code, RecallNotification[] Notifications) =>
                    {
                        if (code == ResponseCode.kNIMResSuccess)
                        {

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                StackPanel spp = (StackPanel)pp.Children[numsel - 1];
                                if (spp.Tag.ToString() == "dtime")
                                {
                                    pp.Children.RemoveAt(numsel - 1);
                                }
                                UserDefinition.WinTalk.messageinfo.Children.Remove(topsp);
                                SmartCampusCommon.SQLiteConnect.DeleteMsg(chat.msgid.ToString());//删本地数据库

                            }));
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("撤回失败，该消息发送时间已超出3分钟。");
                        }
                    });
                }
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CopyMsg_Click(object sender, EventArgs e)
        {
            // Copy command. For text it copies the current selection, which after a plain
            // right-click is the whole text; with nothing selected the clipboard is left
            // unchanged. For images and files it puts a one-file FileDrop on the clipboard.
            try
            {
                string[] filess = new string[1];
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                if (target is TextBox)
                {
                    TextBox txt = (TextBox)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                    if (txt.SelectedText != "")
                    {
                        Clipboard.SetDataObject(txt.SelectedText);
                    }
                }
                else if (target is Border)
                {
                    DependencyObject res = VisualTreeHelper.GetChild(target, 0);
                    
                    if (res is Image )
                    {
                        Image img = res as Image;
                        Chat fileinfo = (Chat)img.Tag;
                      
                        if (fileinfo.info_url != "")
                        {
                            info_Image info = PackReflectionEntity.Deserialize<info_Image>(fileinfo.info_url);
                            filess[0] = img.Source.ToString().Substring(8, img.Source.ToString().LastIndexOf('/') - 7) + info.name + "." + info.ext;
                        }
                        else
                        {
                            return;
                        }

                    }
                    else
                    {
                        // Any other Border child is taken to be a file Grid holding the Chat; its
                        // info path must exist locally, or the copy stops with a message.
                        Grid gd = res as Grid;
                        Chat fileinfo = (Chat)gd.Tag;
                        Border brd = target as Border;

                        if (!File.Exists(fileinfo.info))
                        {
                            MessageBox.Show("该文件不存在，可能被删或移动。可重新下载。");
                            return;
                        }
                        filess[0] = fileinfo.info;
                    }
                    // A FileDrop data object plus a four-byte "Preferred DropEffect" stream is the
                    // form Windows Explorer reads when pasting files, so the copied item can be
                    // pasted into a folder.
                    DataObject data =new DataObject(DataFormats.FileDrop,filess);
                    MemoryStream ms = new MemoryStream(4);

                    byte[] bytes = new byte[] { 5, 0, 0, 0 };
                    ms.Write(bytes, 0, bytes.Length);
                    data.SetData("Preferred DropEffect", ms);
                    Clipboard.SetDataObject(data);
                }

            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());

            }
        }

        /// <summary>
        /// 引用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Quotemsg_Click(object sender, EventArgs e)
        {
            // Quote command: passes the TextBox's current selection to
            // UserDefinition.WinTalk.Quote. With no selection, or a target that is not a TextBox,
            // nothing happens.
            try
            {
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                if (target is TextBox)
                {
                    TextBox txt = (TextBox)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                    if (txt.SelectedText != "")
                    {
                        UserDefinition.WinTalk.Quote(txt.SelectedText);
                    }


                }

            }
            catch (Exception et)
            {
                 System.Windows.MessageBox.Show(et.ToString());
            }

        }

        /// <summary>
        /// 文件消息下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void DownloadFile_Click(object sender, EventArgs e)
        {
            // Download command for a received file Border whose Tag is "url*name". If
            // FilePath\name already exists the user is told so; otherwise DownloadFile gets the
            // Grid's progress bar and the status TextBlock at child 4. Exceptions are swallowed.
            try
            {
                string[] info_url = new string[2];
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                Border bd = (Border)target;
                info_url = bd.Tag.ToString().Split('*');
                if (File.Exists(UserDefinition.FilePath + "\\" + bd.Tag.ToString().Split('*')[1]))
                {
                    MessageBox.Show("该文件已存在。");
                }
                else
                {
                    Grid FileDownload = (Grid)bd.Child;
                    // Indexes follow friendFile's insertion order: 0 progress bar, 1 icon, 2 name,
                    // 3 size, 4 hidden status, 5 visible status, 6 download/open link, 7
                    // forward/open-folder link, 8 "〓". Inserting a child earlier in friendFile
                    // shifts these.
                    TextBlock txts = (TextBlock)(FileDownload.Children[4]);
                    TextBlock txt = (TextBlock)(FileDownload.Children[5]);
                    ProgressBar file = (ProgressBar)(FileDownload.Children[0]);

                    DownloadFile(info_url[0], info_url[1], UserDefinition.FilePath, file, txts);
                    // Both labels read "已下载" as soon as the transfer has been started, before it
                    // completes; the progress handler in DownloadFile then rewrites txts with the
                    // percentage.
                    txts.Text = "已下载";
                    txt.Text = "已下载";
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 文件消息下载链接后的方法
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        /// <param name="address"></param>
        /// <param name="file"></param>
        /// <param name="txts"></param>
        /// <returns></returns>
        public static string DownloadFile(string url, string name, string address, ProgressBar file, TextBlock txts, Action completed = null)
        {

            // Starts an asynchronous WebClient download of url into address\LocalFileName(name),
            // creating the folder first. Progress goes into txts (for example "37 %") and into the
            // bar's Value, 0–100 with a default Maximum; completion sets "已下载", recolours the bar
            // and runs completed. The name is returned at once, before the transfer ends; "" means
            // starting it threw, for example on a malformed URL.
            try
            {
                if (!Directory.Exists(address))
                {
                    Directory.CreateDirectory(address);
                }
                // The WebClient is created and started inside Dispatcher.Invoke on the UI thread,
                // so its completion and progress events are raised back on that thread, where the
                // TextBlock and ProgressBar may be changed.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WebClient webclient = new WebClient();
                    webclient.DownloadFileCompleted += (object a, System.ComponentModel.AsyncCompletedEventArgs b) =>
                    {
                        // A failed download keeps its last percentage and is not reported done.
                        if (b.Error != null)
                            return;
                        txts.Text = "已下载";
                        file.Foreground = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                        completed?.Invoke();
                    };
                    webclient.DownloadFileAsync(new Uri(url), address + "\\" + LocalFileName(name));

                    // The progress handler is attached after DownloadFileAsync yet misses nothing:
                    // those events are posted to the UI thread and cannot run until this Invoke
                    // body has returned.
                    webclient.DownloadProgressChanged += (object sender, System.Net.DownloadProgressChangedEventArgs e) =>

                    {

                        txts.Text = "已下载";
                        txts.Text = e.ProgressPercentage.ToString() + " %";
                        file.Value = e.ProgressPercentage;

                    };
                }));

                return name;
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                return "";
            }



        }
        /// <summary>
        /// 另存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SaveImage_Click(object sender, EventArgs e)
        {
            // Save-as command. It picks a source path from the clicked element, asks for a
            // destination in a SaveFileDialog, then copies the local file there, or, when no local
            // copy exists (flag false), asks AccountManage.DownloadFile to fetch it into the
            // chosen folder.
            try
            {
                string filepath = "";
                Boolean flag = true;
                string[] info_url = new string[2];
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                if (target is Border)
                {
                    DependencyObject res = VisualTreeHelper.GetChild(target, 0);
                    if (res is Image)
                    {
                        Image img = res as Image;
                        // Image rows copy from chat.info, the picture's local path.
                        filepath = img.Source.ToString().Substring(8);
                        Chat chat = (Chat)img.Tag;
                        filepath = chat.info;
                        // With image metadata the dialog proposes name.ext from info_url and the
                        // method returns right after; without it, the code falls through to the
                        // general dialog below, using chat.info.
                        if (chat.info_url != "")
                        {
                            info_Image info = PackReflectionEntity.Deserialize<info_Image>(chat.info_url);
                            SaveFileDialog ss = new SaveFileDialog();
                            ss.Filter = "所有文件(*.*;)|*.*;";
                            ss.FilterIndex = 2;
                            ss.RestoreDirectory = true;
                            ss.FileName = info.name + "." + info.ext;
                            bool? downsure = ss.ShowDialog();
                            // Convert.ToBoolean(DialogResult.OK) is true because OK is a non-zero
                            // enum value, so this tests whether ShowDialog returned true.
                            if (downsure == (System.Convert.ToBoolean(System.Windows.Forms.DialogResult.OK)))
                            {
                                if (flag == true)
                                    File.Copy(filepath, ss.FileName);
                                else
                                    AccountManage.DownloadFile(info_url[0], info_url[1], info.url);
                            }
                            return;
                        }
                    }
                    else
                    {
                        Border bd = (Border)target;
                        info_url = bd.Tag.ToString().Split('*');
                        // Received file Border ("File", Tag "url*name"): the copy in
                        // UserDefinition.FilePath is used if present; otherwise flag turns false
                        // and filepath becomes "/name", so the '/' split further down still yields
                        // the bare name for the dialog.
                        if (bd.Name == "File")
                        {
                            if (File.Exists(UserDefinition.FilePath + "\\" + bd.Tag.ToString().Split('*')[1]))
                            {
                                filepath = UserDefinition.FilePath + "\\" + bd.Tag.ToString().Split('*')[1];
                            }
                            else
                            {
                                flag = false;
                                filepath = "/" + info_url[1];
                            }
                        }
                        else
                        {
                            // Other Borders hold a local path as the first '*' piece of their Tag;
                            // if that file is gone the command stops with a message.
                            if (File.Exists(info_url[0]))
                            {
                                filepath = info_url[0];
                            }
                            else
                            {
                                MessageBox.Show("该文件已不存在。");
                                return;
                            }
                        }
                    }
                }
                // The "〓" TextBlock carries the Chat in its own Tag (set by the file builders), so
                // its info path is used directly; an empty path stops with a message.
                if (target is TextBlock)
                {
                    TextBlock txt = (TextBlock)target;
                    Chat chat = (Chat)txt.Tag;
                    if (chat.info == "")
                    {
                        MessageBox.Show("该文件已不存在。");
                        return;
                    }
                    filepath = chat.info;
                }
                SaveFileDialog saveDglogue = new SaveFileDialog();
                saveDglogue.Filter = "所有文件(*.*;)|*.*;";
                saveDglogue.FilterIndex = 2;
                saveDglogue.RestoreDirectory = true;
                // The dialog's proposed name is the text after the last '/' of filepath.
                string[] files = filepath.Split(new char[] { '/' });
                saveDglogue.FileName = files[files.Length - 1];
                bool? down = saveDglogue.ShowDialog();
                if (down == (System.Convert.ToBoolean(System.Windows.Forms.DialogResult.OK)))
                {

                    if (flag == true)
                        File.Copy(filepath, saveDglogue.FileName);
                    else
                    {
                        // Folder for the download is the chosen path minus the length of the
                        // proposed name. Example: proposed "report.pdf" (10 characters) and chosen
                        // "D:\out\report.pdf" give "D:\out\".
                        string fileSavePath = saveDglogue.FileName.Substring(0, saveDglogue.FileName.Length - files[files.Length - 1].Length);
                        AccountManage.DownloadFile(info_url[0], info_url[1], fileSavePath);
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions whose ToString begins with "文件" are dropped without a message; all
                // others are shown.
                if (err.ToString().Substring(0, 2) == "文件")
                    return;
                MessageBox.Show(err.ToString());
            }
        }
        /// <summary>
        /// 打开文件夹菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void openFolder_Click(object sender, EventArgs e)
        {
            // Opens Explorer with the message's file selected; the placement target must be a
            // Border, and a failed cast is shown in a message box. "File" borders use
            // FilePath\name from the "url*name" Tag, fetching the file through
            // AccountManage.DownloadFile when absent; "selfFile" borders use their local path or,
            // for an http source, the download folder itself; "selfImage" borders use the Chat's
            // info path.
            try
            {
                string fileName = null;
                string url = null;
                string filepath = null;
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                Border bd = (Border)target;
                if (bd.Name == "File")
                {
                    if (bd.Tag == null || bd.Tag.ToString() == "") return;

                    string[] inc = bd.Tag.ToString().Split('*');
                    // A Tag of "*" or one without a '*' separator has no usable name, and the
                    // command ends.
                    if (bd.Tag.ToString() == "*" || inc.Length < 2) return;
                    fileName = inc[1];
                    url = inc[0];
                    if (!File.Exists(UserDefinition.FilePath + "\\" + fileName))
                    {
                        AccountManage.DownloadFile(url, fileName, UserDefinition.FilePath);
                    }
                    filepath = UserDefinition.FilePath + "\\" + fileName;
                }
                if (bd.Name == "selfFile")
                {
                    if (bd.Tag == null || bd.Tag.ToString() == "") return;

                    string[] inc = bd.Tag.ToString().Split('*');
                    if (File.Exists(inc[0]))
                    {
                        filepath = inc[0];
                    }
                    else
                    {
                        // Only a first piece beginning "http" is fetched; anything else that is
                        // not an existing file ends the command.
                        if (inc[0].Substring(0, 4) == "http")
                        {
                            if (!File.Exists(UserDefinition.FilePath + "\\" + inc[1]))
                            {
                                AccountManage.DownloadFile(inc[0], inc[1], UserDefinition.FilePath);
                            }
                            filepath = UserDefinition.FilePath;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                if (bd.Name == "selfImage")
                {
                    Image img = (Image)bd.Child;
                    filepath = ((Chat)(img.Tag)).info;
                }
                // Explorer's "/e,/select,<path>" arguments open the containing folder with the
                // item highlighted.
                ProcessStartInfo info = new ProcessStartInfo("Explorer.exe");
                info.Arguments = "/e,/select," + filepath;
                Process.Start(info);

            }
            catch (Exception err2)
            {
                MessageBox.Show(err2.ToString());

            }
        }
        /// <summary>
        /// 删除的菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void deleteFile_Click(object sender, EventArgs e)
        {
            // Delete command: removes the row, together with the "dtime" separator directly above
            // it when there is one, from the screen, then deletes the message id from the local
            // SQLite store. This method sends nothing to the server, unlike Revoke_Click.
            try
            {
                StackPanel spp = null;
                string msgid = null;
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                if (target is TextBox)
                {
                    TextBox txt = (TextBox)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));//内容
                    msgid = txt.Tag.ToString();
                    if (txt.Parent is Border)
                    {
                        Border bd = (Border)txt.Parent;
                        if (bd.Parent is StackPanel)
                        {
                            spp = (StackPanel)bd.Parent;
                            if (spp.Tag.ToString() == "ft")
                            {
                                spp = (StackPanel)spp.Parent;
                            }
                            StackPanel pp = (StackPanel)spp.Parent;
                            int num = pp.Children.IndexOf(spp);
                            // The text branch looks up the neighbour in
                            // UserDefinition.WinTalk.messageinfo using the row's index in its own
                            // parent. With a separator at num - 1, RemoveAt(num - 1) runs twice:
                            // the first call removes the separator, the row shifts into num - 1,
                            // and the second removes it. Example: separator at 4 and row at 5 →
                            // RemoveAt(4), RemoveAt(4).
                            string prertime = ((StackPanel)UserDefinition.WinTalk.messageinfo.Children[num - 1]).Tag.ToString();
                            if (prertime =="dtime")
                            {
                                UserDefinition.WinTalk.messageinfo.Children.RemoveAt(num - 1);//将上一块的时间显示移除
                                UserDefinition.WinTalk.messageinfo.Children.RemoveAt(num - 1);
                            }
                            else
                            {
                                UserDefinition.WinTalk.messageinfo.Children.RemoveAt(num);
                            }
                        }
                    }

                }
                else if (target is Border)
                {
                    DependencyObject res = VisualTreeHelper.GetChild(target, 0);
                    if (res is Image)
                    {
                        Image img = res as Image;
                        msgid = ((Chat)img.Tag).msgid;
                        Border bd = (Border)img.Parent;
                       spp = (StackPanel)bd.Parent;
                        if (spp.Tag.ToString() == "fi")
                        {
                            spp = (StackPanel)spp.Parent;
                        }
                        StackPanel pp = (StackPanel)spp.Parent;
                        int num = pp.Children.IndexOf(spp);
                        // Image rows remove the separator by index before removing the row by
                        // reference, as in Revoke_Click.
                        if (((StackPanel)pp.Children[num-1]).Tag.ToString() == "dtime")
                        {
                            pp.Children.RemoveAt(num-1);
                        }
                        pp.Children.Remove(spp);

                    }
                    else
                    {
                        // A Border whose first visual child is not an Image is treated as a file
                        // Grid; its row is removed from messageinfo without looking for a
                        // separator.
                        Grid bb = (Grid)res;
                        msgid = bb.Tag.ToString();
                        Border bc = (Border)bb.Parent;
                        spp = (StackPanel)bc.Parent;
                        if(spp.Tag.ToString()=="ff")
                        {
                            spp = (StackPanel)spp.Parent;
                        }
                        UserDefinition.WinTalk.messageinfo.Children.Remove(spp);
                    }
                }
                else if (target is TextBlock)
                {
                    TextBlock txt = (TextBlock)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                    Grid bb = (Grid)txt.Parent;
                    Chat chat = (Chat)bb.Tag;
                    msgid = chat.msgid;
                    Border bc = (Border)bb.Parent;
                    spp = (StackPanel)bc.Parent;
                    // A received file Border ("File") sits inside the "ff" panel, so one more
                    // climb reaches the row; own file Borders are already direct children of the
                    // row.
                    if(bc.Name=="File")
                    {
                        spp = (StackPanel)spp.Parent;
                    }
                    StackPanel pp = (StackPanel)spp.Parent;
                    int num = pp.Children.IndexOf(spp);
                    if (((StackPanel)pp.Children[num - 1]).Tag.ToString() == "dtime")
                    {
                        pp.Children.RemoveAt(num-1);
                    }
                    pp.Children.Remove(spp);
                }
                // Runs after whichever branch matched, removing the message from the local SQLite
                // store by id.
                SmartCampusCommon.SQLiteConnect.DeleteMsg(msgid);
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
            }
        }

        /// <summary>
        /// 转发方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void forward_Click(object sender, EventArgs e)
        {
            // Forward command opening the ChooseFriends dialog. Text bubbles forward their whole
            // Text rather than the selection, images forward their source string plus the Chat,
            // and files, through the "〓" TextBlock, forward the Chat's local path under the
            // "Image" kind. A file with no local copy is not forwarded; a received file gives no
            // message, any other file does.
            try
            {
                UIElement target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));

                if (target is TextBox)
                {
                    TextBox txt = (TextBox)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                    ChooseFriends forwarfd = new ChooseFriends("Text", txt.Text);
                    forwarfd.ShowDialog();
                }
                else if (target is Border)
                {
                    DependencyObject res = VisualTreeHelper.GetChild(target, 0);
                    if (res is Image)
                    {
                        Image img = res as Image;

                        string imgsource = img.Source.ToString().Substring(8);
                        ChooseFriends forwarfd = new ChooseFriends("Image", img.Source.ToString(), (Chat)img.Tag);
                        forwarfd.ShowDialog();

                    }
                }
                else if (target is TextBlock)
                {
                    TextBlock txts = target as TextBlock;
                    Grid gd = (Grid)txts.Parent;
                    Chat chat = (Chat)gd.Tag;
                    Border bd = (Border)gd.Parent;
                    if (bd.Name == "File")
                    {
                        if (File.Exists(chat.info))
                        {
                            ChooseFriends forwarfd = new ChooseFriends("Image", chat.info);
                            forwarfd.ShowDialog();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (File.Exists(chat.info))
                        {
                            ChooseFriends forwarfd = new ChooseFriends("Image", chat.info);
                            forwarfd.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show("该文件已不存在。");
                            return;
                        }
                    }
                }
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
            }
        }
        /// <summary>
        /// 下载的菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Download_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handles the "下载"/"打开" link in a file Grid. With text "下载" it either reports an
            // existing download or starts one and relabels the card; with any other text it opens
            // the file with its associated program.
            string[] info_url = new string[2];
            TextBlock txt = sender as TextBlock;
            Grid gd = (Grid)txt.Parent;
            Chat chat = (Chat)gd.Tag;
            Border bd = (Border)gd.Parent;
            if (txt.Text == "下载")
            {
                // Already marked as downloaded: a message appears when the recorded path still
                // exists, and a recorded but missing file produces no response.
                if (chat.isdownload == "1")
                {
                    if (chat.info != "")
                    {
                        if (File.Exists(chat.info))
                        {
                            MessageBox.Show("该文件已存在。");
                        }
                    }
                }
                else
                {
                    if (chat.info_url != "")

                    {
                        info_type infos = PackReflectionEntity.Deserialize<info_type>(chat.info_url);
                        string fileName = LocalFileName(infos.name + "." + infos.ext);
                        // Children 4–7 mean different things per template. In friendFile ("File"):
                        // 4 hidden status, 5 visible status, 6 download link, 7 forward link. In
                        // selfFile: 4 status, 5 download link, 6 forward link, 7 "〓". The two
                        // branches below relabel accordingly, so the links read "打开" and "打开文件夹".
                        TextBlock txts = (TextBlock)(gd.Children[4]);
                        TextBlock txt2 = (TextBlock)(gd.Children[5]);
                        TextBlock txt3 = (TextBlock)(gd.Children[6]);
                        TextBlock txt4 = (TextBlock)(gd.Children[7]);
                        ProgressBar file = (ProgressBar)(gd.Children[0]);
                        // A missing url aborts with a message before any label changes.
                        if ((chat.isdownload == "1" && chat.info == "") || string.IsNullOrEmpty(infos.url))
                        {
                            MessageBox.Show("该文件已不存在。");
                            return;
                        }
                        if (bd.Name == "File")//判断是否为文件
                        {
                            txts.Text = "已下载";
                            txt2.Text = "已下载";
                            txt3.Text = "打开";
                            txt4.Text = "打开文件夹";
                            // Right margin 95 moves the open link left of the wider "打开文件夹" label,
                            // matching the downloaded layout the builders produce.
                            txt3.Margin= new Thickness(0, 0, 95, 0);
                        }
                        else
                        {
                            txts.Text = "已下载";
                            txt2.Text = "打开";
                            txt3.Text = "打开文件夹";
                            txt2.Margin = new Thickness(0, 0, 95, 0);
                        }

                        // Once the download has completed, the Chat in memory is marked downloaded
                        // only when the database update reports one row changed.
                        DownloadFile(infos.url, fileName, UserDefinition.FilePath, file, txts, () =>
                        {
                            if (SQLiteConnect.UpdataFileDownload(chat.msgid, UserDefinition.FilePath + "\\" + fileName) == 1)
                            {
                                ((Chat)(gd.Tag)).info = UserDefinition.FilePath + "\\" + fileName;
                                ((Chat)(gd.Tag)).isdownload = "1";

                                // In one-to-one chats the sender then gets a custom message of
                                // type UserDefinition.TYPE_DownLoad saying the file was received,
                                // sent with MultiSync off, and WinTalk._downloadnotify is set.
                                if (chat.session_type == "kNIMSessionTypeP2P")
                                {
                                    CustomMessageDate date = new CustomMessageDate();
                                    date.FileName = "对方已成功接收了你发送的文件 [" + infos.name + "." + infos.ext + " ]。";
                                    FileCustomMessage msg = new FileCustomMessage();
                                    msg.MessageType = NIMMessageType.kNIMMessageTypeCustom;
                                    msg.ReceiverID = chat.send_userid;
                                    msg.MultiSync = false;
                                    msg.SessionType = NIM.Session.NIMSessionType.kNIMSessionTypeP2P;
                                    msg.CustomContent.Type = UserDefinition.TYPE_DownLoad;
                                    msg.CustomContent.Data = date;
                                    TalkAPI.SendMessage(msg, null);
                                    UserDefinition.WinTalk._downloadnotify = true;
                                }
                            }
                        });
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // Open path: rows not named "File" open chat.info through the shell; received
                // "File" rows open FilePath\LocalFileName(name.ext) if it exists. A received row
                // with an empty info_url does nothing.
                if (bd.Name != "File")//判断是否为文件
                {
                    if (chat.info != "")
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(chat.info) { UseShellExecute = true });
                    }
                    else
                    {
                        MessageBox.Show("该文件已不存在。");
                    }
                }
                else
                {
                    if (chat.info_url != "")

                    {
                        info_type infos = PackReflectionEntity.Deserialize<info_type>(chat.info_url);
                        string fileName = LocalFileName(infos.name + "." + infos.ext);
                        if (!File.Exists(UserDefinition.FilePath + "\\" + fileName))
                        {
                            MessageBox.Show("该文件已不存在。");
                        }
                        else
                        {
                            Process.Start(new System.Diagnostics.ProcessStartInfo(UserDefinition.FilePath + "\\" + fileName) { UseShellExecute = true });
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 自己转发的菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void forward_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handles the second link of a file card: "转发" forwards the file, and any other text
            // (the "打开文件夹" state) opens Explorer with the local file selected.
            TextBlock txts = sender as TextBlock;
            Grid gd = (Grid)txts.Parent;
            Chat chat = (Chat)gd.Tag;
            if (txts.Text == "转发")
            {
                Border bd = (Border)gd.Parent;
               
                // For selfFile rows, border.Tag is a Chat; the file is the Chat's local path.
                string[] info_url = bd.Tag.ToString().Split('*');
                // Received files are looked up as FilePath\name from the "url*name" Tag, and
                // nothing happens when that file is absent. Other rows forward chat.info or report
                // it missing.
                if (bd.Name == "File")
                {
                    
                        if (File.Exists(UserDefinition.FilePath + "\\" + info_url[1]))
                        {
                            ChooseFriends forwarfd = new ChooseFriends("Image", UserDefinition.FilePath + "\\" + info_url[1]);
                            forwarfd.ShowDialog();
                        }
                }
                else
                {
                    if (File.Exists(chat.info))
                    {
                        ChooseFriends forwarfd = new ChooseFriends("Image", chat.info);
                        forwarfd.ShowDialog();
                    }
                    else
                    {
                        MessageBox.Show("该文件已不存在。");
                        return;
                    }
                }
            }
            else//打开文件所在文件夹
            {
                // An empty chat.info gives no response; a recorded path that no longer exists
                // gives a message.
                if (chat.info != "")
                {
                    if (File.Exists(chat.info))
                    {
                        ProcessStartInfo info = new ProcessStartInfo("Explorer.exe");
                        info.Arguments = "/e,/select," + chat.info;
                        Process.Start(info);
                    }
                    else
                    {
                        MessageBox.Show("该文件已不存在。");
                    }
                }
            }
        }

        /// <summary>
        /// 文件菜单调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void fun_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the file menu under the "〓" TextBlock; it is wired to MouseLeftButtonUp. Local
            // is set to the Border's Name ("File" or "selfFile") and _download to the Chat's
            // isdownload before rightButtonMenu reads them. Making this TextBlock the
            // PlacementTarget is why the file-menu handlers expect a TextBlock target and climb
            // TextBlock → Grid (Tag Chat) → Border.
            TextBlock txt = sender as TextBlock;
            Grid gd = (Grid)txt.Parent;
            Chat chat = (Chat)gd.Tag;
            _download = chat.isdownload;
            Border bd = (Border)gd.Parent;
            Local = bd.Name;
            ContextMenu rb = rightButtonMenu();
            rb.PlacementTarget = txt;
            rb.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            rb.IsOpen = true;
            rb.Tag = (Chat)(gd.Tag);
        }
        /// <summary>
        /// 朋友聊天界面左边文件消息模版
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel friendFile(string userid, Chat te)
        {
            // Builds a received file card: avatar, then a vertical panel tagged "ff" with the
            // sender name and a 220×90 Border named "File" around a three-row Grid holding a
            // progress bar, type icon, file name, size, status text and the "下载", "转发" and "〓"
            // links. The Border's Tag is "url*name" and the Grid's Tag the Chat; the handlers
            // depend on both and on the children's order.
            StackPanel spnl = null;
            try
            {
                // info_url is parsed first; if deserializing throws, spnl is still null and the
                // catch returns null.
                info_type infos = PackReflectionEntity.Deserialize<info_type>(te.info_url);
                Local = "File";
                spnl = new StackPanel();
                spnl.Tag = te.msgid;
                spnl.Margin = new Thickness(15, 5, 10, 5);
                spnl.Orientation = Orientation.Horizontal;

                Border headimage = new Border();
                headimage.CornerRadius = new CornerRadius(5);
                headimage.Background = UserDefinition.MainWindow.head.Background;
                    headimage.Width = 30;
                    headimage.Height = 30;
                    headimage.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                    headimage.VerticalAlignment = VerticalAlignment.Top;
                    headimage.Margin = new Thickness(0, 15, 0, 0);
                    headimage.Tag = userid;
                // This template gives the avatar the "@name" menu when the session is not a team
                // session, the reverse of the text and image templates.
                if (te.session_type != "kNIMSessionTypeTeam")
                {
                    headimage.ContextMenu = ImgrightButtonMenu(te.send_name);
                }
                // An empty sender id skips the user lookup and uses the default icon.
                if (!string.IsNullOrEmpty(te.send_userid))
                {
                    string[] user=CommonInfo.lookUserInfo(te.send_userid);
                    if (user!=null&&!string.IsNullOrEmpty(user[1]))
                    {
                        if (user[1].Length > 20 && user[1].Substring(0, 7) == "http://")
                        {
                            headimage.Background = new ImageBrush(new BitmapImage(new Uri(user[1])));
                        }
                        else
                        {
                            headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));

                        }
                    }
                    else
                    {
                        headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }
                }
                else
                {
                    headimage.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                }

                    spnl.Children.Add(headimage);

                StackPanel stlmsg = new StackPanel();
                stlmsg.Tag = "ff";
                stlmsg.Margin = new Thickness(10, 5, 10, 5);

                stlmsg.Orientation = Orientation.Vertical;
                TextBox name = new TextBox()
                {
                    Background = new SolidColorBrush(Colors.Transparent),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0),
                    FontSize = 13,
                    Foreground = new SolidColorBrush(Color.FromRgb(127, 127, 127)),
                    TextWrapping = TextWrapping.Wrap,
                    IsReadOnly = true,
                    Text = te.send_name
                };
                Border border = new Border();
                border.MouseLeftButtonDown += new MouseButtonEventHandler(openFile_MouseLeftButtonDown);
                border.Name = "File";
                border.MouseRightButtonDown += new MouseButtonEventHandler(AddTree_MouseRightButtonUp);
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                border.BorderThickness = new Thickness(5, 5, 5, 5);
                border.CornerRadius = new CornerRadius(5);
                border.Margin = new Thickness(0, 5, 0, 0);
                border.Width = 220;
                border.Height = 90;

                // Rows: 0 holds the icon and name, 1 the progress bar and size, 2 the status and
                // links. Columns: 50 px for the icon and status, the rest for the name, size and
                // links.
                Grid grid = new Grid();
                grid.Tag = te;
                grid.Background = new SolidColorBrush(Colors.White);
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                ColumnDefinition column1 = new ColumnDefinition();
                column1.Width = new GridLength(50, GridUnitType.Pixel);
                grid.ColumnDefinitions.Add(column1);
                ColumnDefinition column2 = new ColumnDefinition();
                grid.ColumnDefinitions.Add(column2);
                grid.Margin = new Thickness(1, 1, 1, 1);

                //创建ProgressBar对象并设置相关属性
                ProgressBar bar = new ProgressBar();
                bar.Background = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                bar.Margin = new Thickness(0, 2, 0, -3);
                bar.Height = 3;
                bar.BorderThickness = new Thickness(0);
                bar.VerticalAlignment = VerticalAlignment.Bottom;
                bar.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                bar.Style = (Style)UserDefinition.MainWindow.FindResource("SimpleProgressBar");

                // Child order matters: the handlers index Children directly (0 progress bar, 4 and
                // 5 status, 6 and 7 links), so inserting a child earlier shifts the indexes they
                // read.
                grid.Children.Add(bar);
                Grid.SetRow(bar, 1);
                Grid.SetColumn(bar, 0);
                Grid.SetColumnSpan(bar, 2);
                // Example: url "<url>" and name "a" with ext "pdf" give "<url>*a.pdf". The
                // handlers split on '*', taking piece 0 as the address and piece 1 as the file
                // name under UserDefinition.FilePath.
                border.Tag = infos.url + "*" + LocalFileName(infos.name + "." + infos.ext);

                Image image = new Image();
                image.HorizontalAlignment = HorizontalAlignment.Left;
                image.Margin = new Thickness(8, 8, 0, 0);
                image.Width = 30;
                image.Height = 30;
                grid.Children.Add(image);
                Grid.SetRow(image, 0);
                Grid.SetRowSpan(image, 2);

                //创建文件情况描述
                TextBox dir = new TextBox();
                dir.Margin = new Thickness(0, 10, 5, 0);
                dir.IsReadOnly = true;
                dir.VerticalAlignment = VerticalAlignment.Bottom;
                dir.BorderThickness = new Thickness(0);
                //创建文件大小描述
                TextBlock size = new TextBlock();
                size.VerticalAlignment = VerticalAlignment.Center;
                size.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                TextBlock input = new TextBlock();
                input.VerticalAlignment = VerticalAlignment.Center;
                input.HorizontalAlignment = HorizontalAlignment.Right;
                input.Margin = new Thickness(0, 0, 10, 0);

                // Either branch ends by showing the icon CommonInfo.FileTypeImage gives for the
                // extension.
                if (te.info != "" && te.info != null)
                {
                    image.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(infos.ext), UriKind.Absolute));
                }
                else
                {
                    image.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/FileType/FolderType.png", UriKind.Absolute));

                    image.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(infos.ext), UriKind.Absolute));

                }
                dir.Text = infos.name + "." + infos.ext;
                // input is hidden; its text is a status that the download handlers overwrite. The
                // visible status is inputs, in row 2, column 0.
                input.Text = te.isdownload == "1" ? "已下载" : "未下载";
                size.Text = CommonInfo.FileSizeUnit("0",Convert.ToDouble(infos.size));
                input.Visibility = Visibility.Hidden;

                grid.Children.Add(dir);
                Grid.SetRow(dir, 0);
                Grid.SetColumn(dir, 1);

                grid.Children.Add(size);
                Grid.SetRow(size, 1);
                Grid.SetColumn(size, 1);
                grid.Children.Add(input);
                Grid.SetRow(input, 1);
                Grid.SetColumn(input, 1);


                TextBlock inputs=new TextBlock();
                inputs.Text = te.isdownload == "1"?"已下载":"未下载";
                inputs.VerticalAlignment = VerticalAlignment.Center;
                inputs.Margin = new Thickness(6,0,0,0);
                inputs.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                inputs.HorizontalAlignment = HorizontalAlignment.Left;


                //下载菜单
                TextBlock downclick = new TextBlock();
                downclick.Text = "下载";
                downclick.VerticalAlignment = VerticalAlignment.Center;
                downclick.Margin = new Thickness(0, 0, 65, 0);
                downclick.MouseLeftButtonDown += new MouseButtonEventHandler(Download_MouseLeftButtonDown);
                downclick.HorizontalAlignment = HorizontalAlignment.Right;
                downclick.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                TextBlock transpond = new TextBlock();
                transpond.Text = "转发";
                transpond.VerticalAlignment = VerticalAlignment.Center;
                transpond.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                transpond.Margin = new Thickness(0, 0, 30, 0);
                transpond.HorizontalAlignment = HorizontalAlignment.Right;
                transpond.MouseLeftButtonDown += new MouseButtonEventHandler(forward_MouseLeftButtonDown);

                TextBlock fun = new TextBlock();
                fun.Text = "〓";
                fun.Tag = te;
                // The menu opens on mouse-up through fun_MouseLeftButtonDown, and this TextBlock's
                // Tag holds the Chat that SaveImage_Click reads.
                fun.MouseLeftButtonUp += new MouseButtonEventHandler(fun_MouseLeftButtonDown);
                fun.VerticalAlignment = VerticalAlignment.Center;
                fun.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                fun.HorizontalAlignment = HorizontalAlignment.Right;
                fun.Margin = new Thickness(0, 0, 5, 0);

                // Already downloaded: the links read "打开" and "打开文件夹", and the open link moves to
                // right margin 95 to clear its longer neighbour. Download_MouseLeftButtonDown and
                // forward_MouseLeftButtonDown choose their action by this text.
                if (te.isdownload == "1")
                {
                    downclick.Text = "打开";
                    transpond.Text = "打开文件夹";
                    downclick.Margin = new Thickness(0, 0, 95, 0);
                }
                grid.Children.Add(inputs);
                Grid.SetRow(inputs, 2);
                Grid.SetColumn(inputs, 0);
                grid.Children.Add(downclick);
                Grid.SetRow(downclick, 2);
                Grid.SetColumn(downclick, 1);
                grid.Children.Add(transpond);
                Grid.SetRow(transpond, 2);
                Grid.SetColumn(transpond, 1);
                grid.Children.Add(fun);
                Grid.SetRow(fun, 2);
                Grid.SetColumn(fun, 1);


                border.Child = grid;
                    stlmsg.Children.Add(name);
                    stlmsg.Children.Add(border);

                    spnl.Children.Add(stlmsg);
            

                return spnl;
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
                return spnl;
            }
        }

        /// <summary>
        /// 朋友聊天界面右边通用文本消息模版
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel selfText(string userid, Chat te)
        {
            StackPanel spnl = null;
            try
            {
                Revoke = SmartCampusTool.DateTimeConvert.FromTimetag(te.infotime, true);

                // Own text rows get copy, forward, recall and delete from rightButtonMenu.
                Local = "selfText";
                string textstr = te.info;
                // Removes one trailing "\r\n" from texts longer than two characters: "ok\r\n" →
                // "ok". A text of exactly "\r\n" is left as it is, and a null info throws, so null
                // is returned.
                if (textstr.Length > 2)
                {
                    if (textstr.Substring(textstr.Length - 2) == "\r\n")
                    {
                        textstr = textstr.Substring(0, textstr.Length - 2);
                    }
                }
                else
                {
                    int lastNum = textstr.LastIndexOf("\r\n");

                }

                spnl = new StackPanel();
                spnl.Tag = te.msgid;

                    spnl.HorizontalAlignment = HorizontalAlignment.Right;
                spnl.Margin = new Thickness(0, 5, 15, 5);
                spnl.Orientation = Orientation.Horizontal;

                // Right-aligned own row: bubble Border, then avatar, with no name panel, so the
                // bubble is a direct child of the row and recall and delete find the row one level
                // up from the Border.
                Border border = new Border();
                border.Tag = te;
                    border.BorderBrush = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                    border.BorderThickness = new Thickness(5, 5, 5, 5);
                    border.CornerRadius = new CornerRadius(2);
                    border.Background = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                    border.Margin = new Thickness(0, 0, 10, 0);
                    TextBox textbox = new TextBox();

                    textbox.MouseRightButtonUp += new MouseButtonEventHandler(AddTree_MouseRightButtonUp);

                    textbox.ContextMenu = rightButtonMenu();//新添加的鼠标右键
                    textbox.MaxWidth = 450;
                    textbox.VerticalAlignment = VerticalAlignment.Center;
                    textbox.Background = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                    textbox.Foreground = new SolidColorBrush(Colors.White);
                    textbox.BorderThickness = new Thickness(0);
                    textbox.Margin = new Thickness(-1, -1, -1, -1);
                    textbox.FontSize = 15;
                    textbox.TextWrapping = TextWrapping.Wrap;
                    textbox.IsReadOnly = true;
                    textbox.Text = textstr;
                    // The TextBox's Tag is the message id that Revoke_Click and deleteFile_Click
                    // send to TalkAPI and SQLite.
                    textbox.Tag = te.msgid;

                    Border headdd = new Border();
                    headdd.CornerRadius = new CornerRadius(5);
                    headdd.Background = UserDefinition.MainWindow.head.Background;
                    headdd.Width = 30;
                    headdd.Height = 30;
                    headdd.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                    headdd.VerticalAlignment = VerticalAlignment.Top;
                    // The own avatar keeps the main window's avatar brush and is tagged with
                    // UserLogin.nameid; no user lookup happens.
                    headdd.Tag = UserLogin.nameid;

                    border.Child = textbox;
                    spnl.Children.Add(border);
                    spnl.Children.Add(headdd);
                return spnl;
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
                return spnl;
            }
        }

        /// <summary>
        /// 朋友聊天界面右边图像消息模版
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel selfImage(string userid, Chat te)
        {
            // Builds an own image row: a Border named "selfImage" carrying the context menu around
            // an Image tagged with the Chat, followed by the avatar. The source is te.info if that
            // file exists, else info_url's url if that names an existing file, else the packaged
            // error GIF; sizing follows the same four-step rule as friendImage.
            StackPanel spnl = null;
            try
            {
                // Set before rightButtonMenu below, giving copy, forward, save-as, recall and
                // delete.
                Local = "selfImage";
                Revoke = SmartCampusTool.DateTimeConvert.FromTimetag(te.infotime, true);
                spnl = new StackPanel();
                spnl.Tag = te.msgid;

                spnl.Margin = new Thickness(0, 5, 15, 5);
                spnl.Orientation = Orientation.Horizontal;
                spnl.HorizontalAlignment = HorizontalAlignment.Right;

                Border border = new Border();
                // openFolder_Click reads this name and, for it, takes the picture path from the
                // Image's Chat.
                border.Name = "selfImage";
                // Right-button down on the Border runs AddTree_MouseRightButtonUp, which acts on
                // TextBoxes alone and so does nothing here.
                border.MouseRightButtonDown += new MouseButtonEventHandler(AddTree_MouseRightButtonUp);
                border.ContextMenu = rightButtonMenu();//新添加的鼠标右键
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                border.BorderThickness = new Thickness(3, 3, 3, 3);
                border.CornerRadius = new CornerRadius(5);
                border.Margin = new Thickness(0, 0, 10, 0);
                Image image = new Image();
                    image.Tag = te;
                    image.MouseLeftButtonDown += new MouseButtonEventHandler(image_MouseLeftButtonDown);
                    image.VerticalAlignment = VerticalAlignment.Center;
                    if (File.Exists(te.info))
                    {
                        image.Source = new BitmapImage(new Uri(te.info, UriKind.Absolute));
                        System.Drawing.Image img = System.Drawing.Image.FromFile(te.info);
                        if (img.Width < 100 || img.Height < 100)
                        {
                            border.Width = img.Width;
                            border.Height = img.Height;
                        }
                        else if (img.Width < 300 && img.Height < 200 && img.Width >= 100 && img.Height >= 100)
                        {
                            border.Width = img.Width * 0.3;
                            border.Height = img.Height * 0.3;
                        }
                        else if (img.Width < 1000 && img.Height < 1000 && img.Height >= 200 && img.Width >= 200)
                        {
                            border.Width = img.Width * 0.2;
                            border.Height = img.Height * 0.2;
                        }
                        else if (img.Width >= 1000 || img.Height >= 1000)
                        {
                            border.Width = img.Width * 0.15;
                            border.Height = img.Height * 0.15;
                        }

                    }
                    else
                    {
                    if (te.info_url != "" && te.info_url != null)
                    {
                        info_Image infValue = PackReflectionEntity.Deserialize<info_Image>(te.info_url);
                        // The url from info_url is tested with File.Exists, so it is displayed
                        // only when it is a path to an existing local file; anything else falls to
                        // the error GIF.
                        if (File.Exists(infValue.url))
                        {
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/ImageError.gif", UriKind.Absolute));
                            image.Source = new BitmapImage(new Uri(infValue.url, UriKind.Absolute));
                            int height = Convert.ToInt32(infValue.height);
                            int width = Convert.ToInt32(infValue.width);
                            if (width < 100 || height < 100)
                            {
                                border.Width = width;
                                border.Height = height;
                            }
                            else if (width < 300 && height < 200 && width >= 100 && height >= 100)
                            {
                                border.Width = width * 0.3;
                                border.Height = height * 0.3;
                            }
                            else if (width < 1000 && height < 1000 && height >= 200 && width >= 200)
                            {
                                border.Width = width * 0.2;
                                border.Height = height * 0.2;
                            }
                            else if (width >= 1000 || height >= 1000)
                            {
                                border.Width = width * 0.15;
                                border.Height = height * 0.15;
                            }
                        }
                        else
                        {

                            image.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/ImageError.gif", UriKind.Absolute));
                        }
                    }
                    else
                    {
                        image.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/ImageError.gif", UriKind.Absolute));
                    }
                    }

                    border.Child = image;
                    
                    Border head = new Border();

                    head.CornerRadius = new CornerRadius(5);
                    head.Background = UserDefinition.MainWindow.head.Background;
                    head.Width = 30;
                    head.Height = 30;
                    head.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                    head.VerticalAlignment = VerticalAlignment.Top;
                    head.Tag = UserLogin.nameid;

                    spnl.Children.Add(border);
                    spnl.Children.Add(head);
                return spnl;

            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
                return spnl;
            }
        }

        /// <summary>
        /// 朋友聊天界面右边文件消息模版
        /// </summary>
        /// <param name="isyun"></param>
        /// <param name="userid"></param>
        /// <param name="te"></param>
        /// <returns></returns>
        public static StackPanel selfFile(bool isyun, string userid, Chat te)
        {
            // Builds an own file card: a 220×90 Border named "selfFile" around a three-row Grid
            // with progress bar, icon, name, size, status and the "下载", "转发" and "〓" links,
            // followed by the avatar. Grid and Border both end up tagged with the Chat;
            // Download_MouseLeftButtonDown relies on the children order bar, icon, name, size,
            // status, download link, forward link, "〓".
            StackPanel spnl = null;
            try
            {
                Revoke = SmartCampusTool.DateTimeConvert.FromTimetag(te.infotime, true);
                // No menu is built in this method; fun_MouseLeftButtonDown sets Local from the
                // Border's Name when the "〓" link is clicked.
                Local = "selfFile";
                info_type infos = PackReflectionEntity.Deserialize<info_type>(te.info_url);
                spnl = new StackPanel();
                spnl.Tag = te.msgid;
                spnl.Margin = new Thickness(0, 5, 15, 5);
                spnl.Orientation = Orientation.Horizontal;
                spnl.HorizontalAlignment = HorizontalAlignment.Right;

                Border border = new Border();
                border.MouseLeftButtonDown += new MouseButtonEventHandler(openFile_MouseLeftButtonDown);
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                border.BorderThickness = new Thickness(3, 3, 3, 3);
                border.CornerRadius = new CornerRadius(5);
                border.Margin = new Thickness(0, 0, 10, 0);
                border.Width = 220;
                border.Height = 90;
                    border.Name = "selfFile";
                    border.Tag = te.info;

                    Grid grid = new Grid();
                grid.Tag = te;
                grid.Background = new SolidColorBrush(Colors.White);
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                ColumnDefinition column1 = new ColumnDefinition();
                column1.Width = new GridLength(50, GridUnitType.Pixel);
                grid.ColumnDefinitions.Add(column1);
                ColumnDefinition column2 = new ColumnDefinition();
                grid.ColumnDefinitions.Add(column2);
                grid.Margin = new Thickness(1, 1, 1, 1);

                //创建ProgressBar对象并设置相关属性
                ProgressBar bar = new ProgressBar();
                bar.BorderThickness = new Thickness(0,0,0,0);
                bar.Background = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                bar.Margin = new Thickness(0, 2, 0, -3);
                bar.VerticalAlignment = VerticalAlignment.Bottom;
                bar.Height = 3;
                grid.Children.Add(bar);
                Grid.SetRow(bar, 1);
                Grid.SetColumn(bar, 0);
                Grid.SetColumnSpan(bar, 2);

                Image image = new Image();
                image.HorizontalAlignment = HorizontalAlignment.Left;
                image.Margin = new Thickness(8, 8, 0, 0);
                image.Width = 30;
                image.Height = 30;
                if (te.info!=null&&te.info != "")
                {
                    // The icon comes from the extension after the last '.' of the local path, for
                    // example "C:\docs\plan.docx" → "docx"; with no local path, isyun is set and
                    // infos.ext is used.
                    image.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(te.info.Substring(te.info.LastIndexOf(".")+1)), UriKind.Absolute));
                }
                else
                {
                    isyun = true;
                    image.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(infos.ext), UriKind.Absolute));
                }
                grid.Children.Add(image);
                Grid.SetRow(image, 0);
                Grid.SetRowSpan(image, 2);

                //创建文件情况描述
                TextBox dir = new TextBox();
                dir.IsReadOnly = true;
                dir.VerticalAlignment = VerticalAlignment.Bottom;
                dir.BorderThickness = new Thickness(0);
                dir.Margin = new Thickness(0, 10, 5, 0);
                //创建文件大小描述
                TextBlock size = new TextBlock();
                size.VerticalAlignment = VerticalAlignment.Center;
                if (!isyun)
                {
                    dir.Text = infos.name+"."+infos.ext;
                    border.Tag =te;
                }
                else
                {
                    dir.Text = infos.name + "." + infos.ext;
                    border.Tag = te;
                }
                grid.Children.Add(dir);
                size.Text = CommonInfo.FileSizeUnit("0",Convert.ToDouble(infos.size));

                Grid.SetRow(dir, 0);
                Grid.SetColumn(dir, 1);

                grid.Children.Add(size);
                Grid.SetRow(size, 1);
                Grid.SetColumn(size, 1);
                border.Child = grid;


                TextBlock inputs = new TextBlock();
                // isdownload "1" shows "已发送"; any other value shows "未下载".
                inputs.Text = te.isdownload == "1" ? "已发送" : "未下载";
                inputs.VerticalAlignment = VerticalAlignment.Center;
                inputs.Margin = new Thickness(6, 0, 0, 0);
                inputs.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                inputs.HorizontalAlignment = HorizontalAlignment.Left;
                //下载菜单
                TextBlock downclick = new TextBlock();
                downclick.Text = "下载";
                downclick.VerticalAlignment = VerticalAlignment.Center;
                downclick.Margin = new Thickness(0, 0, 65, 0);
                downclick.MouseLeftButtonDown += new MouseButtonEventHandler(Download_MouseLeftButtonDown);
                downclick.HorizontalAlignment = HorizontalAlignment.Right;
                downclick.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                TextBlock transpond = new TextBlock();
                transpond.Text = "转发";
                transpond.VerticalAlignment = VerticalAlignment.Center;
                transpond.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                transpond.Margin = new Thickness(0, 0, 30, 0);
                transpond.HorizontalAlignment = HorizontalAlignment.Right;
                transpond.MouseLeftButtonDown += new MouseButtonEventHandler(forward_MouseLeftButtonDown);

                TextBlock fun = new TextBlock();
                fun.Text = "〓";
                fun.Tag = te;
                fun.MouseLeftButtonUp += new MouseButtonEventHandler(fun_MouseLeftButtonDown);
                fun.VerticalAlignment = VerticalAlignment.Center;
                fun.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
                fun.HorizontalAlignment = HorizontalAlignment.Right;
                fun.Margin = new Thickness(0, 0, 5, 0);

                // As in friendFile, a downloaded file shows "打开" and "打开文件夹", with the open link
                // moved to right margin 95.
                if (te.isdownload == "1")
                {
                    downclick.Text = "打开";
                    transpond.Text = "打开文件夹";
                    downclick.Margin = new Thickness(0, 0, 95, 0);
                }
                grid.Children.Add(inputs);
                Grid.SetRow(inputs, 2);
                Grid.SetColumn(inputs, 0);
                grid.Children.Add(downclick);
                Grid.SetRow(downclick, 2);
                Grid.SetColumn(downclick, 1);
                grid.Children.Add(transpond);
                Grid.SetRow(transpond, 2);
                Grid.SetColumn(transpond, 1);
                grid.Children.Add(fun);
                Grid.SetRow(fun, 2);
                Grid.SetColumn(fun, 1);

                Border head = new Border();

                head.CornerRadius = new CornerRadius(5);
                head.Background = UserDefinition.MainWindow.head.Background;
                head.Width = 30;
                head.Height = 30;
                head.MouseLeftButtonDown += new MouseButtonEventHandler(headimage_MouseLeftButtonDown);
                head.VerticalAlignment = VerticalAlignment.Top;
                head.Tag = UserLogin.nameid;

                spnl.Children.Add(border);
                spnl.Children.Add(head);

                return spnl;
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
                return spnl;
            }
        }
        /// <summary>
        /// 普通时间
        /// </summary>
        /// <param name="useid"></param>
        /// <param name="content"></param>
        public static void messageTimr(string useid, string content)
        {
            // Appends a centred marker row straight to UserDefinition.WinTalk.messageinfo. Text
            // from the last "\r\n" on is cut, and an empty result adds nothing. "查看更多" becomes a
            // clickable grey marker (Border named "QueryMsg", Tag the session id) for
            // QueryMsg_MouseLeftButtonDown; other text ending in "群聊" stays a grey box; everything
            // else is a transparent time label whose row is tagged "dtime".
            StackPanel spnl = null;
            try
            {

                // Example: "12:30\r\n" → "12:30"; with several line breaks, everything from the
                // last one on is dropped.
                int lastNum = content.LastIndexOf("\r\n");
                if (lastNum > -1)
                {
                    content = content.Substring(0, lastNum);
                }
                spnl = new StackPanel();
                spnl.HorizontalAlignment = HorizontalAlignment.Center;
                spnl.Margin = new Thickness(3, 3, 3, 1);
                spnl.Orientation = Orientation.Horizontal;

                Border border = new Border();
                border.MouseLeftButtonDown += new MouseButtonEventHandler(QueryMsg_MouseLeftButtonDown);
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                border.BorderThickness = new Thickness(4, 4, 3, 3);
                border.CornerRadius = new CornerRadius(3);
                TextBlock textBlock = new TextBlock();
                textBlock.Margin = new Thickness(-1, -1, -1, -1);
                textBlock.MaxWidth = 450;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.Background = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                textBlock.FontSize = 12;
                textBlock.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                textBlock.TextWrapping = TextWrapping.Wrap;
                if (content == "")
                {
                    return;
                }
                switch (content)
                {
                    case "查看更多":
                        textBlock.Text = content;
                        border.Tag = useid;
                        border.Name = "QueryMsg";
                        break;
                    default:
                        // Recall and delete treat rows tagged "dtime" as a message's separator, so
                        // notices ending in "群聊" are not removed along with a neighbouring
                        // message. Text shorter than two characters makes Substring throw, which
                        // the catch reports.
                        if (content.Substring(content.Length - 2, 2) != "群聊")
                        {
                            spnl.Tag = "dtime";
                            textBlock.Background = new SolidColorBrush(Colors.Transparent);
                            border.BorderBrush = new SolidColorBrush(Colors.Transparent);
                        }
                        textBlock.Text = content;
                        break;
                }



                border.Child = textBlock;
                spnl.Children.Add(border);
                UserDefinition.WinTalk.messageinfo.Children.Add(spnl);


            }
            catch (Exception et)
            {
                 System.Windows.MessageBox.Show(et.ToString());
               
            }
        }
        /// <summary>
        /// 查询更多的方法实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void QueryMsg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Loads history when a "查看更多" marker is clicked: up to 50 messages are fetched online
            // for the Border's Tag id, and the panel that holds the marker row is then cleared and
            // refilled on the UI thread.
            try
            {
                NIMSessionType nimses = NIMSessionType.kNIMSessionTypeP2P;//接受者的类型
                StackPanel spnl = null;
                Border border = sender as Border;
                if (border.Name == "QueryMsg")
                {
                    // The session type is chosen by length: a Tag as long as UserLogin.nameid is
                    // treated as a one-to-one chat, any other length as a team. Example: own id of
                    // 11 characters and a Tag of 11 → P2P; a Tag of 9 → team.
                    if (border.Tag.ToString().Length != UserLogin.nameid.Length)//判断是否为id
                    {
                        nimses = NIMSessionType.kNIMSessionTypeTeam;
                    }
                    // Two parents up: Border → marker row → the container that is cleared and
                    // rebuilt, which also removes the marker itself.
                    spnl = (StackPanel)border.Parent;
                    spnl = (StackPanel)spnl.Parent;
                    NIM.Messagelog.MessagelogAPI.QueryMsglogOnline(border.Tag.ToString(), nimses, 50, 0, 0, 0, false, false, (ResponseCode code, string accountId, NIM.Session.NIMSessionType sType, NIM.Messagelog.MsglogQueryResult result) =>
                    {
                        // The query result arrives in a callback, so the panel work is posted back
                        // to the UI thread with Dispatcher.BeginInvoke.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            try
                            {
                                spnl.Children.Clear();
                                // Each entry is turned into a Chat, and its row and then its
                                // timestamp separator are both inserted at index 0, so the entry
                                // processed last ends up at the top. Final order: "查看更多", then the
                                // separator and row of the last entry, down to the separator and
                                // row of the first entry.
                                for (int i = 0; i < result.Count; i++)
                                {
                                    Chat chat;
                                    chat = new Chat();
                                    chat.send_userid = result.MsglogCollection[i].SenderID;//发言者ID                                         
                                    // Messages whose sender is the logged-in user are built as own
                                    // rows on the right; everyone else's become received rows.
                                    if (chat.send_userid == UserLogin.nameid)
                                    {
                                        chat.sendorreceive = "send";
                                        chat.receive_name = UserLogin.name;//接收人为接受者
                                    }
                                    else
                                    {
                                        chat.sendorreceive = "receive";
                                    }
                                    chat.send_name = result.MsglogCollection[i].SenderNickname;//发言者姓名
                                    chat.infotype = result.MsglogCollection[i].MessageType.ToString();
                                    chat.infotime = Convert.ToInt64(result.MsglogCollection[i].TimeStamp);//时间戳
                                    chat.msgid = result.MsglogCollection[i].ResourceId;

                                    chat.receive_userid = result.MsglogCollection[i].ReceiverID;
                                    chat.session_type = result.MsglogCollection[i].SessionType.ToString();

                                   
                                    if (result.MsglogCollection[i] is NIMTextMessage)
                                    {
                                        NIMTextMessage TMsg = result.MsglogCollection[i] as NIMTextMessage;
                                        chat.info = TMsg.TextContent;//消息主体
                                    }
                                    else if (result.MsglogCollection[i] is NIMImageMessage)
                                    {
                                        NIMImageMessage Imsg = result.MsglogCollection[i] as NIMImageMessage;


                                        // Image metadata is packed into the JSON that friendImage
                                        // and selfImage read from info_url; each value is a
                                        // string, for example width "800", and "yun" is "false".
                                        Dictionary<string, string> infoStr = new Dictionary<string, string>();
                                        infoStr.Add("name", Imsg.ImageAttachment.DisplayName);
                                        infoStr.Add("ext", Imsg.ImageAttachment.FileExtension);
                                        infoStr.Add("size", Imsg.ImageAttachment.Size.ToString());
                                        infoStr.Add("url", Imsg.ImageAttachment.RemoteUrl);
                                        infoStr.Add("height", Imsg.ImageAttachment.Height.ToString());
                                        infoStr.Add("width", Imsg.ImageAttachment.Width.ToString());
                                        infoStr.Add("yun", "false");
                                        string str = SmartCampusTool.PackReflectionEntity.DictionaryJson(infoStr);

                                        chat.info_url = str;//图片的网络地址

                                    }
                                    else if (result.MsglogCollection[i] is NIMFileMessage)
                                    {
                                        NIMFileMessage filemsg = result.MsglogCollection[i] as NIMFileMessage;
                                        Dictionary<string, string> infoStr = new Dictionary<string, string>();
                                        infoStr.Add("name", filemsg.FileAttachment.DisplayName);
                                        infoStr.Add("ext", filemsg.FileAttachment.FileExtension);
                                        // File size is stored in kilobytes with two decimals: 2048
                                        // bytes → "2.00", 1536 bytes → "1.50".
                                        infoStr.Add("size", Convert.ToDouble(filemsg.FileAttachment.Size / 1024.0).ToString("F2"));
                                        infoStr.Add("url", filemsg.FileAttachment.RemoteUrl);
                                        infoStr.Add("yun", "false");
                                        string str = SmartCampusTool.PackReflectionEntity.DictionaryJson(infoStr);
                                        chat.info_url = str;
                                    }
                                    else if (result.MsglogCollection[i] is NIMTeamNotificationMessage)
                                    {
                                        NIMTeamNotificationMessage teammsg = result.MsglogCollection[i] as NIMTeamNotificationMessage;
                                        // Team notifications become a sentence of quoted ids:
                                        // sender a inviting b and c gives "a"邀请"b""c"加入群聊, which
                                        // ends in "群聊" and so keeps a grey box in searchMsg.
                                        chat.info = '\"' + result.MsglogCollection[i].SenderID + "\"邀请";
                                        for (int j = 0; j < teammsg.NotifyMsgData.Data.IdCollection.Count; j++)
                                        {
                                            chat.info = chat.info + '\"' + teammsg.NotifyMsgData.Data.IdCollection[j] + '\"';
                                        }
                                        chat.info += "加入群聊";
                                    }
                                    else
                                    {
                                        // An unhandled message type is skipped.
                                        continue;
                                    }

                                    // Received notifications go through searchMsg as plain marker
                                    // rows. Own messages of the notification type have no case
                                    // below, so only their timestamp separator is inserted.
                                    if (chat.sendorreceive == "receive")
                                    {
                                        switch (chat.infotype)
                                        {
                                            case "kNIMMessageTypeText":
                                                spnl.Children.Insert(0, friendText(chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeImage":
                                                spnl.Children.Insert(0, friendImage(chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeFile":
                                                spnl.Children.Insert(0, friendFile(chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeCustom":
                                                // Inside the switch, continue moves on to the next
                                                // log entry, so neither a row nor a separator is
                                                // inserted for this one.
                                                if (chat.info_url == null) continue;
                                                spnl.Children.Insert(0, friendFile(chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeNotification":
                                                spnl.Children.Insert(0, searchMsg(chat.send_userid, chat.info));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        StackPanel stl = new StackPanel();
                                        switch (chat.infotype)
                                        {
                                            case "kNIMMessageTypeText":
                                                spnl.Children.Insert(0, selfText(chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeImage":
                                                spnl.Children.Insert(0, selfImage(chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeFile":
                                                if (chat.info_url == null) continue;
                                                spnl.Children.Insert(0, selfFile(false, chat.send_userid, chat));
                                                break;
                                            case "kNIMMessageTypeCustom":

                                                spnl.Children.Insert(0, selfFile(false, chat.send_userid, chat));
                                                break;
                                        }

                                    }
                                    // The separator shows the short date plus the long time from
                                    // FromTimetag and, as it does not end in "群聊", searchMsg tags
                                    // it "dtime".
                                    spnl.Children.Insert(0, searchMsg(chat.send_userid, SmartCampusTool.DateTimeConvert.FromTimetag(chat.infotime, true).ToShortDateString()+ " "+ SmartCampusTool.DateTimeConvert.FromTimetag(chat.infotime, true).ToLongTimeString()));

                                }
                                // A fresh marker with the same id goes back on top so the history
                                // can be loaded again.
                                spnl.Children.Insert(0, searchMsg(border.Tag.ToString(), "查看更多"));
                            }
                            catch (Exception wr)
                            {
                                MessageBox.Show(wr.Message+System.Environment.NewLine+wr.StackTrace);
                            }
                            
                        }));
                    });
                }
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
            }
        }



        /// <summary>
        /// 查询更多的实现（查询更多可重新写一个方法）
        /// </summary>
        /// <param name="useid"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static StackPanel searchMsg(string useid, string content)
        {
            // Same marker rules as messageTimr, but the row is returned for the caller to insert
            // instead of being appended to messageinfo. On failure, such as null content or
            // content shorter than two characters, the error is shown and null is returned.
            StackPanel spnl = null;
            try
            {
                int lastNum = content.LastIndexOf("\r\n");
                if (lastNum > -1)
                {
                    content = content.Substring(0, lastNum);
                }
                spnl = new StackPanel();
                spnl.HorizontalAlignment = HorizontalAlignment.Center;
                spnl.Margin = new Thickness(3, 3, 3, 1);
                spnl.Orientation = Orientation.Horizontal;

                Border border = new Border();
                border.MouseLeftButtonDown += new MouseButtonEventHandler(QueryMsg_MouseLeftButtonDown);
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                border.BorderThickness = new Thickness(4, 4, 3, 3);
                border.CornerRadius = new CornerRadius(3);
                TextBlock textBlock = new TextBlock();
                textBlock.Margin = new Thickness(-1, -1, -1, -1);
                textBlock.MaxWidth = 450;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.Background = new SolidColorBrush(Color.FromRgb(212, 217, 223));
                textBlock.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                textBlock.FontSize = 12;
                textBlock.TextWrapping = TextWrapping.Wrap;
                if(content=="查看更多")
                {
                    textBlock.Text = content;
                    border.Tag = useid;
                    border.Name = "QueryMsg";
                }
                else
                {
                    if(content.Substring(content.Length-2,2)!="群聊")
                    {
                        spnl.Tag = "dtime";
                        textBlock.Background = new SolidColorBrush(Colors.Transparent);
                        border.BorderBrush = new SolidColorBrush(Colors.Transparent);
                    }
                    textBlock.Text = content;
                }

                border.Child = textBlock;
                spnl.Children.Add(border);
                return spnl;
            }
            catch (Exception et)
            {
                System.Windows.MessageBox.Show(et.ToString());
                return null;
            }
        }
    }

}
