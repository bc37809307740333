/*
 * Represents one file or folder entry in a cloud-disk view. Each click rereads the entry's GUID,
 * name, folder ID and parent-folder ID from the text elements filesign1, filename, filesign2 and
 * filesign3. An empty GUID marks a folder: the left-button handler then passes the IDs to
 * UserDefinition.DiskFile.Down_MouseLeftButtonDown, and a right click enables the folder set of
 * menu items. The move, copy and delete actions go to the shared UserDefinition.DiskFile object
 * without passing this item's values.
 */
using SmartCampusBLL;
using SmartCampusCommon;
using SmartCampusModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SmartCampus.CustomControl
{
    /// <summary>
    /// FileItem.xaml 的交互逻辑
    /// </summary>
    public partial class FileItem : UserControl
    {
        public string filetype { get; set; }
        /// <summary>
        /// 文件GUID 
        /// </summary>
        string fileguid;
        /// <summary>
        /// 文件名称
        /// </summary>
        string filesname;
        /// <summary>
        /// 父文件夹ID
        /// </summary>
        int folderid;
        /// <summary>
        /// 祖父文件夹ID
        /// </summary>
        int folderpid;
        /// <summary>
        /// 网盘类型：1我的网盘，2文件传输助手，3共享文件，4公司动态，5公司文化
        /// </summary>
        int YunPanType = 0;
        /// <summary>
        ///  操作状态
        /// </summary>
        string operationastate = "";
        public FileItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Hides the selection checkbox, forces black text and stores the disk type that the
        /// right-click switch consults; the parameterless constructor leaves YunPanType at 0, which
        /// matches no case there.
        /// </summary>
        public FileItem(int yunpantype)
        {
            InitializeComponent();
            fileselect.Visibility = Visibility.Hidden;
            this.Foreground = new SolidColorBrush(Colors.Black);
            YunPanType = yunpantype;
        }
        private void DownLoadFile_Click(object sender, RoutedEventArgs e)
        {
        }
        private void renamefile_Click(object sender, RoutedEventArgs e)
        {
           
        }
        public void transferfile_Click(object sender, RoutedEventArgs e)
        {
            // Move and copy differ only in the string passed: "true" here and "false" in
            // copyfile_Click.
            UserDefinition.DiskFile.TransferFile("true");
        }
        private void copyfile_Click(object sender, RoutedEventArgs e)
        {
           
            UserDefinition.DiskFile.TransferFile("false");
        }
        private void deletefile_Click(object sender, RoutedEventArgs e)
        {
     
            // This sets DiskFile's operation state, not this control's operationastate field,
            // which stays empty.
            UserDefinition.DiskFile.operationastate = "deletefile";
            if (fileguid!= ""||fileguid!=null) //如果是文件就删除文件
            {
                UserDefinition.DiskFile.Deletefile_fun();
            }
           
        }
        private void sharefile_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Openfile_Click(object sender, RoutedEventArgs e)
        {
      
        }
        /// <summary>
        /// 文件夹双击打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // sender is cast with "as", so a non-FileItem sender gives null, and the
                // NullReferenceException that follows is caught and shown below.
                FileItem filesattr = (sender as FileItem);
                fileguid = filesattr.filesign1.Text;
                filesname = filesattr.filename.Text;
                // Empty text becomes 0 and "12" becomes 12, but non-numeric text makes
                // Convert.ToInt32 throw FormatException, which the catch shows.
                folderid = filesattr.filesign2.Text == string.Empty ? 0 : Convert.ToInt32(filesattr.filesign2.Text);
                folderpid = filesattr.filesign3.Text == string.Empty ? 0 : Convert.ToInt32(filesattr.filesign3.Text);
                // Only folders, marked by an empty GUID, are opened; a file entry does nothing on
                // a left click. operationastate keeps its initial empty value because this class
                // never reassigns it, so the inner check passes.
                if (fileguid == "")
                {
                    if (operationastate == "")
                    {
                        // fileguid is always empty at this point, since the call is reached only
                        // for folders.
                        UserDefinition.DiskFile.Down_MouseLeftButtonDown(fileguid, folderid, folderpid, filesname);
                    }

                }
            }
            catch (Exception ex)
            {
                
                // Shows only the message; fields assigned before the failure keep their new
                // values.
                MessageBox.Show(ex.Message);
            }
           
        }
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any button press checks the selection box before the right-button test runs.
            fileselect.IsChecked = true;
            FileItem filesattr = (sender as FileItem);
            string fileguid = filesattr.filesign1.Text;
            this.fileguid = fileguid;
            filesname = filesattr.filename.Text;
            folderid = filesattr.filesign2.Text == string.Empty ? 0 : Convert.ToInt32(filesattr.filesign2.Text);
            folderpid = filesattr.filesign3.Text == string.Empty ? 0 : Convert.ToInt32(filesattr.filesign3.Text);
            //文件和文件夹 右击
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // A folder enables open, rename and delete and disables download, move, share and
                // copy. A file only disables rename, so its other items keep whatever state the
                // last right-click or the XAML left them in.
                if (fileguid == ""||fileguid ==null)
                {
                    Openfile.IsEnabled = true;
                    downloadfile.IsEnabled = false;
                    transferfile.IsEnabled = false;
                    sharefile.IsEnabled = false;
                    copyfile.IsEnabled = false;
                    renamefile.IsEnabled = true;
                    deletefile.IsEnabled = true;
                }
                else
                {
                    renamefile.IsEnabled = false;
                }
                // Only type 3, shared files per the field comment, changes the menu further by
                // disabling share; the other values change nothing.
                switch (YunPanType)
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        sharefile.IsEnabled = false;
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                }
            }
        }


    }
}
