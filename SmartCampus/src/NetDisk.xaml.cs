using Newtonsoft.Json;
using SmartCampusBLL;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace SmartCampus
{
    /// <summary>
    /// NetDisk.xaml 的交互逻辑
    /// </summary>
    public partial class NetDisk : System.Windows.Controls.Page
    {
        /// <summary>
        /// Static, so shared by every NetDisk instance; rightButtonMenu replaces it with a newly
        /// built menu on each call.
        /// </summary>
        private static System.Windows.Controls.ContextMenu contextmenu = null;
        /// <summary>
        /// Number of downloads finished in the current batch, which is also the index in list of
        /// the next queued thread to start. DownloadNew's completion handler raises it and sets it
        /// back to 0 when the batch runs out; AddTransmissionProgress starts thread 0 only while it
        /// is 0.
        /// </summary>
        private int downloadnum = 0;
        MyYunPan myyunlist;
        /// <summary>
        /// Set to the same object as myyunlist by the second constructor; Sort reads its personal
        /// folder list, so Sort needs a page built with that constructor, since the first one
        /// leaves it null.
        /// </summary>
        MyYunPan sortyunfile;
        SchoolYunPan schooldisk;
        SchoolYunPan schoolSky;
        /// <summary>
        /// Page mode, read by nearly every handler: 1, 2 and 3 load listings through
        /// GetSearchPerYun, GetPublicYun and GetSchoolCloud, 4 shows the transfer panel and 5 shows
        /// the control named recycle without loading anything.
        /// </summary>
        int numb = 0;
        /// <summary>
        /// Scratch value written before each icon lookup: the lower-cased text after the first '.'
        /// of the current file name.
        /// </summary>
        string filetypesign;
        NewYunPan newallyunpan = null;
        /// <summary>
        /// Set true by the second constructor in mode 2 and cleared only in
        /// classselet_SelectionChanged; while it is true, addnum in mode 2 does not fetch again and
        /// lists from the class data already held in ClassCloud.
        /// </summary>
        bool isFirst = false;
        /// <summary>
        /// Replies of the last fetch for modes 1, 3 and 2 in that order. addnum reads the first two
        /// right after fetching; ClassCloud also supplies the class list that CmbClassselet indexes
        /// into, so it is kept between calls.
        /// </summary>
        SearchPersonalCloud PersonalCloud = null;
        SearchPersonalCloud SchoolCloud = null;
        SearchPublicYun ClassCloud = null;
        /// <summary>
        /// Transfer records last read from SQLite by AddTransferFiles.
        /// </summary>
        List<CloudYun> conyun;
        /// <summary>
        /// Index chosen in CmbClassselet; it is also an index into ClassCloud.data.classes because
        /// the combo is filled from that list in the same order.
        /// </summary>
        int SelectedNum;
        public string operationastate = "";
        ObservableCollection<YunFile> Files = new ObservableCollection<YunFile>();
        /// <summary>
        /// Class id of the chosen class in mode 2, taken from ClassCloud.data.classes. It is sent
        /// with class listings, class searches, new class folders, class moves and class upload
        /// URLs, so it must be set before any of these run.
        /// </summary>
        int OwnnerClass = 0;
        /// <summary>
        /// oldid is the id of the folder now shown, 0 at the root; it is the parent for new
        /// folders, the folder recorded for uploads and the folder reloaded after an action. oldpid
        /// is the parent id of that folder.
        /// </summary>
        int oldpid = 0;
        int oldid = 0;
        /// <summary>
        /// Folder ids from the start down to the folder shown, with n as the index of the last
        /// entry: opening a folder writes Record[++n], and Back reads Record[--n]. With only 50
        /// slots, opening a folder once n has reached 49 raises IndexOutOfRangeException, which the
        /// open handlers catch and show as a message.
        /// </summary>
        int[] Record = new int[50];
        int n = 0;
        int selectfileindex;
        string isfile = "false";
        /// <summary>
        /// The row last clicked, checked or opened: file guid, id, name, parent id and owner type,
        /// copied either from its YunFile or from the row's Grid children. An empty guid marks a
        /// folder, which is how the handlers tell folders from files. For a file row loaded by
        /// addnum the id is the file's own id, so the delete and rename calls that pass
        /// selectfolderid act on that file.
        /// </summary>
        string selectfileguid = "";
        string selectfolderid = "";
        string selectfoldername = "";
        string selectfilepid = "";
        string selectfiletype = "";
        /// <summary>
        /// Size text of the last clicked row as shown in the list; it goes into a download record
        /// as is.
        /// </summary>
        string _selectfilesize = null;
        /// <summary>
        /// Last upload reply, deserialized in UploadFile's completion handler.
        /// </summary>
        UploadBackInfo peryunfile = null;
        /// <summary>
        /// A per-user folder under the current Windows user's Documents, named by the value
        /// EncrytAnddecryt.MD5Encrypt returns for UserLogin.nameid; built once when the page is
        /// created.
        /// </summary>
        string filepath = @"C:\Users\" + Environment.UserName + @"\Documents\SmartCampus\NIM\" + EncrytAnddecryt.MD5Encrypt(UserLogin.nameid) + @"\File";
        private Dictionary<string, string> batchdownload = new Dictionary<string, string>();

        /// <summary>
        /// The mode-4 page that holds the transfer lists. It is looked up or created in yunlist
        /// each time an upload or download starts, and every progress and completion handler
        /// updates rows through it rather than through this page.
        /// </summary>
        NetDisk _trandisk = null;
        /// <summary>
        /// Files picked for batch actions. Delete, move, copy and download read their ids or guids
        /// from here; clicks replace it with one row, checkboxes add or remove single file rows and
        /// the select-all box fills it with every file row.
        /// </summary>
        List<FileSelectModel> selectmodel = new List<FileSelectModel>();
        List<Thread> lstthread = new List<Thread>();

        /// <summary>
        /// Stopped when an upload completes.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Download helper whose messages SendMsgHander turns into row updates;
        /// AddTransmissionProgress sets its ThreadNum and subscribes to it.
        /// </summary>
        private DownLoadFile dlf = new DownLoadFile();
        private UpLoadFile upload = new UpLoadFile();
        /// <summary>
        /// Receives the upload percentage in UploadFile's progress handler.
        /// </summary>
        private CustomControl.TransferFile _tf = new CustomControl.TransferFile();
        private int testtime = 0;
        /// <summary>
        /// One picked entry of selectmodel: FileIds holds the id sent to delete, move and copy
        /// calls, FileGuid the guid used in download URLs and for removal from the selection.
        /// </summary>
        public class FileSelectModel
        {
            public string FileIds { get; set; }
            public string FileGuid { get; set; }
            public string FileName { get; set; }
            /// <summary>
            /// The parameters come in the order guid, ids, name, which differs from the property
            /// order above, so callers pass the guid first.
            /// </summary>
            public FileSelectModel(string guid, string ids, string name)
            {
                this.FileIds = ids;
                this.FileGuid = guid;
                this.FileName = name;
            }
        }
        /// <summary>
        /// Builds a page with the navigation stack left at n = 0, so the first folder opened goes
        /// into Record[1]; unlike the other constructor it sets no search text and registers no
        /// drag-over handler.
        /// </summary>
        public NetDisk(int num, string se)
        {
            InitializeComponent();
            this.DataContext = this;
            // Only mode 3 gets a suffix appended to the route text; the other modes show se as
            // given.
            if (num == 3)
            {
                Route.Text = se + "云盘";
            }
            else
            {
                Route.Text = se;
            }
            numb = num;
            // addnum turns -1 into folder 0, so the page starts at the root.
            addnum(-1);
            UserDefinition.MainWindow.GetYnuPanWork();

        }

        /// <summary>
        /// Builds a page from an already loaded MyYunPan, shows se in the search box and the route,
        /// and starts the navigation stack at the root with n = 1.
        /// </summary>
        public NetDisk(int num, string se, MyYunPan myyun1)
        {
            InitializeComponent();
            this.DataContext = this;
            search.Text = se;
            Route.Text = se + "云盘";
            numb = num;
            myyunlist = myyun1;
            sortyunfile = myyun1;
            // With Record[0] = 0 and n = 1, the first folder opened goes into Record[2] and
            // Record[1] stays 0; the n == 2 branch of Back_MouseLeftButtonDown reads that 0 to
            // return to the root.
            Record[0] = 0;
            n++;
            // Registered with handledEventsToo set, so the drag-over check still runs when an
            // element inside the list has already handled the event.
            LstShowFile.AddHandler(DragOverEvent, new DragEventHandler(RichTextBox_DragOver), true);
            // Mode 2 fetches the class list once for folder 0 and class 0 and fills CmbClassselet
            // with the class names in list order, which keeps combo indexes and
            // ClassCloud.data.classes indexes equal.
            if (num == 2)
            {
                RecentFile.Visibility = System.Windows.Visibility.Hidden;
                publicsp.Visibility = System.Windows.Visibility.Visible;
                recycle.Visibility = System.Windows.Visibility.Hidden;
                Deletefile.Visibility = System.Windows.Visibility.Hidden;
                Sendout.Visibility = System.Windows.Visibility.Hidden;
                Transfer.Visibility = System.Windows.Visibility.Hidden;
                Yunpantype.Text = "2";
                CmbClassselet.Visibility = System.Windows.Visibility.Visible;
                isFirst = true;
                string dastr2 = "folderId=0" + "&classId=0" + "&search=0" + "&usertype=teacher" + "&schoolId=" + UserLogin.schoolid;
                ClassCloud = AccountManage.GetPublicYun(dastr2);
                CmbClassselet.SelectedIndex = 0;
                // On status 0 no class is added, the combo stays empty and only the prompt label
                // is shown.
                if (ClassCloud.status != 0)
                {
                    for (int i = 0; i < ClassCloud.data.classes.Count; i++)
                    {
                        ComboBoxItem cboitem = new ComboBoxItem();
                        cboitem.Content = ClassCloud.data.classes[i].className;
                        CmbClassselet.Items.Add(cboitem);
                    }
                }
                else
                {
                    LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // In mode 2 this listing uses the ClassCloud fetched just above, because isFirst is
            // still true, and InitClassPan reads class index SelectedNum, which is 0 at this
            // point.
            addnum(-1);
            UserDefinition.MainWindow.GetYnuPanWork();
        }

        /// <summary>
        /// Registers this page as UserDefinition.DiskFile and attaches the wheel forwarding once
        /// the page is in the visual tree.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            UserDefinition.DiskFile = this;

            FileWheel();
        }

        #region 鼠标滚轮
        /// <summary>
        /// Each preview wheel event on a list is raised again as a bubbling MouseWheel event whose
        /// source is the list itself; the original event is not marked handled, so the list still
        /// scrolls and elements around it also receive the wheel. In mode 4 the three transfer
        /// lists get the same forwarding.
        /// </summary>
        void FileWheel()
        {
            LstShowFile.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler((sender, e) =>
            {
                var mouseEvent = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                mouseEvent.RoutedEvent = System.Windows.Controls.Control.MouseWheelEvent;
                mouseEvent.Source = sender;
                LstShowFile.RaiseEvent(mouseEvent);
            });
            if (numb == 4)
            {
                FileTranOver.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler((sender, e) =>
                {
                    var mouseEvent = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    mouseEvent.RoutedEvent = System.Windows.Controls.Control.MouseWheelEvent;
                    mouseEvent.Source = sender;
                    FileTranOver.RaiseEvent(mouseEvent);
                });

                FileTranDownLoad.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler((sender, e) =>
                {
                    var mouseEvent = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    mouseEvent.RoutedEvent = System.Windows.Controls.Control.MouseWheelEvent;
                    mouseEvent.Source = sender;
                    FileTranDownLoad.RaiseEvent(mouseEvent);
                });
                FileTranUpdate.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler((sender, e) =>
                {
                    var mouseEvent = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    mouseEvent.RoutedEvent = System.Windows.Controls.Control.MouseWheelEvent;
                    mouseEvent.Source = sender;
                    FileTranUpdate.RaiseEvent(mouseEvent);
                });
            }
        }

        /// <summary>
        /// Allows a drop only when the dragged data contains files from the shell, which
        /// FileUpload_Drop then reads; any other data shows the no-drop effect.
        /// </summary>
        private void RichTextBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = System.Windows.DragDropEffects.All;
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            e.Handled = false; //注意，让event继续往下传播，否则其他地方无法收到

        }
        #endregion



        /// <summary>
        /// Loads and shows the folder fid for the current mode. Special values: 1000 reloads oldid,
        /// the folder shown, and -1 loads the root 0. Modes 1 and 3 fetch the folder and keep only
        /// the entries whose parent is fid; mode 2 may fetch and hands the filtering to
        /// InitClassPan; mode 5 only switches panels; mode 4 builds the completed-transfer list.
        /// </summary>
        private void addnum(int fid)
        {
            try
            {
                // 1000 is replaced first, so a call with 1000 never reaches the -1 check; any
                // other value is used as a folder id as given.
                if (fid == 1000)
                {
                    fid = oldid;
                }
                if (fid == -1)
                {
                    fid = 0;
                }
                switch (numb)
                {

                    case 1:
                        Files.Clear();
                        RecentFile.Visibility = System.Windows.Visibility.Hidden;
                        publicsp.Visibility = System.Windows.Visibility.Visible;
                        recycle.Visibility = System.Windows.Visibility.Hidden;
                        Deletefile.Visibility = System.Windows.Visibility.Visible;
                        Sendout.Visibility = System.Windows.Visibility.Visible;
                        Transfer.Visibility = System.Windows.Visibility.Visible;
                        CmbClassselet.Visibility = System.Windows.Visibility.Hidden;

                        ColumnName.Visibility = System.Windows.Visibility.Hidden;
                        Yunpantype.Text = "1";
                        // The reply carries folders and files; the loops below keep folders whose
                        // pid is fid and files whose folderID is fid, so only the direct contents
                        // of fid are listed.
                        string str1 = "folderId=" + fid + "&search=0" + "&school=" + UserLogin.schoolid;
                        PersonalCloud = AccountManage.GetSearchPerYun(str1);
                        // Files was cleared above, so a failed or empty reply leaves the list
                        // empty with the prompt label shown.
                        if (PersonalCloud.status == 0 || PersonalCloud.data == null)
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }
                        // Folder rows get an empty FileGuid and FileSize, which is how later
                        // handlers recognise them as folders.
                        for (int i = 0; i < PersonalCloud.data.folders.Count; i++)
                        {
                            if (PersonalCloud.data.folders[i].pid == fid)
                            {
                                // The creator name is the first element of lookUserInfo's result;
                                // when the result or that element is null, the fixed fallback text
                                // is shown.
                                string[] strlist1 = CommonInfo.lookUserInfo(PersonalCloud.data.folders[i].ownnerId);
                                Files.Add(new YunFile
                                {
                                    FileIco = CommonInfo.FileTypeImage("folder"),
                                    FileName = PersonalCloud.data.folders[i].folderName,
                                    FileCreator = (strlist1 != null && strlist1[0] != null) ? strlist1[0] : "系统管理员",
                                    FileSize = "",
                                    FilesCreaterTime = PersonalCloud.data.folders[i].createTime.ToString(),
                                    FileGuid = "",
                                    FolderId = PersonalCloud.data.folders[i].id.ToString(),
                                    FolderPid = PersonalCloud.data.folders[i].pid.ToString(),
                                    OwnnerType = PersonalCloud.data.folders[i].ownnerType
                                });
                            }
                        }
                        // File rows store the file's own id in FolderId and its containing folder
                        // in FolderPid, so selectfolderid holds the file id once such a row is
                        // chosen.
                        for (int i = 0; i < PersonalCloud.data.files.Count; i++)
                        {
                            if (PersonalCloud.data.files[i].folderID == fid)
                            {
                                // Takes the text after the first '.', lower-cased:
                                // "Report.Final.PDF" gives "final.pdf", and a name with no '.'
                                // gives the whole name lower-cased because IndexOf returns -1.
                                filetypesign = PersonalCloud.data.files[i].fileName.Substring(PersonalCloud.data.files[i].fileName.IndexOf(".") + 1).ToLower();
                                Files.Add(new YunFile
                                {
                                    FileIco = CommonInfo.FileTypeImage(filetypesign),
                                    FileName = PersonalCloud.data.files[i].fileName,
                                    FileCreator = PersonalCloud.data.files[i].ownnerName,
                                    FileSize = CommonInfo.GetFileSize(PersonalCloud.data.files[i].fileSize.ToString()),
                                    FilesCreaterTime = PersonalCloud.data.files[i].createTime.ToString(),
                                    FileGuid = PersonalCloud.data.files[i].guid,
                                    FolderId = PersonalCloud.data.files[i].id.ToString(),
                                    FolderPid = PersonalCloud.data.files[i].folderID.ToString(),
                                    OwnnerType = PersonalCloud.data.files[i].ownnerType
                                });
                            }
                        }
                        LstShowFile.ItemsSource = Files;
                        // The prompt follows the counts in the whole reply, not how many entries
                        // passed the fid filter above.
                        if (PersonalCloud.data.files.Count == 0 && PersonalCloud.data.folders.Count == 0)
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                        }
                        break;

                    case 2:
                        Files.Clear();
                        // Unbinding first makes the list drop its items before InitClassPan binds
                        // Files again.
                        LstShowFile.ItemsSource = null;
                        if (ClassCloud.status == 0 || ClassCloud.data == null)
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }
                        // While isFirst is true the constructor's class data is reused, with
                        // classes and the class listing for folder 0; once it is false, each call
                        // fetches folder fid for class OwnnerClass.
                        if (!isFirst)
                        {
                            string dastr2 = "folderId=" + fid + "&classId=" + OwnnerClass + "&search=0" + "&usertype=teacher" + "&schoolId=" + UserLogin.schoolid;
                            ClassCloud = AccountManage.GetPublicYun(dastr2);
                        }
                        InitClassPan(SelectedNum, fid);
                        break;

                    // Same steps as mode 1, except for the fetch call and that the school id is
                    // sent under the key schoolId.
                    case 3:
                        Files.Clear();
                        publicsp.Visibility = System.Windows.Visibility.Visible;
                        recycle.Visibility = System.Windows.Visibility.Hidden;
                        Deletefile.Visibility = System.Windows.Visibility.Hidden;
                        Sendout.Visibility = System.Windows.Visibility.Hidden;
                        Transfer.Visibility = System.Windows.Visibility.Hidden;
                        CmbClassselet.Visibility = System.Windows.Visibility.Hidden;
                        Yunpantype.Text = "3";
                        CmbClassselet.Visibility = System.Windows.Visibility.Hidden;
                        RecentFile.Visibility = System.Windows.Visibility.Hidden;
                        LstShowFile.ItemsSource = null;
                        string str1s = "folderId=" + fid + "&search=0" + "&schoolId=" + UserLogin.schoolid;
                        SchoolCloud = AccountManage.GetSchoolCloud(str1s);
                        if (SchoolCloud.status == 0 || SchoolCloud.data == null)
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }
                        for (int i = 0; i < SchoolCloud.data.folders.Count; i++)
                        {
                            if (SchoolCloud.data.folders[i].pid == fid)
                            {
                                string[] strlist1 = CommonInfo.lookUserInfo(SchoolCloud.data.folders[i].ownnerId);
                                Files.Add(new YunFile
                                {
                                    FileIco = CommonInfo.FileTypeImage("folder"),
                                    FileName = SchoolCloud.data.folders[i].folderName,
                                    FileCreator = (strlist1 != null && strlist1[0] != null) ? strlist1[0] : "系统管理员",
                                    FileSize = "",
                                    FilesCreaterTime = SchoolCloud.data.folders[i].createTime.ToString(),
                                    FileGuid = "",
                                    FolderId = SchoolCloud.data.folders[i].id.ToString(),
                                    FolderPid = SchoolCloud.data.folders[i].pid.ToString(),
                                    OwnnerType = SchoolCloud.data.folders[i].ownnerType
                                });
                            }
                        }
                        for (int i = 0; i < SchoolCloud.data.files.Count; i++)
                        {
                            if (SchoolCloud.data.files[i].folderID == fid)
                            {
                                filetypesign = SchoolCloud.data.files[i].fileName.Substring(SchoolCloud.data.files[i].fileName.IndexOf(".") + 1).ToLower();
                                Files.Add(new YunFile
                                {
                                    FileIco = CommonInfo.FileTypeImage(filetypesign),
                                    FileName = SchoolCloud.data.files[i].fileName,
                                    FileCreator = SchoolCloud.data.files[i].ownnerName,
                                    FileSize = CommonInfo.GetFileSize(SchoolCloud.data.files[i].fileSize.ToString()),
                                    FilesCreaterTime = SchoolCloud.data.files[i].createTime.ToString(),
                                    FileGuid = SchoolCloud.data.files[i].guid,
                                    FolderId = SchoolCloud.data.files[i].id.ToString(),
                                    FolderPid = SchoolCloud.data.files[i].folderID.ToString(),
                                    OwnnerType = SchoolCloud.data.files[i].ownnerType
                                });
                            }
                        }
                        LstShowFile.ItemsSource = Files;
                        if (SchoolCloud.data.files.Count == 0 && SchoolCloud.data.folders.Count == 0)
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                        }
                        break;


                    // Mode 5 only clears the list and switches panels; nothing is fetched.
                    case 5:
                        Files.Clear();
                        Yunpantype.Text = "5";
                        LstShowFile.ItemsSource = null;
                        CmbClassselet.Visibility = System.Windows.Visibility.Hidden;
                        publicsp.Visibility = System.Windows.Visibility.Hidden;
                        recycle.Visibility = System.Windows.Visibility.Visible;

                        RecentFile.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    // Mode 4 is the transfer page: it hides the file panel, shows FileTran and
                    // lists the completed transfers from SQLite.
                    case 4:
                        TransferFiles.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(TransferFiles_SelectionChanged); //定义最近文件单击链接
                        Yunpantype.Text = "4";
                        FileTranOver.ItemsSource = null;
                        publicsp.Visibility = System.Windows.Visibility.Hidden;
                        CmbClassselet.Visibility = System.Windows.Visibility.Hidden;
                        ColumnName.Visibility = System.Windows.Visibility.Hidden;
                        recycle.Visibility = System.Windows.Visibility.Hidden;
                        RecentFile.Visibility = System.Windows.Visibility.Visible;
                        CloudPan.Visibility = System.Windows.Visibility.Hidden;
                        FileTran.Visibility = System.Windows.Visibility.Visible;
                        AddTransferFiles();
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure while loading, such as a null list inside a reply, is shown with its
                // stack trace instead of being passed to the caller.
                System.Windows.MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace);
            }
        }
        //传输最近文件的Tabi选项改变事件
        private void TransferFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested in the tabs, so only events raised
            // by the TabControl itself are acted on; only the completed tab reloads its content.
            if (e.Source is TabControl)
            {

                TabItem ti = (TabItem)TransferFiles.SelectedItem;
                switch (ti.Name)
                {
                    case "TranOver":
                        AddTransferFiles();
                        break;
                    case "Updataing":
                        break;
                    case "Downloading":
                        break;
                }
            }
        }

        /// <summary>
        /// Clears Files and the completed list, then adds one row per record read from SQLite.
        /// </summary>
        private void AddTransferFiles()//加载传输记录
        {
            Files.Clear();
            FileTranOver.Items.Clear();
            conyun = SQLiteConnect.GetCloudyun();
            // Runs from the last record to the first, so the record at the end of the list
            // returned by GetCloudyun is shown at the top.
            for (int i = conyun.Count - 1; i >= 0; i--)
            {
                System.Windows.Controls.TreeViewItem tvwi = FileTranRecord(conyun[i]);
                FileTranOver.Items.Add(tvwi);
            }
        }

        //将传输记录生成为完成列表项
        private System.Windows.Controls.TreeViewItem FileTranRecord(CloudYun conyun)
        {
            // Builds one completed-transfer row from a record; SendMsgHander and AddTransferFiles
            // both use it.
            CustomControl.TransferComplete tc = new CustomControl.TransferComplete();
            // ActualWidth is 0 before the panel's first layout; FileTranOver_SizeChanged later
            // sets the width again for every row.
            tc.Width = FileTran.ActualWidth ;
            filetypesign = conyun.fileName.Substring(conyun.fileName.IndexOf(".") + 1).ToLower();
            tc.FileIco = new BitmapImage(new Uri(CommonInfo.FileTypeImage(filetypesign)));
            tc.FileName = conyun.fileName;
            // upordown 0 marks a download and any other value an upload; the download path writes
            // 0 and the upload path writes 1.
            tc.TranType = conyun.upordown == 0 ? "下载完成" : "上传完成";
            tc.FileSize = conyun.fileSize.ToString();
            tc.TranTime = conyun.createTime.ToString();

            System.Windows.Controls.TreeViewItem tvwic = new System.Windows.Controls.TreeViewItem();
            // The negative left margin pulls the row over the TreeView's indent.
            tvwic.Margin = new Thickness(-20, 0, 0, 0);
            tvwic.Header = tc;

            return tvwic;
        }

        private void classselet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection change after construction is skipped because the constructor's
            // addnum already drew the list. Every later change fetches the chosen class from folder 0.
            SelectedNum = CmbClassselet.SelectedIndex;
            if (!isFirst)
            {
                isFirst = false;
                // OwnnerClass is set here, before addnum(0), because addnum's mode-2 fetch sends
                // it; InitClassPan then sets it again from the same index.
                OwnnerClass = Convert.ToInt32(ClassCloud.data.classes[SelectedNum].classId);
                addnum(0);
            }
            // Cleared on every change, so from here on each addnum call in mode 2 fetches again.
            isFirst = false;
        }

        /// <summary>
        /// Lists the entries of ClassCloud's class listing whose parent is fid, and takes
        /// OwnnerClass from class index x. It does not fetch; callers fetch before calling.
        /// </summary>
        private void InitClassPan(int x, int fid)
        {

            if (ClassCloud.status == 0)
            {
                LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                LstShowFile.ItemsSource = null;
                Files.Clear();
                // Throws when x is not a valid index into the class list, for example -1 with
                // nothing chosen; addnum's catch then shows the error.
                OwnnerClass = Convert.ToInt32(ClassCloud.data.classes[x].classId);
                for (int i = 0; i < ClassCloud.data.classPan.folders.Count; i++)
                {
                    if (ClassCloud.data.classPan.folders[i].pid == fid)
                    {
                        string[] strlist1 = CommonInfo.lookUserInfo(ClassCloud.data.classPan.folders[i].ownnerId);
                        Files.Add(new YunFile
                        {
                            FileIco = CommonInfo.FileTypeImage("folder"),
                            FileName = ClassCloud.data.classPan.folders[i].folderName,
                            FileCreator = (strlist1 != null && strlist1[0] != null) ? strlist1[0] : "系统管理员",
                            FileSize = "",
                            FilesCreaterTime = ClassCloud.data.classPan.folders[i].createTime.ToString(),
                            FileGuid = "",
                            FolderId = ClassCloud.data.classPan.folders[i].id.ToString(),
                            FolderPid = ClassCloud.data.classPan.folders[i].pid.ToString(),
                            OwnnerType = ClassCloud.data.classPan.folders[i].ownnerType
                        });
                    }
                }
                for (int i = 0; i < ClassCloud.data.classPan.files.Count; i++)
                {
                    if (ClassCloud.data.classPan.files[i].folderID == fid)
                    {
                        filetypesign = ClassCloud.data.classPan.files[i].fileName.Substring(ClassCloud.data.classPan.files[i].fileName.IndexOf(".") + 1).ToLower();
                        Files.Add(new YunFile
                        {
                            FileIco = CommonInfo.FileTypeImage(filetypesign),
                            FileName = ClassCloud.data.classPan.files[i].fileName,
                            FileCreator = ClassCloud.data.classPan.files[i].ownnerName,
                            FileSize = CommonInfo.GetFileSize(ClassCloud.data.classPan.files[i].fileSize.ToString()),
                            FilesCreaterTime = ClassCloud.data.classPan.files[i].createTime.ToString(),
                            FileGuid = ClassCloud.data.classPan.files[i].guid,
                            FolderId = ClassCloud.data.classPan.files[i].id.ToString(),
                            FolderPid = ClassCloud.data.classPan.files[i].folderID.ToString(),
                            OwnnerType = ClassCloud.data.classPan.files[i].ownnerType
                        });
                    }
                }
                LstShowFile.ItemsSource = Files;
                // When the listing is empty, Files is cleared and bound again and the prompt label
                // is shown.
                if (ClassCloud.data.classPan.files.Count == 0 && ClassCloud.data.classPan.folders.Count == 0)
                {
                    LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                    Files.Clear();
                    LstShowFile.ItemsSource = Files;
                }
                else
                {
                    LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }


        /// <summary>
        /// Returns the smallest pid in sortyunfile's personal folder list, or 0 when the list is
        /// empty; for pids 3, 1 and 5 it returns 1.
        /// </summary>
        private int Sort()
        {

            if (sortyunfile.data.personalPanTab.personPan.folderList.Count != 0)
            {
                int maxnum = sortyunfile.data.personalPanTab.personPan.folderList[0].pid;
                int minnum = sortyunfile.data.personalPanTab.personPan.folderList[0].pid;
                for (int i = 1; i < sortyunfile.data.personalPanTab.personPan.folderList.Count; i++)
                {
                    if (sortyunfile.data.personalPanTab.personPan.folderList[i].pid > maxnum)
                    {
                        maxnum = sortyunfile.data.personalPanTab.personPan.folderList[i].pid;
                    }
                    if (sortyunfile.data.personalPanTab.personPan.folderList[i].pid < minnum)
                    {
                        minnum = sortyunfile.data.personalPanTab.personPan.folderList[i].pid;
                    }
                }
                return minnum;
            }
            else
            {
                return 0;
            }
        }

        public void Down_MouseLeftButtonDown(string guid, int folderid, int folderpid, string openname)
        {
        }

        /// <summary>
        /// Goes up one folder. Trace with the second constructor: open folder 7 (n = 2, Record[2] =
        /// 7), then folder 9 (n = 3, Record[3] = 9). Back: n &gt; 2, so Record[3] = 0, n = 2,
        /// folder 7 is loaded, oldid = 7, oldpid = Record[1] = 0. Back again: n == 2, so n = 1 and
        /// Record[1], which is 0, loads the root. A third Back finds no '&gt;' in the route and
        /// stops.
        /// </summary>
        private void Back_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (n > 0)
            {
                int lastroute = Route.Text.LastIndexOf('>');
                // The route only has a '>' after a folder was opened, so at the start the stack is
                // left unchanged.
                if (lastroute < 0)
                {
                    return;
                }
                Route.Text = Route.Text.Substring(0, lastroute);
                if (n > 2)
                {
                    Record[n] = 0;
                    addnum(Record[--n]);
                    oldid = Record[n];
                    oldpid = Record[n - 1];
                }
                else if (n == 2)
                {
                    // With nothing chosen in CmbClassselet, which is the case outside mode 2,
                    // Record[2] keeps its value; the next folder opened writes that slot again
                    // either way.
                    if (!(CmbClassselet.SelectedIndex == -1))
                    {
                        Record[n] = 0;
                    }
                    addnum(Record[--n]);
                    oldid = Record[n];
                    oldpid = Record[n - 1];
                }
                else if (n < 2)
                {
                    // With the first constructor, n is 1 after one folder was opened; this loads
                    // Record[0] and, when n reaches 0, resets the first two slots and sets n back
                    // to 1, so the next folder opened goes into Record[2].
                    addnum(Record[--n]);
                    if (n == 0)
                    {
                        Record[1] = 0;
                        Record[0] = 0;
                        n++;
                    }
                }

            }
        }
        //文件上传
        private void UpLoadf(string fileExtension, double fsize)
        {
            // Records a local file for upload in UserDefinition.dtUpLoad and hands it to
            // UploadFile with a new row in the transfer page's upload list. fsize is in kilobytes.
            CloudYun cy = new CloudYun();
            // Keeps the text after the last backslash of the full path, so "C:\data\a.txt" gives
            // "a.txt".
            cy.fileName = fileExtension.Substring(fileExtension.LastIndexOf(@"\") + 1);
            long filesize = new System.IO.FileInfo(fileExtension).Length;
            // fsize arrives in kilobytes and is divided again, so the stored size is in megabytes
            // with two decimals: a file of 3,145,728 bytes arrives as 3072 and is stored as
            // "3.00".
            cy.fileSize = (fsize / 1024).ToString("F2");
            // The table lives in UserDefinition and so is shared by all pages; it is created with
            // its five text columns on first use and keeps one row per upload still running.
            if (UserDefinition.dtUpLoad == null)
            {
                UserDefinition.dtUpLoad = new DataTable();
                UserDefinition.dtUpLoad.Columns.Add("FileName", System.Type.GetType("System.String"));
                UserDefinition.dtUpLoad.Columns.Add("DiskType", System.Type.GetType("System.String"));
                UserDefinition.dtUpLoad.Columns.Add("Folder", System.Type.GetType("System.String"));
                UserDefinition.dtUpLoad.Columns.Add("Size", System.Type.GetType("System.String"));
                UserDefinition.dtUpLoad.Columns.Add("Schoolid", System.Type.GetType("System.String"));
                DataRow dr = UserDefinition.dtUpLoad.NewRow();
                dr["FileName"] = cy.fileName;
                dr["DiskType"] = numb.ToString();
                // The folder is recorded now, so a file is registered in the folder that was shown
                // when the upload started, even if the user has since moved to another folder.
                dr["Folder"] = oldid.ToString();
                dr["Size"] = cy.fileSize;
                dr["Schoolid"] = UserLogin.schoolid;
                UserDefinition.dtUpLoad.Rows.Add(dr);
            }
            else
            {
                DataRow dr = UserDefinition.dtUpLoad.NewRow();
                dr["FileName"] = cy.fileName;
                dr["DiskType"] = numb.ToString();
                dr["Folder"] = oldid.ToString();
                dr["Size"] = cy.fileSize;
                dr["Schoolid"] = UserLogin.schoolid;
                UserDefinition.dtUpLoad.Rows.Add(dr);
            }
            cy.localpath = fileExtension;
            cy.createTime = DateTime.Now;
            cy.type = 1;
            cy.upordown = 1;
            bool isRun = false;
            TreeViewItem lstitem = null;
            // The transfer page is the tab whose header is "4"; its Frame holds a NetDisk built in
            // mode 4.
            foreach (TabItem ti in UserDefinition.MainWindow.yunlist.Items)
            {
                if (ti.Header.ToString() == "4")
                {
                    Frame fe = (Frame)ti.Content;
                    _trandisk = (NetDisk)fe.Content;
                    lstitem = AddFile(cy);
                    _trandisk.FileTranUpdate.Items.Add(lstitem);
                    // UploadFile runs on this page, so the mode, class and URL come from this page
                    // while the progress row lives on _trandisk.
                    this.UploadFile(fileExtension, fsize, lstitem);
                    isRun = true;
                }
            }
            // With no transfer tab open, a new mode-4 page is created in a Frame and added to
            // yunlist before the row is added.
            if (!isRun)
            {
                TabItem tiw = new TabItem();
                tiw.Header = "4";
                _trandisk = new NetDisk(4, "最近文件");
                Frame newframe = new Frame();
                newframe.Content = _trandisk;
                tiw.Content = newframe;
                UserDefinition.MainWindow.yunlist.Items.Add(tiw);
                lstitem = AddFile(cy);
                _trandisk.FileTranUpdate.Items.Add(lstitem);
                this.UploadFile(fileExtension, fsize, lstitem);
            }
        }
        //拖拽上传
        private void FileUpload_Drop(object sender, DragEventArgs e)
        {
            // Uploads only after the user confirms; with several files dropped only the first path
            // is used.
            if (System.Windows.MessageBox.Show("你确定上传该文件吗!", "标题", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                string fattr = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
                // Size in bytes, divided below into kilobytes as UpLoadf expects.
                double filesize = new System.IO.FileInfo(fattr).Length;  //文件大小
                filesize = filesize / 1024;
                this.UpLoadf(fattr, filesize);
            }
            else
            {
                return;
            }
        }
        //菜单栏上传
        private void UpLoad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double number = 0.0;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "请选择要上传的文件";
            // The dialog offers only the listed extensions and a single file.
            openFileDialog.Filter = "文件|*.png;*.jpg;*.gif;*.txt;*.rtf;*.doc;*.docx;*.xls;*.xlsx;*.csv;*.pdf;*.rar;*.zip;*.pptx;*.ppt;*.pps;*.ppsx;";
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == true)
            {
                string safeFileName = openFileDialog.SafeFileName;
                if (safeFileName != null)
                {
                    string[] arrStr = safeFileName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    string type = arrStr[arrStr.Length - 1].ToLower();
                    string fattr = openFileDialog.FileName;
                    long filesize = new System.IO.FileInfo(fattr).Length;  //文件大小
                    // Kilobytes with two decimals: 1536 bytes gives "1.50", which is converted
                    // back to the double 1.5 for UpLoadf.
                    string fsize = (filesize / 1024.0).ToString("F2");
                    this.UpLoadf(fattr, Convert.ToDouble(fsize));
                    LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;

                }
            }
        }

        //下载
        private void Download_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs only for a file; a folder row has an empty guid.
            if (selectfileguid != "")
            {
                // From a context menu item the batch is only the row that opened the menu; from
                // elsewhere the batch is what selectmodel already holds from clicks and
                // checkboxes.
                if (sender is System.Windows.Controls.MenuItem)
                {
                    selectmodel.Clear();
                    selectmodel.Add(new FileSelectModel(selectfileguid, selectfolderid, selectfoldername));
                }
                // AddTransmissionProgress only prepares a record and posts its work to the
                // dispatcher, so the worker thread ends quickly.
                System.ComponentModel.BackgroundWorker bgw = new System.ComponentModel.BackgroundWorker();
                bgw.DoWork += (a, b) =>
                {
                    AddTransmissionProgress();
                };
                bgw.RunWorkerAsync();
            }
        }

        //NIM
        private void AddTransmissionProgress()
        {
            // Queues one download per file in selectmodel: each gets a row in the transfer page's
            // download list and a thread in list, whose Id is the row's index.
            dlf.ThreadNum = 3;
            dlf.doSendMsg += new DownLoadFile.dlgSendMsg(SendMsgHander);
            // One record object is reused for every file in the batch; AddFile reads its fields at
            // once, so each row gets the values set just before it.
            CloudYun conyun = new CloudYun();
            conyun.upordown = 0;
            conyun.guid = selectfileguid;
            conyun.fileName = selectfoldername;
            string local = UserDefinition.FilePath + "\\" + selectfoldername;
            conyun.fileSize = _selectfilesize;//文件字符串大小
            conyun.createTime = DateTime.Now;
            conyun.type = 1;
            conyun.upordown = 0;
            conyun.createTime = DateTime.Now;
            System.Windows.Controls.TreeViewItem tvwi = null;
            // The rows and the tab must be created on the UI thread, so the rest runs through the
            // dispatcher while this method returns.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
                {
                    bool isRun = false;
                    foreach (TabItem ti in UserDefinition.MainWindow.yunlist.Items)
                    {
                        if (ti.Header.ToString() == "4")
                        {
                            Frame fe = (Frame)ti.Content;
                            _trandisk = (NetDisk)fe.Content;
                            foreach (FileSelectModel fo in selectmodel)
                            {
                                // Download URL for one file: the school's base URL, the download
                                // path and the file guid.
                                string url = UserLogin.schoolUrl + @"/Filedown/YunFileDown?guid=" + fo.FileGuid;
                                string filename = fo.FileName;
                                string single = UserDefinition.FilePath;
                                conyun.guid = fo.FileGuid;
                                conyun.fileName = filename;
                                // Saves into UserDefinition.FilePath under the plain file name;
                                // LocalDownloadPath drops any directory part of the name.
                                conyun.localpath = LocalDownloadPath(single, filename);
                                tvwi = AddFile(conyun);
                                _trandisk.FileTranDownLoad.Items.Add(tvwi);
                                // The row was just added, so Count - 1 is its index; Count can't
                                // be 0 here.
                                AddDown(url, conyun.localpath, _trandisk.FileTranDownLoad.Items.Count == 0 ? 0 : _trandisk.FileTranDownLoad.Items.Count - 1);
                            }
                            // The first thread starts only while no download of the batch has
                            // finished; later ones are started one by one from DownloadNew's
                            // completion handler. StartDownAt ignores a thread that has already
                            // started, so calling this while the first download runs does nothing.
                            if (downloadnum == 0)
                            {
                                StartDownAt(0);
                            }
                            UserDefinition.MainWindow.trans.Visibility = System.Windows.Visibility.Visible;
                            UserDefinition.MainWindow.RotateTransferIcon();
                            isRun = true;
                            break;
                        }
                    }
                    // With no transfer tab, a new mode-4 page is created in a Frame, added to
                    // yunlist, and the batch is queued the same way as above.
                    if (!isRun)
                    {
                        TabItem tiw = new TabItem();
                        tiw.Header = "4";
                        _trandisk = new NetDisk(4, "最近文件");
                        Frame newframe = new Frame();
                        newframe.Content = _trandisk;
                        tiw.Content = newframe;
                        UserDefinition.MainWindow.yunlist.Items.Add(tiw);
                        foreach (FileSelectModel fo in selectmodel)
                        {
                            string url = UserLogin.schoolUrl + @"/Filedown/YunFileDown?guid=" + fo.FileGuid;
                            string filename = fo.FileName;
                            string single = UserDefinition.FilePath;
                            conyun.guid = fo.FileGuid;
                            conyun.fileName = filename;
                            conyun.localpath = LocalDownloadPath(single, filename);
                            tvwi = AddFile(conyun);
                            _trandisk.FileTranDownLoad.Items.Add(tvwi);
                            AddDown(url, conyun.localpath, _trandisk.FileTranDownLoad.Items.Count == 0 ? 0 : _trandisk.FileTranDownLoad.Items.Count - 1);
                        }
                        if (downloadnum == 0)
                        {
                            StartDownAt(0);
                        }
                        UserDefinition.MainWindow.trans.Visibility = System.Windows.Visibility.Visible;
                        UserDefinition.MainWindow.RotateTransferIcon();
                    }
                }));
        }
        /// <summary>
        /// Turns messages from dlf into updates of the transfer page's download rows. msg.Id is the
        /// row's index in FileTranDownLoad. Each update is posted to the dispatcher because the
        /// message comes from the helper's own thread.
        /// </summary>
        private void SendMsgHander(DownMsg msg)
        {
            switch (msg.Tag)
            {
                case DownStatus.Start:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranSpeed = "开始下载";
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).FileSize = msg.LengthInfo;
                    }));
                    break;
                case DownStatus.GetLength:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranSpeed = "连接成功";
                    }));
                    break;
                case DownStatus.End:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranSpeed = "下载完成";
                        // On End the row is removed, the finished download is written to SQLite
                        // and shown at the top of the completed list.
                        _trandisk.FileTranDownLoad.Items.RemoveAt(msg.Id);
                        CloudYun conyun = new CloudYun();
                        conyun.fileName = msg.Name;
                        conyun.fileSize = msg.LengthInfo;
                        conyun.createTime = DateTime.Now;
                        conyun.upordown = 0;
                        SQLiteConnect.fillCloud(conyun);
                        if (_trandisk.FileTranOver.Items.Count == 0)
                        {
                            _trandisk.FileTranOver.Items.Add(FileTranRecord(conyun));
                        }
                        else
                        {
                            _trandisk.FileTranOver.Items.Insert(0, FileTranRecord(conyun));
                        }
                        // The transfer icon in the main window is hidden only when neither
                        // downloads nor uploads remain.
                        if (_trandisk.FileTranDownLoad.Items.Count == 0 && _trandisk.FileTranUpdate.Items.Count == 0)
                        {
                            UserDefinition.MainWindow.trans.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }));
                    break;
                case DownStatus.DownLoad:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        // Progress arriving after the last row was removed is dropped.
                        if (_trandisk.FileTranDownLoad.Items.Count == 0) return;
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranPar = msg.Progress;
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranSpeed = msg.SizeInfo;
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranSpeed += " / " + msg.SpeedInfo;
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[msg.Id]).Header).TranSpeed = "下载中";
                    }));
                    break;
                case DownStatus.Error:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)FileTranDownLoad.Items[msg.Id]).Header).TranSpeed = msg.ErrMessage;
                    }));
                    break;
            }
        }
        //删除
        #region 删除

        private void Deletefile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Deletefile_fun();

        }


        /// <summary>
        /// In modes 1 and 2, files are deleted in one batch from selectmodel, while a folder is
        /// deleted alone after confirmation and the current folder is reloaded. Mode 3 deletes only
        /// the last selected row. Other modes do nothing.
        /// </summary>
        public void Deletefile_fun()
        {
            switch (numb)
            {
                case 1:
                case 2:
                    if (selectfileguid != "")
                    {
                        // Operation joins the ids of every file in selectmodel; with none picked
                        // the method ends here without calling the server.
                        string ids = Operation();
                        if (string.IsNullOrEmpty(ids))
                            return;
                        AccountManage.ProDelete("ids=" + ids + "&schoolId=" + UserLogin.schoolid); //批量删除文件或文件夹
                        // 1000 makes addnum reload oldid, the folder shown.
                        addnum(1000);
                    }
                    else
                    {
                        MessageBoxResult msgresult = System.Windows.MessageBox.Show("你将删除的是文件夹!", "标题", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (msgresult == MessageBoxResult.Yes)
                        {
                            // A folder is deleted by its id after the user confirms; declining
                            // leaves everything as it is.
                            AccountManage.ProDeleteFolder(selectfolderid);
                            addnum(1000);
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
                case 3:
                    if (selectfileguid != "")
                    {
                        // For a file row selectfolderid holds the file's own id, so this deletes
                        // that one file.
                        AccountManage.SchoolFileDelete("", selectfolderid);
                        addnum(1000);
                    }
                    else
                    {
                        MessageBoxResult msgresult = System.Windows.MessageBox.Show("你将删除的是文件夹!", "标题", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (msgresult == MessageBoxResult.Yes)
                        {
                            AccountManage.DeleteSchoolFolder("", selectfolderid);
                            // After a folder is deleted in mode 3 the list goes back to the root
                            // rather than reloading the folder shown.
                            addnum(0);
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 返回批量要删除文件id，要删除时传入
        /// </summary>
        /// <returns>批量文件ID</returns>
        private string Operation()
        {
            // Joins the FileIds of selectmodel with commas and drops the last comma: ids "12" and
            // "15" give "12,15"; an empty selection gives "".
            string ids = "";

            for (int i = 0; i < selectmodel.Count; i++)
            {
                ids = ids + selectmodel[i].FileIds + ",";
            }
            if (ids.Length > 0)
            {
                ids = ids.Substring(0, ids.Length - 1);
            }
            if (string.IsNullOrEmpty(ids))
            {
                return "";
            }
            else
            {
                return ids;
            }
        }
        #endregion
        //新建文件夹
        private void NewFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Asks for a folder name and creates it inside oldid, the folder shown, for the
            // current mode, then reloads that folder.
            switch (numb)
            {
                case 1:
                    // The name comes back through the static NewFile.backnewfilename; an empty
                    // value means nothing is created.
                    NewFile.ShowDialog(1, "newfile", "", UserDefinition.MainWindow);
                    if (!string.IsNullOrEmpty(NewFile.backnewfilename))
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("folderName", NewFile.backnewfilename);
                        // The new folder's parent is the folder now shown.
                        dic.Add("pid", oldid.ToString());
                        dic.Add("ownnerType", "1");
                        string postdata = PackReflectionEntity.DictionaryJson(dic);
                        AccountManage.GetAddFolder(postdata, UserLogin.schoolid);
                        LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                    }
                    break;
                case 2:
                    NewFile.ShowDialog(2, "newfile", "", UserDefinition.MainWindow);
                    if (!string.IsNullOrEmpty(NewFile.backnewfilename))
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("folderName", NewFile.backnewfilename);
                        dic.Add("pid", oldid.ToString());
                        dic.Add("ownnerType", "2");
                        dic.Add("OwnnerClass", OwnnerClass.ToString());
                        dic.Add("schoolId", UserLogin.schoolid);
                        string postdata = PackReflectionEntity.DictionaryJson(dic);
                        AccountManage.GetAddFolder(postdata, UserLogin.schoolid);
                        LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                    }

                    break;
                case 3:
                    NewFile.ShowDialog(3, "newfile", "", UserDefinition.MainWindow);
                    if (!string.IsNullOrEmpty(NewFile.backnewfilename))
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        // Mode 3 uses capitalised keys and a separate call, with the school id
                        // sent as both owner school and school.
                        dic.Add("FolderName", NewFile.backnewfilename);
                        dic.Add("Pid", oldid.ToString());
                        dic.Add("OwnnerType", "3");
                        dic.Add("ownnerSchoolId", UserLogin.schoolid);
                        dic.Add("schoolId", UserLogin.schoolid);
                        string postdata = PackReflectionEntity.DictionaryJson(dic);
                        AccountManage.AddSchoolFolder(postdata);
                        LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                    }
                    break;
            }
            // Reloads the folder shown in every mode, including after a cancelled dialog.
            addnum(oldid);
        }
        //发送文件
        private void Sendout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        //转移文件
        private void Transfer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // "true" means move; the event is marked handled so it stops here.
            TransferFile("true");
            e.Handled = true;
        }
        private void CopyFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TransferFile("false");
        }
        /// <summary>
        /// Moves ("true") or copies ("false") the picked files into a folder chosen in FolderList,
        /// then reloads the folder shown after a move.
        /// </summary>
        public void TransferFile(string MoveCopy)
        {
            string ids = "";
            if (MoveCopy == "true")
            {
                FolderList.ShowDialog(numb, "transfer", OwnnerClass, UserDefinition.MainWindow);
            }
            else
            {
                FolderList.ShowDialog(numb, "copy", OwnnerClass, UserDefinition.MainWindow);
            }
            string foldfilepath = "";
            // FolderList reports its choice through static fields: transferpath is checked first,
            // then copypath; with neither set, the user cancelled and nothing is sent.
            if (!string.IsNullOrEmpty(FolderList.transferpath))
            {
                foldfilepath = FolderList.transferpath;
            }
            else if (!string.IsNullOrEmpty(FolderList.copypath))
            {
                foldfilepath = FolderList.copypath;
            }
            else
            {
                return;
            }
            // Modes 1 and 3 need at least one entry in selectmodel; with none the method ends
            // here.
            ids = Operation();
            if (string.IsNullOrEmpty(ids))
            {
                return;
            }
            switch (numb)
            {
                case 1:
                    Dictionary<string, string> dic1 = new Dictionary<string, string>();
                    // IsCopy is the inverse of MoveCopy: a move sends "false", a copy sends
                    // "true".
                    dic1.Add("IsCopy", MoveCopy == "true" ? "false" : "true");
                    dic1.Add("FileIds", ids);
                    // Source and target folders go together as "source,target", for example "4,9"
                    // when moving out of folder 4 into folder 9.
                    dic1.Add("ClassIds", oldid + "," + foldfilepath);
                    dic1.Add("ToPersonal", "true");
                    dic1.Add("schoolId", UserLogin.schoolid);
                    string dastr = PackReflectionEntity.DictionaryJson(dic1);
                    AccountManage.PostJsonMoveOrCopy(dastr);
                    break;
                case 2:
                    Dictionary<string, string> dic2 = new Dictionary<string, string>();
                    // Mode 2 sends one file, the last chosen row's guid, and passes MoveCopy as
                    // isMove as is.
                    dic2.Add("fileGuid", selectfileguid);
                    dic2.Add("ownnerID", UserLogin.nameid);
                    dic2.Add("ownnerClassID", OwnnerClass.ToString());
                    dic2.Add("ownnerType", "2");
                    dic2.Add("isMove", MoveCopy);
                    dic2.Add("folderId", foldfilepath);
                    string dastr2 = PackReflectionEntity.DictionaryJson(dic2);
                    AccountManage.FileMoveTo(dastr2);
                    break;
                case 3:
                    Dictionary<string, string> dic3 = new Dictionary<string, string>();
                    dic3.Add("IsCopy", MoveCopy == "true" ? "false" : "true");
                    // Mode 3 sends one id, the last chosen row's, in FileIds.
                    dic3.Add("FileIds", selectfolderid);
                    dic3.Add("ClassIds", oldid + "," + foldfilepath);
                    dic3.Add("ToPersonal", "true");
                    dic3.Add("schoolId", UserLogin.schoolid);
                    string dastr3 = PackReflectionEntity.DictionaryJson(dic3);
                    AccountManage.PostJsonMoveOrCopy(dastr3);
                    break;
            }
            // Only a move reloads the folder shown; after a copy the list is left as it is.
            if (MoveCopy == "true")
            {
                addnum(oldid);
            }
        }

        //刷新
        private void RefreshYF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reloads the folder shown and then calls the main window's GetYnuPanWork.
            addnum(oldid);
            UserDefinition.MainWindow.GetYnuPanWork();
        }

        //重命名
        private void renamefile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the rename dialog with the chosen row's name; the same id key is sent for file
            // rows and folder rows.
            NewFile.ShowDialog(numb, "rename", selectfoldername, UserDefinition.MainWindow);
            if (NewFile.ThisDialogResult)
            {
                if (!string.IsNullOrEmpty(NewFile.backnewfilename))
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("id", selectfolderid.ToString());
                    dic.Add("folderName", NewFile.backnewfilename);
                    dic.Add("schoolId", UserLogin.schoolid);
                    string postdata = PackReflectionEntity.DictionaryJson(dic);
                    SmartCampusModel.ReturnState state = AccountManage.GetEditFolder(postdata, UserLogin.schoolid);
                    if (state.status == 1)
                    {
                        // The menu item's parent is the ContextMenu, and its placement target is
                        // the TextBlock the menu opened from, set in filefun_MouseLeftButtonDown;
                        // the name shown is the third child of that TextBlock's Grid, so only that
                        // row's text changes, without reloading.
                        object target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                        TextBlock textBlock = target as TextBlock;
                        Grid ababb = (Grid)textBlock.Parent;
                        ((TextBlock)ababb.Children[2]).Text = NewFile.backnewfilename;
                    }
                }
            }
            else
            {
            }
        }


        //打开文件
        private void showFile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens a folder on double-click; a file row is only recorded as chosen. Any error is
            // shown as a message.
            try
            {
                allfileselect.IsChecked = false;
                selectfileindex = LstShowFile.SelectedIndex;

                if (selectfileindex == -1)
                {
                    return;
                }
                object truefile = LstShowFile.SelectedItem;
                selectfileguid = ((YunFile)truefile).FileGuid;
                selectfolderid = ((YunFile)truefile).FolderId;
                selectfoldername = ((YunFile)truefile).FileName;
                selectfilepid = ((YunFile)truefile).FolderPid;
                selectfiletype = (((YunFile)truefile).OwnnerType).ToString();
                // Mode 5 never navigates into folders.
                if (numb != 5)
                {
                    if (selectfileguid == "" || selectfileguid == null) //打开文件夹
                    {
                        // Pushes the folder on the navigation stack before loading it, so Back can
                        // return; oldid becomes this folder and oldpid its parent.
                        Record[++n] = Convert.ToInt32(selectfolderid);
                        oldid = Convert.ToInt32(selectfolderid);
                        oldpid = Convert.ToInt32(selectfilepid);
                        addnum(oldid);
                        // Back_MouseLeftButtonDown cuts the route at the last '>', so each level
                        // adds exactly one '>'.
                        Route.Text += ">" + selectfoldername;
                    }
                }
                // The double-click replaces the batch with nothing picked.
                selectmodel.Clear();

            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        //文件分享，重命名，删除，文件下载
        private void filefun_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handles a click on a row's action text: picks that row only, reads its values and
            // trims and shows its context menu.
            allfileselect.IsChecked = false;
            System.Windows.Controls.TextBlock txt = sender as System.Windows.Controls.TextBlock;
            System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)txt.Parent;
            // Clears every row's FileSelect flag before this row's checkbox is checked, so one row
            // stays picked.
            foreach (YunFile yf in LstShowFile.Items)
            {
                yf.FileSelect = false;
            }
            ((System.Windows.Controls.CheckBox)grid.Children[0]).IsChecked = true;
            // The row template is read by position: child 0 is the checkbox, 2 the name, 4 the
            // size, 7 the guid, 8 the id, 9 the parent id and 10 the owner type. Reordering the
            // template's children breaks every handler that reads these indexes.
            selectfileguid = ((TextBlock)grid.Children[7]).Text;
            selectfolderid = ((TextBlock)grid.Children[8]).Text;
            selectfoldername = ((TextBlock)grid.Children[2]).Text;
            selectfilepid = ((TextBlock)grid.Children[9]).Text;
            selectfiletype = ((TextBlock)grid.Children[10]).Text;
            _selectfilesize = ((TextBlock)grid.Children[4]).Text;
            // A left click opens the menu by code; WPF opens it by itself only on a right click.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Controls.ContextMenu cp = txt.ContextMenu;
                // For a folder row four items are removed from position 1, and for a file row the
                // item at position 5; the count check skips the removal once the menu already has
                // 3 or 6 items, so repeated clicks on the same row remove nothing more.
                if (((TextBlock)grid.Children[7]).Text == "")
                {
                    if (txt.ContextMenu.Items.Count != 3 && cp.Items.Count != 3)
                    {
                        txt.ContextMenu.Items.RemoveAt(1);
                        txt.ContextMenu.Items.RemoveAt(1);
                        txt.ContextMenu.Items.RemoveAt(1);
                        txt.ContextMenu.Items.RemoveAt(1);
                    }
                }
                else
                {
                    if (txt.ContextMenu.Items.Count != 6 && cp.Items.Count != 6)
                    {
                        txt.ContextMenu.Items.RemoveAt(5);
                    }
                }
                cp.PlacementTarget = txt;
                // The menu opens below the text, moved right by the menu's width of 78.
                cp.Margin = new Thickness(78, 0, 0, 0);
                cp.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                cp.IsOpen = true;
            }
            // On a right click only the trimming is done; the menu opens through WPF's own
            // right-click handling.
            if (e.RightButton == MouseButtonState.Pressed)
            {

                if (((TextBlock)grid.Children[7]).Text == "")
                {
                    if (txt.ContextMenu.Items.Count != 3)
                    {
                        txt.ContextMenu.Items.RemoveAt(1);
                        txt.ContextMenu.Items.RemoveAt(1);
                        txt.ContextMenu.Items.RemoveAt(1);
                        txt.ContextMenu.Items.RemoveAt(1);
                    }
                }
                else
                {
                    if (txt.ContextMenu.Items.Count != 6)
                    {
                        txt.ContextMenu.Items.RemoveAt(5);
                    }
                }
            }
            // Whatever the button, the batch becomes this one row.
            selectmodel.Clear();
            selectmodel.Add(new FileSelectModel(selectfileguid, selectfolderid, selectfoldername));
        }

        /// <summary>
        /// Builds a six-item menu, stores it in the static contextmenu field and returns it; each
        /// call builds new items.
        /// </summary>
        private static ContextMenu rightButtonMenu()
        {

            MenuItem opfile = new MenuItem();
            opfile.Header = "打开";
            MenuItem downfile = new MenuItem();
            downfile.Header = "下载";
            MenuItem shareFile = new MenuItem();
            shareFile.Header = "转移";
            MenuItem shareFile1 = new MenuItem();
            shareFile1.Header = "发送";
            MenuItem copyfile = new MenuItem();
            copyfile.Header = "复制到";
            MenuItem renameFile = new MenuItem();
            renameFile.Header = "重命名";
            MenuItem deleteFile = new MenuItem();
            deleteFile.Header = "删除";

            contextmenu = new ContextMenu();
            contextmenu.Width = 78;
            contextmenu.Items.Add(opfile);
            contextmenu.Items.Add(downfile);
            contextmenu.Items.Add(shareFile);
            contextmenu.Items.Add(shareFile1);
            contextmenu.Items.Add(renameFile);
            contextmenu.Items.Add(deleteFile);
            return contextmenu;
        }

        //文件面板
        private void fileselect_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles a file row's checkbox by code and adds it to or removes it from selectmodel;
            // a click on a folder row's checkbox changes nothing, so folders can't join a batch
            // this way.
            allfileselect.IsChecked = false;
            System.Windows.Controls.CheckBox che = sender as System.Windows.Controls.CheckBox;
            System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)che.Parent;
            selectfileguid = ((TextBlock)grid.Children[7]).Text;
            selectfolderid = ((TextBlock)grid.Children[8]).Text;
            selectfoldername = ((TextBlock)grid.Children[2]).Text;
            selectfilepid = ((TextBlock)grid.Children[9]).Text;
            selectfiletype = ((TextBlock)grid.Children[10]).Text;
            _selectfilesize = ((TextBlock)grid.Children[4]).Text;
            if (selectfileguid != "")
            {
                if (((CheckBox)grid.Children[0]).IsChecked.Value)
                {
                    ((CheckBox)grid.Children[0]).IsChecked = false;
                    // The entry is found by guid, the file's unique key in the batch.
                    selectmodel.RemoveAt(selectmodel.FindIndex(x => x.FileGuid == selectfileguid));
                }
                else
                {
                    ((CheckBox)grid.Children[0]).IsChecked = true;
                    selectmodel.Add(new FileSelectModel(selectfileguid, selectfolderid, selectfoldername));
                }
            }
            // Marking the preview event handled keeps the mouse-down from reaching the CheckBox
            // and the list, so the toggle above is the only change.
            e.Handled = true;
        }


        //单击选中SelectionChanged
        private void showFile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A plain selection picks exactly one row: every FileSelect flag is cleared, the
            // selected row is flagged and selectmodel holds only that row.
            allfileselect.IsChecked = false;
            foreach (YunFile yf in LstShowFile.Items)
            {
                yf.FileSelect = false;
            }
            selectfileindex = LstShowFile.SelectedIndex;
            // SelectedIndex is -1 when the list is cleared or rebound during a reload, and then
            // nothing is picked.
            if (selectfileindex == -1)
            {
                return;
            }
            selectmodel.Clear();
            object truefile = LstShowFile.SelectedItem;
            ((YunFile)truefile).FileSelect = true;
            selectfileguid = ((YunFile)truefile).FileGuid;
            selectfolderid = ((YunFile)truefile).FolderId;
            selectfoldername = ((YunFile)truefile).FileName;
            selectfilepid = ((YunFile)truefile).FolderPid;
            selectfiletype = (((YunFile)truefile).OwnnerType).ToString();
            selectmodel.Add(new FileSelectModel(selectfileguid, selectfolderid, selectfoldername));
        }

        //打开文件
        private void Openfile_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The context menu's open item: reads the row the menu opened from and, outside mode
            // 5, enters it when it is a folder, the same way as a double-click.
            try
            {
                // The menu item's parent is the ContextMenu, whose placement target is the row's
                // action TextBlock.
                var target = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
                TextBlock textBlock = target as TextBlock;
                Grid grid = (Grid)textBlock.Parent;
                object truefile = LstShowFile.SelectedItem;
                selectfileguid = ((TextBlock)grid.Children[7]).Text;
                selectfolderid = ((TextBlock)grid.Children[8]).Text;
                selectfoldername = ((TextBlock)grid.Children[2]).Text;
                selectfilepid = ((TextBlock)grid.Children[9]).Text;
                selectfiletype = (((TextBlock)grid.Children[10]).Text).ToString();
                if (numb != 5)
                {
                    if (((TextBlock)grid.Children[7]).Text == "") //打开文件夹
                    {
                        Record[++n] = Convert.ToInt32(selectfolderid);
                        oldid = Convert.ToInt32(selectfolderid);
                        oldpid = Convert.ToInt32(selectfilepid);
                        addnum(oldid);
                        Route.Text += ">" + selectfoldername;
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #region 更换按钮鼠标经过图片
        /// <summary>
        /// The back and refresh images switch to their highlighted pictures while the mouse is over
        /// them.
        /// </summary>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            back.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/YunImage/SelectPreBtn.png", UriKind.RelativeOrAbsolute));
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            back.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/YunImage/PreBtn.png", UriKind.RelativeOrAbsolute));
        }
        private void RefreshYF_MouseEnter(object sender, MouseEventArgs e)
        {
            RefreshYf.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/selectrefresh.png", UriKind.RelativeOrAbsolute));
        }

        private void RefreshYF_MouseLeave(object sender, MouseEventArgs e)
        {
            RefreshYf.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/refresh.png", UriKind.RelativeOrAbsolute));
        }
        #endregion


        //搜索框单击搜索
        private void SearchFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Searches the current mode's store by keyword from folder 0 and lists only the
            // matching files; an empty search box reloads the root instead.
            if (search.Text != "")
            {
                switch (numb)
                {
                    case 1:
                        Files.Clear();
                        // search=99 with a keyword asks for a search instead of a folder listing.
                        string dastr = "folderId=0" + "&search=99" + "&keyword=" + search.Text;
                        SearchPersonalCloud personalResult = AccountManage.GetSearchPerYun(dastr);
                        // Only status 1 changes the list; any other status leaves it and the
                        // prompt as they were.
                        if (personalResult.status == 1)
                        {
                            if (personalResult.data.files.Count == 0)
                            {
                                LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                                LblFilePrompt.Content = "未搜索到相关文件...";
                            }
                            else
                            {
                                LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                                for (int i = 0; i < personalResult.data.files.Count; i++)
                                {
                                    filetypesign = personalResult.data.files[i].fileName.Substring(personalResult.data.files[i].fileName.IndexOf(".") + 1).ToLower();
                                    // In search rows FolderId holds the file's folderID, the
                                    // folder that contains it, and FolderPid is empty, unlike the
                                    // rows addnum builds; the size is the raw number formatted
                                    // with one decimal.
                                    Files.Add(new YunFile
                                    {
                                        FileIco = CommonInfo.FileTypeImage(filetypesign),
                                        FileName = personalResult.data.files[i].fileName,
                                        FileCreator = personalResult.data.files[i].ownnerName,
                                        FileSize = String.Format("{0:N1}", personalResult.data.files[i].fileSize),
                                        FilesCreaterTime = personalResult.data.files[i].createTime.ToShortDateString(),
                                        FileGuid = personalResult.data.files[i].guid,
                                        FolderId = personalResult.data.files[i].folderID.ToString(),
                                        FolderPid = "",
                                        OwnnerType = personalResult.data.files[i].ownnerType
                                    });
                                }
                                LstShowFile.ItemsSource = Files;
                            }
                        }
                        break;
                    case 2:
                        // The class search runs within OwnnerClass, the class chosen now.
                        string dastr2 = "folderId=0" + "&classId=" + OwnnerClass.ToString() + "&keyword=" + search.Text + "&search=99" + "&usertype=teacher" + "&schoolId=" + UserLogin.schoolid;
                        SearchPublicYun classResult = AccountManage.GetPublicYun(dastr2);
                        // In modes 2 and 3 Files is cleared only when results arrive, so with no
                        // match the previous list stays visible under the prompt text.
                        if (classResult.status == 1)
                        {
                            if (classResult.data.classPan.files.Count == 0)
                            {
                                LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                                LblFilePrompt.Content = "未搜索到相关文件...";
                            }
                            else
                            {
                                Files.Clear();
                                LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                                for (int i = 0; i < classResult.data.classPan.files.Count; i++)
                                {
                                    filetypesign = classResult.data.classPan.files[i].fileName.Substring(classResult.data.classPan.files[i].fileName.IndexOf(".") + 1).ToLower();
                                    Files.Add(new YunFile
                                    {
                                        FileIco = CommonInfo.FileTypeImage(filetypesign),
                                        FileName = classResult.data.classPan.files[i].fileName,
                                        FileCreator = classResult.data.classPan.files[i].ownnerName,
                                        FileSize = String.Format("{0:N1}", classResult.data.classPan.files[i].fileSize),
                                        FileGuid = classResult.data.classPan.files[i].guid,
                                        FolderId = classResult.data.classPan.files[i].folderID.ToString(),
                                        FolderPid = "",
                                        OwnnerType = classResult.data.classPan.files[i].ownnerType
                                    });
                                }
                                LstShowFile.ItemsSource = Files;
                            }
                        }
                        break;

                    case 3:
                        // The school search sends the keyword and school id with search=99, like
                        // the class search.
                        string dast = "folderId=0" + "&keyword=" + search.Text + "&search=99" + "&schoolId=" + UserLogin.schoolid;
                        SearchPersonalCloud schoolResult = AccountManage.GetSchoolCloud(dast);
                        if (schoolResult.status == 1)
                        {
                            if (schoolResult.data.files.Count == 0)
                            {
                                LblFilePrompt.Visibility = System.Windows.Visibility.Visible;
                                LblFilePrompt.Content = "未搜索到相关文件...";
                            }
                            else
                            {
                                Files.Clear();
                                LblFilePrompt.Visibility = System.Windows.Visibility.Hidden;
                                for (int i = 0; i < schoolResult.data.files.Count; i++)
                                {
                                    filetypesign = schoolResult.data.files[i].fileName.Substring(schoolResult.data.files[i].fileName.IndexOf(".") + 1).ToLower();
                                    Files.Add(new YunFile
                                    {
                                        FileIco = CommonInfo.FileTypeImage(filetypesign),
                                        FileName = schoolResult.data.files[i].fileName,
                                        FileCreator = schoolResult.data.files[i].ownnerName,
                                        FileSize = String.Format("{0:N1}", schoolResult.data.files[i].fileSize),
                                        FilesCreaterTime = schoolResult.data.files[i].createTime.ToShortDateString(),
                                        FileGuid = schoolResult.data.files[i].guid,
                                        FolderId = schoolResult.data.files[i].folderID.ToString(),
                                        FolderPid = "",
                                        OwnnerType = schoolResult.data.files[i].ownnerType
                                    });
                                }
                                LstShowFile.ItemsSource = Files;
                            }
                        }
                        break;
                }
            }
            else
            {
                // An empty search box goes back to the root listing.
                addnum(0);

            }
        }

        //最近文件传输里的转移，复制，删除
        #region 最近文件传输

        //最近传输下载栏发生SizeChanged事件
        private void FileTranDownLoad_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rows get their width from FileTran when they are created, possibly 0 before layout;
            // these three handlers fit every row again when a list's size changes, with each item
            // 20 wider than its content to cover the item's -20 left margin.
            if (FileTranDownLoad.Items.Count != 0)
            {
                foreach (System.Windows.Controls.TreeViewItem inl in FileTranDownLoad.Items)
                {
                    inl.Width = FileTran.ActualWidth + 20;
                    CustomControl.TransferFiles tf = inl.Header as CustomControl.TransferFiles;
                    tf.Width = FileTran.ActualWidth;
                }
            }
        }

        //最近传输完成栏发生SizeChanged事件
        private void FileTranOver_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (FileTranOver.Items.Count != 0)
            {
                foreach (System.Windows.Controls.TreeViewItem inl in FileTranOver.Items)
                {
                    inl.Width = FileTran.ActualWidth + 20;
                    CustomControl.TransferComplete tf = inl.Header as CustomControl.TransferComplete;
                    tf.Width = FileTran.ActualWidth;
                }
            }
        }

        //最近传输上传栏发生SizeChanged事件
        private void FileTranUpdate_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (FileTranUpdate.Items.Count != 0)
            {
                foreach (System.Windows.Controls.TreeViewItem inl in FileTranUpdate.Items)
                {
                    inl.Width = FileTran.ActualWidth + 20;
                    CustomControl.TransferFiles tf = inl.Header as CustomControl.TransferFiles;
                    tf.Width = FileTran.ActualWidth;
                }
            }
        }
        #endregion

        //全选按钮选中和全选中文件
        private void Fileselect_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the box picks every file row and rebuilds selectmodel from them; folder
            // rows have no guid and are left out.
            if ((bool)allfileselect.IsChecked == true)
            {
                selectmodel.Clear();
                foreach (YunFile yf in LstShowFile.Items)
                {
                    if (!string.IsNullOrEmpty(yf.FileGuid))
                    {
                        yf.FileSelect = true;
                        selectmodel.Add(new FileSelectModel(yf.FileGuid, yf.FolderId, yf.FileName));
                    }
                }
            }
            else
            {
                // Unchecking clears every row's flag and empties the batch.
                foreach (YunFile yf in LstShowFile.Items)
                {
                    yf.FileSelect = false;
                    selectmodel.Clear();
                }
            }
        }


        #region  文件操作（文件上传下载）
        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="address"></param>
        public void UploadFile(string address, double fsize, System.Windows.Controls.TreeViewItem lstitem)
        {
            // Starts an asynchronous upload of the file at address to the current mode's endpoint.
            // The completion handler registers the uploaded file with the store, using the row
            // saved in dtUpLoad, writes an SQLite record and refreshes the lists.
            try
            {
                // The body runs on the dispatcher thread, so WebClient raises its progress and
                // completion events there and the handlers below can touch controls directly.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
            {
                string uploadUrl = "";
                double number = 0.0;
                number = fsize;
                byte[] backbyte = null;
                string uploadback = "";

                UploadBackInfo infoback = null;
                // The endpoint depends on the mode; mode 2 adds OwnnerClass, and the school id is
                // appended when the upload starts.
                switch (numb)
                {
                    case 1:
                        uploadUrl = "/api/CloudPan/PanUploadFiles?userid=" + UserLogin.nameid + "&schoolid=";
                        break;
                    case 2:
                        uploadUrl = "/api/CloudPan/ClassPanUploadFiles?userid=" + UserLogin.nameid + "&classid=" + OwnnerClass.ToString() + "&schoolid=";
                        break;
                    case 3:
                        uploadUrl = "/api/CloudPan/SchoolPanUploadFiles?userid=" + UserLogin.nameid + "&schoolid=";
                        break;
                }
                WebClient mywebclient = new WebClient();
                // Sends the current Windows user's default credentials with the request.
                mywebclient.Credentials = CredentialCache.DefaultCredentials;//获取或设置用于对向 Internet 资源的请求进行身份验证的网络凭据

                mywebclient.UploadProgressChanged += (a, b) =>
                {
                    double bytesIn = b.BytesSent;
                    double totalBytes = b.TotalBytesToSend;
                    // Percent of bytes sent: 512 of 2048 bytes gives 25.
                    double percentage = bytesIn * 100 / totalBytes;
                    _tf.Probar = percentage;
                    upload.Percentage = b.ProgressPercentage;
                    ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranUpdate.Items[0]).Header).TranPar = percentage;
                };
                mywebclient.UploadFileCompleted += (a, b) =>
                {
                    try
                    {
                        // The first row of the transfer page's upload list is removed when any
                        // upload finishes.
                        _trandisk.FileTranUpdate.Items.Remove(_trandisk.FileTranUpdate.Items[0]);
                        int x = 0;
                        _trandisk.FileTranDownLoad.Items.Remove(lstitem);
                        // Reading Result throws when the upload failed; the catch below then shows
                        // a message and the row in dtUpLoad stays.
                        backbyte = b.Result;
                        uploadback = System.Text.Encoding.UTF8.GetString(backbyte);
                        peryunfile = PackReflectionEntity.Deserialize<UploadBackInfo>(uploadback);  //反序列化回传值
                        // The saved row is found by the file name the server returns; when no row
                        // matches, x stays 0 and the first row's values are used.
                        for (int i = 0; i < UserDefinition.dtUpLoad.Rows.Count; i++)
                        {
                            if (UserDefinition.dtUpLoad.Rows[i][0].ToString() == peryunfile.data.fileName)
                            {
                                x = i;
                                break;
                            }
                        }
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        // Size, folder and school come from the row saved when the upload started,
                        // not from the page's current state.
                        dic.Add("fileSize", UserDefinition.dtUpLoad.Rows[x][3].ToString());
                        dic.Add("folderId", UserDefinition.dtUpLoad.Rows[x][2].ToString());
                        dic.Add("oSSUrl", peryunfile.data.oSSUrl);
                        dic.Add("fileName", peryunfile.data.fileName);
                        dic.Add("schoolId", UserDefinition.dtUpLoad.Rows[x][4].ToString());
                        // The DiskType saved with the row picks the call that registers the file:
                        // "1", "2" or "3", the mode of the page that started the upload.
                        switch (Convert.ToInt16(UserDefinition.dtUpLoad.Rows[x][1]))   //判断上传到那个网盘
                        {
                            case 1:
                                dic.Add("guid", peryunfile.data.guid);
                                string postdata = PackReflectionEntity.DictionaryJson(dic);
                                AccountManage.PostProUploadFiles(postdata);
                                addnum(oldid);
                                break;
                            case 2:
                                dic.Add("guid", peryunfile.data.guid);
                                dic.Add("ClassId", OwnnerClass.ToString());
                                string postdata2 = PackReflectionEntity.DictionaryJson(dic);
                                AccountManage.ClassUploadFiles(postdata2);
                                addnum(oldid);
                                break;
                            case 3:
                                dic.Add("Guid", peryunfile.data.guid);
                                dic.Add("ownnerSchoolId", UserLogin.schoolid);
                                string postdata3 = PackReflectionEntity.DictionaryJson(dic);
                                AccountManage.SchoolUploadFiles(postdata3);
                                addnum(oldid);
                                break;
                        }
                        // Writes an upload record (upordown 1) to SQLite, after which
                        // AddTransferFiles rebuilds the completed list.
                        CloudYun conyun = new CloudYun();
                        conyun.guid = peryunfile.data.guid;
                        conyun.fileName = peryunfile.data.fileName;
                        conyun.fileSize = UserDefinition.dtUpLoad.Rows[x][3].ToString();
                        conyun.folderID = Convert.ToInt32(UserDefinition.dtUpLoad.Rows[x][2]);
                        conyun.createTime = DateTime.Now;
                        conyun.upordown = 1;
                        conyun.type = 1;
                        SQLiteConnect.fillCloud(conyun);
                        AddTransferFiles();
                        // The finished upload's row is removed so later uploads of the same name
                        // find their own row.
                        UserDefinition.dtUpLoad.Rows.RemoveAt(x);
                        UserDefinition.MainWindow.GetYnuPanWork();
                        addnum(oldid);
                        // The transfer icon is hidden only when no download or upload rows remain.
                        if (_trandisk.FileTranDownLoad.Items.Count == 0 && _trandisk.FileTranUpdate.Items.Count == 0)
                        {
                            UserDefinition.MainWindow.trans.Visibility = System.Windows.Visibility.Hidden;
                        }
                        dispatcherTimer.Stop();
                    }
                    catch (Exception)
                    {
                        // Any failure while finishing the upload only shows a message; nothing is
                        // retried.
                        System.Windows.Forms.MessageBox.Show("文件上传");
                    }
                };
                // The full URL is the school's base URL, the mode's path and the school id, in
                // that order.
                mywebclient.UploadFileAsync(new System.Uri(UserLogin.schoolUrl + uploadUrl + UserLogin.schoolid), address);
                UserDefinition.MainWindow.trans.Visibility = System.Windows.Visibility.Visible;
                UserDefinition.MainWindow.RotateTransferIcon();

            }));
            }
            catch (WebException)
            {
                System.Windows.Forms.MessageBox.Show("文件上传失败，请稍后重试！");
            }

        }

        /// <summary>
        /// Keeps only the file-name part of name and joins it to folder: "..\a\b.txt" gives folder
        /// + "\b.txt", while null, ".", ".." or a name ending in a separator give folder followed
        /// by a bare backslash.
        /// </summary>
        private static string LocalDownloadPath(string folder, string name)
        {
            string fileName = Path.GetFileName(name ?? "");
            if (fileName == "." || fileName == "..")
            {
                fileName = "";
            }
            return folder + "\\" + fileName;
        }

        /// <summary>
        /// Builds one running-transfer row, 50 high, with a TransferFiles header; the local path is
        /// kept in the header's Tag.
        /// </summary>
        private System.Windows.Controls.TreeViewItem AddFile(CloudYun conyun)
        {
            System.Windows.Controls.TreeViewItem tvwi = new System.Windows.Controls.TreeViewItem();
            tvwi.Height = 50;
            tvwi.Margin = new Thickness(-20, 0, 0, 0);
            CustomControl.TransferFiles tf = new CustomControl.TransferFiles();
            tf.Height = 50;
            tf.Width = FileTran.ActualWidth;
            tf.FileName = conyun.fileName;
            tf.FileSize = conyun.fileSize;
            tf.Tag = conyun.localpath;
            tvwi.Header = tf;
            return tvwi;
        }


        /// <summary>
        /// Despite its name this waits: Dispatcher.Invoke runs the action on the UI thread and
        /// returns when it has finished. DownloadNew's completion handler depends on that, since it
        /// tests the list counts right after reading them through this method.
        /// </summary>
        public void BeginInvoke(System.Action a)
        {
            this.Dispatcher.Invoke(a);
        }

        /// <summary>
        /// Queued download threads in batch order; index i belongs to the row added i-th.
        /// StartDownAt takes indexes into it, and DownloadNew clears it when a batch ends.
        /// </summary>
        private List<Thread> list = new List<Thread>();

        /// <summary>
        /// Queues a thread without starting it; StartDown or StartDownAt starts it later.
        /// </summary>
        public void AddDown(string DownUrl, string Dir, int Id = 0)
        {
            // The thread only calls DownloadNew, which starts an asynchronous WebClient download
            // and returns, so the thread ends at once while the transfer goes on.
            Thread dt = new Thread(() =>
          {
              DownloadNew(DownUrl, Dir, Id);
          });
            list.Add(dt);
        }
        /// <summary>
        /// Set by StartDown to the number of threads it was asked to start.
        /// </summary>
        public int ThreadNum = 3;
        /// <summary>
        /// 批量开始下载
        /// </summary>
        /// <param name="StartNum">开始下载数量</param>
        public void StartDown(int StartNum = 3)
        {
            try
            {
                ThreadNum = StartNum;
                // Starts up to StartNum threads, each pass taking the first one not yet started:
                // with 5 queued and StartNum 3, threads 0, 1 and 2 start.
                for (int i = 0; i < StartNum; i++)
                {
                    // The list is locked so the scan and the start of one thread happen without
                    // another caller changing it in between.
                    lock (list)
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (list[j].ThreadState == ThreadState.Unstarted || list[j].ThreadState == ThreadState.Suspended)
                            {
                                list[j].Start();
                                break;
                            }
                        }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 单个开始下载
        /// </summary>
        /// <param name="i">下标</param>
        public void StartDownAt(int i)
        {
            // Starts the thread at index i when it has not run yet; an index outside list throws
            // ArgumentOutOfRangeException, which is passed on to the caller.
            try
            {
                if (list[i].ThreadState == ThreadState.Unstarted || list[i].ThreadState == ThreadState.Suspended)
                {
                    list[i].Start();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Downloads url into the file filename asynchronously. Its events come on thread-pool
        /// threads because the calling thread has no synchronisation context, so every UI change
        /// goes through BeginInvoke. When one download ends, the next queued thread is started, so
        /// a batch runs one file at a time.
        /// </summary>
        public void DownloadNew(string url, string filename, int id)
        {
            try
            {
                System.Net.WebClient webclient = new System.Net.WebClient();
                webclient.DownloadProgressChanged += (o, e) =>
                    {
                        // Progress always goes to the first row of the download list, which is the
                        // one running because rows are removed from the front as downloads end.
                        BeginInvoke(new System.Action(() => ((CustomControl.TransferFiles)((System.Windows.Controls.TreeViewItem)_trandisk.FileTranDownLoad.Items[0]).Header).TranPar = e.ProgressPercentage));
                    };
                webclient.DownloadFileCompleted += (x, y) =>
                    {
                        // The finished download's row is the first one, so removing index 0 moves
                        // the next file's row to the front.
                        BeginInvoke(new System.Action(() => _trandisk.FileTranDownLoad.Items.RemoveAt(0)));
                        downloadnum++;
                        int downloadfilenum = 0;  //下载列表数
                        int updatefilenum = 0;   //上传列表数
                        // Both counts are read on the UI thread; BeginInvoke waits for each, so
                        // they are set before the test below.
                        BeginInvoke(new System.Action(() =>
                        {
                            downloadfilenum = _trandisk.FileTranDownLoad.Items.Count;
                        }));
                        BeginInvoke(new System.Action(() =>
                        {
                            updatefilenum = _trandisk.FileTranUpdate.Items.Count;
                        }));
                        // With three files queued: the first finishing makes downloadnum 1 and
                        // starts thread 1, the second makes it 2 and starts thread 2, the third
                        // makes it 3, equal to list.Count, and the batch is reset.
                        if (downloadnum < list.Count)
                        {
                            StartDownAt(downloadnum);
                        }
                        else
                        {
                            // This page's batch is over. The counter and the thread list are reset
                            // so the next batch starts at index 0.
                            downloadnum = 0;
                            list.Clear();
                        }
                        // The transfer icon is hidden only when neither list has a row left.
                        if (downloadfilenum == 0 && updatefilenum == 0)
                        {
                            BeginInvoke(new System.Action(() => UserDefinition.MainWindow.trans.Visibility = System.Windows.Visibility.Hidden));
                        }
                    };
                // Uses the system's default proxy settings.
                webclient.Proxy = System.Net.WebRequest.DefaultWebProxy;
                webclient.DownloadFileAsync(new System.Uri(url), filename);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards WebClient download progress to method, together with the file name it was
        /// given.
        /// </summary>
        public class MyProgressEventProxy
        {
            public string filename = null;
            public System.Action<string, int> method = null;
            public void OnProgrssChanged(Object sender, System.Net.DownloadProgressChangedEventArgs e)
            {
                method(filename, e.ProgressPercentage);
            }
        }

        private static void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// 下载完成的时候通知主线程 
        /// 可以触发text的刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c_DownloadFileCompleted(Object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
        }
        public static void Progress(string filename, int x)
        {
        }
        /// <summary>
        /// Downloads URL into filename synchronously in 1024-byte chunks, updating a Windows Forms
        /// progress bar and label; DoEvents keeps the UI responding between chunks.
        /// </summary>
        public void DownloadFile(string URL, string filename, System.Windows.Forms.ProgressBar prog, System.Windows.Forms.Label label1)
        {
            float percent = 0;
            try
            {
                System.Net.HttpWebRequest HttpWebRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(URL);
                System.Net.HttpWebResponse HttpWebResponse = (System.Net.HttpWebResponse)HttpWebRequest.GetResponse();
                long totalBytes = HttpWebResponse.ContentLength;
                if (prog != null)
                {
                    // The bar's maximum is the response's declared length in bytes, cast to int.
                    prog.Maximum = (int)totalBytes;
                }
                System.IO.Stream smRespStream = HttpWebResponse.GetResponseStream();
                System.IO.Stream smFileSave = new FileStream(filename, FileMode.Create);
                long totalDownloadedByte = 0;
                byte[] by = new byte[1024];
                int osize = smRespStream.Read(by, 0, by.Length);
                while (osize > 0)
                {
                    totalDownloadedByte = osize + totalDownloadedByte;
                    System.Windows.Forms.Application.DoEvents();
                    smFileSave.Write(by, 0, osize);
                    if (prog != null)
                    {
                        prog.Value = (int)totalDownloadedByte;
                    }
                    osize = smRespStream.Read(by, 0, by.Length);
                    // Percent of the declared length written so far: after the first 1024 bytes of
                    // a 4096-byte body it is 25.
                    percent = (float)totalDownloadedByte / (float)totalBytes * 100f;
                    label1.Text = "当前补丁下载进度" + percent.ToString() + "%";
                    System.Windows.Forms.Application.DoEvents();
                }
                smFileSave.Close();
                smRespStream.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ThreadRun(string uploadUrl, string adress)
        {
            try
            {
                HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(uploadUrl);
                webreq.Referer = uploadUrl.ToString();
                webreq.Method = "POST";
                webreq.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; SV1; .NET CLR 2.0.1124)";
                webreq.AllowAutoRedirect = false;
                webreq.ContentType = "application/octet-stream";
                webreq.Accept = "image/gif, image/jpeg, image/pjpeg, image/pjpeg, application/x-shockwave-flash, application/xaml+xml, application/vnd.ms-xpsdocument, application/x-ms-xbap, application/x-ms-application, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
                webreq.Timeout = 10000;
                webreq.AllowAutoRedirect = true;
                webreq.ContentLength = (new FileInfo(adress)).Length;
                HttpWebResponse webpon = (HttpWebResponse)webreq.GetResponse();
                WebResponse wr = webreq.GetResponse();
                using (Stream responseStream = wr.GetResponseStream())
                {
                    byte[] buff = new byte[51200];
                    long returnValue = -1;
                    using (Stream stream2 = new FileStream(adress, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        stream2.Seek(0, SeekOrigin.Begin);
                        while ((returnValue = responseStream.Read(buff, 0, buff.Length)) != 0)
                        {
                        }
                        stream2.Close();
                        responseStream.Close();
                        Console.WriteLine("Thread  download finish");
                    }
                }
            }
            catch (Exception e)
            {

                // Any failure, including a timeout after 10 seconds, is only written to the
                // console; nothing reaches the caller.
                Console.WriteLine("Thread :" + e.Message);
            }
        }

        #endregion


        /// <summary>
        /// Runs the dispatcher's queued work before returning: a nested frame is pushed, and a
        /// Background-priority callback that ends it is queued, so everything queued at a higher
        /// priority runs first.
        /// </summary>
        private static void DoEvents()
        {
            System.Windows.Threading.DispatcherFrame f = new System.Windows.Threading.DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                 new System.Threading.SendOrPostCallback(delegate(object arg)
                                 {
                                     var fr = arg as System.Windows.Threading.DispatcherFrame;
                                     fr.Continue = false;
                                 }), f);
            System.Windows.Threading.Dispatcher.PushFrame(f);
        }

        #region 正常文件下载
        /// <summary>
        /// Makes sure the folder address exists, then spends about 100 seconds on the calling
        /// thread, one second per pass, posting a TranSpeed text for lstitem's row on each pass.
        /// Returns name, or "" after showing any error.
        /// </summary>
        public string DownloadFile(string url, string name, string address, System.Windows.Controls.TreeViewItem lstitem)
        {
            try
            {
                // The folder and any missing parents are created when absent.
                if (!Directory.Exists(address))//   判断该名字的文件夹是否存在
                {
                    Directory.CreateDirectory(address);//创建一个新的文件夹
                }
                CustomControl.TransferFile t = new CustomControl.TransferFile();
                UserDefinition.MainWindow.yunlist.SelectedItem = 4;
                for (int i = 0; i < 100; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        ((CustomControl.TransferFiles)lstitem.Header).TranSpeed = (i / 1000f * 100).ToString();
                    }));
                }
                return name;
            }
            catch (Exception e)
            {
                // Any error is shown in full and "" is returned instead of the name.
                System.Windows.Forms.MessageBox.Show(e.ToString());
                return "";
            }
        }
        #endregion
    }

}
