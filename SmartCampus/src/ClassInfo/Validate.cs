/*
 * Checks the login form and builds chat-message entries for the WeChat window. LandVal checks the
 * Login window's account and password boxes in a fixed order. It writes the first failing prompt
 * into UserCue, makes border1 visible and returns false, and returns true only when every check
 * passes. Each appendcue method builds a Grid with the sender and the current local time in row 0
 * and the content below it. It then adds the Grid to the window's messageinfo panel, so entries
 * appear in call order. appendcuefile also stores the file name and URL in static fields shared by
 * every call.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.IO;

namespace SmartCampus.ClassInfo
{
    class Validate
    {
        /// <summary>
        /// Order matters: the emptiness checks come before the length checks, so an empty form
        /// reports missing input rather than a short account.
        /// </summary>
        public static bool LandVal(Login Winlogin)
        {
            // Comparing with "" treats whitespace-only input as filled; only the account is
            // trimmed, and only in the length check below.
            if (Winlogin.txtUserID.Text == "" && Winlogin.txtPWD.Password == "")
            {
                Winlogin.border1.Visibility = Visibility.Visible;
                Winlogin.UserCue.Text = " 请输入帐号密码后再登陆！";
                return false;
            }
            else if (Winlogin.txtUserID.Text == "" && Winlogin.txtPWD.Password != "")
            {
                Winlogin.border1.Visibility = Visibility.Visible;
                Winlogin.UserCue.Text = " 请输入帐号后再登陆！";
                return false;
            }
            else if (Winlogin.txtUserID.Text != "" && Winlogin.txtPWD.Password == "")
            {
                // Focus moves to the password box only in the branches where the password is the
                // problem.
                Winlogin.border1.Visibility = Visibility.Visible;
                Winlogin.UserCue.Text = " 请输入密码后再登陆！";
                Winlogin.txtPWD.Focus();
                return false;
            }
            else if (Winlogin.txtUserID.Text.Trim().Length < 5)
            {
                // The account is trimmed first, so "  abcd  " counts as 4 characters and is
                // rejected.
                Winlogin.border1.Visibility = Visibility.Visible;
                Winlogin.UserCue.Text = " 帐号长度不小于5位！";
                return false;
            }
            else if (Winlogin.txtPWD.Password.Length < 3)
            {
                // The password is not trimmed, so spaces count toward its length.
                Winlogin.border1.Visibility = Visibility.Visible;
                Winlogin.UserCue.Text = "密码长度不小于6位！";
                Winlogin.txtPWD.Focus();
                return false;
            }
            // Reached only when both fields are non-empty and pass both length checks.
            return true;
        }

        public static void ChangeState(int state, Login Winlogin)
        {
            switch (state)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;

            }
        }

        /// <summary>
        /// Message is expected as "sender|text"; the part before the first '|' becomes the header
        /// and the part after it becomes the body.
        /// </summary>
        public static void appendcuetext(WeChat thisWindow, string Message)
        {
            // With no '|' the array has one element and sss[1] throws; any text after a second '|'
            // is dropped.
            string[] sss = Message.Split('|');
            //grid1 包含 sendername 和 messagetext
            System.Windows.Controls.Grid grid1 = new System.Windows.Controls.Grid();

            // Two rows: header in row 0 and message in row 1, set below with Grid.SetRow.
            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.Margin = new System.Windows.Thickness(3, 3, 3, 3);
            TextBlock SenderText = new TextBlock();
            SenderText.Foreground = Brushes.Gray;
            // The time is the moment of display, not a time carried in Message.
            SenderText.Text = sss[0]+" " +DateTime.Now;
            SenderText.Margin = new System.Windows.Thickness(0, 0, 0, 0);//左，上，右，下
            TextBlock MessageText = new TextBlock();
            MessageText.Text = sss[1];
            MessageText.Foreground = Brushes.Gray;
            // The 20-unit left margin indents the body under the sender line.
            MessageText.Margin = new System.Windows.Thickness(20, 0, 0, 0);

            grid1.Children.Add(SenderText);
            System.Windows.Controls.Grid.SetRow(SenderText, 0);
            grid1.Children.Add(MessageText);
            System.Windows.Controls.Grid.SetRow(MessageText, 1);
            thisWindow.messageinfo.Children.Add(grid1);
        }
        /// <summary>
        /// Message is used as the image URI; imagesize picks the shape, not a scale.
        /// </summary>
        public static void appendcueimage(WeChat thisWindow, string Message,int imagesize,string senderid)
        {
            System.Windows.Controls.Grid grid1 = new System.Windows.Controls.Grid();

            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.Margin = new System.Windows.Thickness(3, 3, 3, 3);
            TextBlock SenderText = new TextBlock();
            SenderText.Foreground = Brushes.Gray;
            SenderText.Text = senderid + " " + DateTime.Now;
            SenderText.Margin = new System.Windows.Thickness(0, 0, 0, 0);//左，上，右，下
            grid1.Children.Add(SenderText);
            System.Windows.Controls.Grid.SetRow(SenderText, 0);

            // new Uri(string) needs an absolute URI, so a relative path throws UriFormatException.
            BitmapImage img = new BitmapImage(new Uri(Message));
            System.Windows.Controls.Image image1 = new System.Windows.Controls.Image();
            // 0 gives a landscape box of 120×80, and any other value gives a portrait box of
            // 80×120.
            if (imagesize == 0)
            {
                image1.Width = 120;
                image1.Height = 80;
            }
            else
            {
                image1.Width = 80;
                image1.Height = 120;
            }
            image1.Source = img;
            grid1.Children.Add(image1);
            System.Windows.Controls.Grid.SetRow(image1, 1);

            thisWindow.messageinfo.Children.Add(grid1);
        }
        /// <summary>
        /// Builds a four-row entry: sender and time, file name, size, and a clickable download
        /// label.
        /// </summary>
        public static void appendcuefile(WeChat thisWindow, string filename,string filesize,string senderid,string url)
        {
            // These are static, so each call overwrites them and they hold only the most recent
            // file's name and URL.
            newfilename = filename;
            newurl = url;
            System.Windows.Controls.Grid grid1 = new System.Windows.Controls.Grid();

            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            grid1.Margin = new System.Windows.Thickness(3, 3, 3, 3);
            TextBlock SenderText = new TextBlock();
            SenderText.Foreground = Brushes.Gray;
            SenderText.Text = senderid + " " + DateTime.Now;
            SenderText.Margin = new System.Windows.Thickness(0, 0, 0, 0);//左，上，右，下
            TextBlock FileNameText = new TextBlock();
            FileNameText.Text = filename;
            FileNameText.Foreground = Brushes.Gray;
            FileNameText.Margin = new System.Windows.Thickness(0, 0, 0, 0);

            TextBlock FileSizeText = new TextBlock();
            // filesize is shown as given with "kb" appended, so "12" shows as "12kb"; no
            // conversion is done.
            FileSizeText.Text = filesize+"kb";
            FileSizeText.Foreground = Brushes.Gray;
            FileSizeText.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            TextBlock FileDownloadText = new TextBlock();
            FileDownloadText.Text = "下载";
            // Every download label is wired to the same static handler, which receives no
            // per-entry file data of its own.
            FileDownloadText.MouseLeftButtonDown += FileDownload_MouseLeftButtonDown;
            FileDownloadText.Foreground =Brushes.Gray;
            FileDownloadText.Margin = new System.Windows.Thickness(0, 0, 0, 0);

            grid1.Children.Add(SenderText);
            System.Windows.Controls.Grid.SetRow(SenderText, 0);
            grid1.Children.Add(FileNameText);
            System.Windows.Controls.Grid.SetRow(FileNameText, 1);
            grid1.Children.Add(FileSizeText);
            System.Windows.Controls.Grid.SetRow(FileSizeText, 2);
            grid1.Children.Add(FileDownloadText);
            System.Windows.Controls.Grid.SetRow(FileDownloadText, 3);
            thisWindow.messageinfo.Children.Add(grid1);
        }

        /// <summary>
        /// Shared by every WeChat window that uses this class, not per entry.
        /// </summary>
        static string newfilename = "";
        static string newurl = "";
        private static void FileDownload_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        public static void ShowLoginNotifyImage(Login Winlogin)
        {
            // The relative URI is resolved against the application's resources, and the stream is
            // then decoded as a System.Drawing bitmap.
            System.IO.Stream jpgstream = Application.GetResourceStream(new Uri(@"BackImage/loading.gif", UriKind.Relative)).Stream;
            System.Drawing.Bitmap bit = new System.Drawing.Bitmap(jpgstream);
        }
    }
}
