/*
 * Shows a modal dialog over an owner window, either as a settings panel or, for any type string
 * other than "setnotice", as a feedback panel. The static ShowDialog wraps the owner's content in
 * a Grid under a translucent shade, and CloseInfoSet undoes that wrap once the dialog has closed,
 * so the two calls must be paired. In settings mode the constructor loads the current values from
 * UserDefinition and shows the size of the cache folder. save_Click writes four rows to the
 * Setting table, and only when that write succeeds does it copy the values into UserDefinition and
 * apply the auto-start state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SmartCampusCommon;
using System.Xml.Linq;
using System.Windows.Forms;
using NimUtility;

namespace SmartCampus
{
    /// <summary>
    /// GeneralSettings.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralSettings : Window
    {

        /// <summary>
        /// Selects the mode. Only "setnotice" fills and saves the settings, and save_Click checks
        /// this value again.
        /// </summary>
        private string type = "";
        /// <summary>
        /// Hides the success banner two seconds after a successful save. tsTimer_Tick stops the
        /// timer on its first tick, so each Start produces one hide.
        /// </summary>
        private DispatcherTimer timer_Success = new DispatcherTimer();
        public GeneralSettings(string settype)
        {
            InitializeComponent();
            timer_Success.Interval = new TimeSpan(0, 0, 0, 2);
            timer_Success.Tick += new EventHandler(tsTimer_Tick);
            type = settype;
            // Any other value shows the feedback panel instead, and save_Click then writes
            // nothing.
            if (settype == "setnotice")
            {
                DataTable dt = SQLiteConnect.GetSetting();
                this.filepath.Text = UserDefinition.FilePath;
                infos.IsChecked = UserDefinition.msgPlay;
                AutoU.IsChecked = UserDefinition.AutoUpdata;
                AutoS.IsChecked = UserDefinition.AutoStart;
                // If the folder does not exist, the method returns early and the clear button
                // keeps its label with no size appended.
                if (!System.IO.Directory.Exists(filepath.Text)) return;
                double size = 0;
                string danwei = "";
                // Only files directly inside the folder are counted, because GetFiles does not
                // descend into subfolders here, although enpty_Click deletes subfolders as well.
                string[] files = System.IO.Directory.GetFiles(filepath.Text);
                foreach (string f in files)
                {
                    FileInfo info = new FileInfo(f);
                    size += info.Length;
                }
                // The byte total becomes KB first. For 5,000,000 bytes this is about 4882.81 KB,
                // which is over 1024, but 4882.81/1024 ≈ 4.77 is not, so the unit becomes M and
                // the label gains "(4.77M)". Totals of 1024 KB or less stay in KB.
                size = size / 1024.0;
                if (size > 1024)
                {
                    if (size / 1024.0 > 1024)
                    {
                        danwei = "G";
                        size = size / 1024 / 1024;
                    }
                    else
                    {
                        danwei = "M";
                        size = size / 1024;
                    }
                }
                else
                {
                    danwei = "KB";
                }
                enpty.Content += "(" + size.ToString("f2") + danwei + ")";
            }
            else
            {
                feelback.Visibility = System.Windows.Visibility.Visible;
                set.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Blocks until the dialog closes. The message is passed on as the dialog's mode string.
        /// The closing path expects the shape built here: a Grid whose child 0 is the original
        /// content and whose child 1 is the shade.
        /// </summary>
        public static void ShowDialog(string message, Window owner)
        {
            //background
            Grid shadow = new Grid();
            shadow.Background = new SolidColorBrush(Color.FromArgb(50, 0, 0, 0));  //创建灰色背景
            //将之前的内容取出
            UIElement content = owner.Content as UIElement;
            // The content is detached first because a WPF element can have only one logical
            // parent, and adding it to the new Grid while it is still the window content would
            // throw.
            owner.Content = null;  //取出内容
            //新建一个grid
            Grid win = new Grid();
            //添加之前到内容和灰背景
            win.Children.Add(content);
            // The shade is added after the content so that it draws on top and covers the whole
            // owner window.
            win.Children.Add(shadow);
            owner.Content = win;  //添加内容
            //显示对话框
            GeneralSettings dialog = new GeneralSettings(message);
            dialog.Owner = owner;
            dialog.ShowDialog();
        }

        private void closeMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Close runs first. Owner stays assigned afterwards, so CloseInfoSet can still reach
            // the owner window.
            Close();
            CloseInfoSet();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void tsTimer_Tick(object sender, EventArgs e)
        {
            sucess.Visibility = Visibility.Hidden;
            timer_Success.Stop();
        }

        //关闭设置页面
        private void CloseInfoSet()
        {
            // Requires the wrapper built by ShowDialog. Without it, Owner or the Grid cast is null
            // and the calls below throw.
            Grid parent = Owner.Content as Grid;
            UIElement bottom = VisualTreeHelper.GetChild(parent, 0) as UIElement;  //得到Grid中的第0项
            // Removing child 0 detaches the original content so it can become the window content
            // again. The shade is dropped together with the wrapper.
            parent.Children.Remove(bottom);  //删除阴影
            Owner.Content = bottom;  //将之前的内容赋值给父提示框
        }

        private void revisepath_Click(object sender, RoutedEventArgs e)
        {
            //选择文件夹
            string path = string.Empty;
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = dialog.SelectedPath;
                // Cancelling the folder dialog keeps the shown path.
                this.filepath.Text = path;
            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (type == "setnotice")
                {
                    string[] commslist = new string[4];
                    // Each setting is a row keyed by Name, holding its value in Type as text and
                    // UpdateDate in sortable ISO form. Single quotes in the path are doubled so
                    // the literal stays well formed, e.g. C:\a'b becomes C:\a''b.
                    commslist[0] = string.Format("UPDATE Setting SET Type='{0}',UpdateDate='{1}' WHERE Name='{2}'", this.filepath.Text.Replace("'", "''"), System.DateTime.Now.ToString("s"), "10001");
                    // Check boxes are stored as 0 or 1. A null (indeterminate) state is stored as
                    // 1, because only false maps to 0.
                    commslist[1] = string.Format("UPDATE Setting SET Type='{0}',UpdateDate='{1}' WHERE Name='{2}'", infos.IsChecked == false ? 0 : 1, System.DateTime.Now.ToString("s"), "10002");
                    commslist[2] = string.Format("UPDATE Setting SET Type='{0}',UpdateDate='{1}' WHERE Name='{2}'", AutoU.IsChecked == false ? 0 : 1, System.DateTime.Now.ToString("s"), "10003");
                    commslist[3] = string.Format("UPDATE Setting SET Type='{0}',UpdateDate='{1}' WHERE Name='{2}'", AutoS.IsChecked == false ? 0 : 1, System.DateTime.Now.ToString("s"), "10004");
                    //写入数据库 
                    if (SQLiteConnect.UpdateSettings(commslist) == 1) //修改设置
                    {
                        // UserDefinition changes only after the database reports 1, so a failed
                        // write leaves the in-memory settings unchanged.
                        UserDefinition.FilePath = filepath.Text;
                        UserDefinition.msgPlay = (bool)infos.IsChecked;
                        UserDefinition.AutoUpdata = (bool)AutoU.IsChecked;
                        UserDefinition.AutoStart = (bool)AutoS.IsChecked;
                        if ((bool)AutoS.IsChecked)
                        {
                            // The auto-start choice is applied on every save, whether or not it
                            // changed.
                            CommonInfo.SetSelfStarting(true);
                        }
                        else
                        {
                            CommonInfo.SetSelfStarting(false);
                        }
                        Prompt.Text = "保存成功";
                        sucess.Visibility = Visibility.Visible;
                        // The banner width grows with the message. "保存成功" has 4 characters, which
                        // gives 4*10+20 = 60.
                        sucess.Width = Prompt.Text.Length * 10 + 20;
                        this.timer_Success.Start();
                    }
                    else
                    {
                        // The timer is not started on this path, so the failure banner stays
                        // visible until a later successful save hides it.
                        Prompt.Text = "保存失败";
                        sucess.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception)
            {
                Prompt.Text = "保存失败";
                sucess.Visibility = Visibility.Visible;

            }
        }

        private void CloseSet_Click(object sender, RoutedEventArgs e)
        {
            Close();
            CloseInfoSet();
        }

        /// <summary>
        /// Empties the saved folder (UserDefinition.FilePath, not the possibly unsaved path in the
        /// text box) and leaves the folder itself in place. The size shown on the button is not
        /// recomputed, and any exception passes on to the caller.
        /// </summary>
        private void enpty_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (System.IO.Directory.Exists(UserDefinition.FilePath))
                {
                    DirectoryInfo dir = new DirectoryInfo(UserDefinition.FilePath);
                    FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();   //返回目录中所有文件和子目录  
                    foreach (FileSystemInfo file in fileinfo)
                    {
                        if (file is DirectoryInfo)            //判断是否文件夹   
                        {
                            DirectoryInfo subdir = new DirectoryInfo(file.FullName);
                            // Delete(true) removes the subfolder together with everything inside
                            // it.
                            subdir.Delete(true);          //删除子目录和文件  
                        }
                        else
                        {
                            System.IO.File.Delete(file.FullName);      //删除指定文件  
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
