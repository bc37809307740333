/*
 * Lets the user pick one file from personal, class or school cloud storage and hands its details
 * to the caller through public properties. Each tab builds its tree the first time it is selected:
 * selectfile_SelectionChanged sets yunpantype, and addlist fetches fresh data through
 * AccountManage and dispatches to the matching builder. Each builder adds root folders and files,
 * then recurses into child folders by matching parent ids. GenerateFolder and GenerateFile turn
 * list indices into tree items and store the file data in a SendFileItem header. send_Click reads
 * the selected item of the current tab, fills the properties and closes the window only when a
 * file is chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using SmartCampus.CustomControl;
using SmartCampusModel;
using SmartCampusCommon;
using SmartCampusBLL;

namespace SmartCampus
{
    /// <summary>
    /// SendFileList.xaml 的交互逻辑
    /// </summary>
    public partial class SendFileList : Window
    {
        /// <summary>
        /// Holds both the personal and the class data, and is replaced on each reload of those
        /// tabs. GenerateFolder and GenerateFile read from it by index, so items must be built from
        /// the same instance the indices came from.
        /// </summary>
        MyYunPan myyunlist = null;
        /// <summary>
        /// School data, loaded only when the school tab is first shown.
        /// </summary>
        NewYunPan schooldisk = null;
        string filetypesign = null;
        /// <summary>
        /// Set by selectfile_SelectionChanged before addlist runs. addlist does nothing when the
        /// value is null or unknown.
        /// </summary>
        string yunpantype = null;
        /// <summary>
        /// Static, so the chosen class index is shared by every instance of this window and kept
        /// between openings. GenerateFolder and GenerateFile read it to find the class list.
        /// </summary>
        private static int classyunselect = 0;
        private string fileguid;
        private string filesname;
        private int folderid;
        private int folderpid; 
        private int oldpid;
        private int oldid;
        private int[] Record = new int[50];
        private int n = 0;
        private int[] downsign;
        private int classnum; 
        private string isfile = "false";
        /// <summary>
        /// The parent id treated as the root of the personal and class trees. It stays 0, which
        /// matches the school tree's fixed root id.
        /// </summary>
        private int beginnum=0;
        private int downsignCount = 0;
        private int num=0;
        private int sign = 1;
        //每一层的文件夹的是所属层的上一级文件的编号
        private int[] level = new int[10]; 
        /// <summary>
        /// Each flag makes its tab build only once per window, and later visits reuse the tree
        /// already built.
        /// </summary>
        private bool firUserPer = false;
        private bool firUsercla = false;
        private bool firUserSch = false;

        /// <summary>
        /// After a send, a false value means no file was picked. The other properties then keep
        /// their earlier values.
        /// </summary>
        public bool ishave    { get; set; }
        public string guid    { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public string fileType { get; set; }
        public string fileUrl { get; set; }
        public string folderID { get; set; }

        public SendFileList()
        {
            InitializeComponent();
            // Registers this instance globally so other code can reach the open picker. A later
            // instance replaces it.
            UserDefinition.sendFileList = this;
            myyunlist = AccountManage.GetPerYunpan();
            // Adds one combo entry per class, in list order, so a combo index is also an index
            // into classPanList.
            for (int i = 0; i < myyunlist.data.publicPanTab.classPanList.Count; i++)
            {
                ComboBoxItem it = new ComboBoxItem();
                it.Content = myyunlist.data.publicPanTab.classPanList[i].className;
                classselet1.Items.Add(it);
            }
        }

        //窗体事件
        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the active tab's tree and rebuilds it from freshly fetched data, with yunpantype
        /// choosing the tab. A fid of 1000 is swapped for oldid.
        /// </summary>
        public void addlist(int fid)
        {
            if (fid==1000)
            {
                fid = oldid;
            }
            switch (yunpantype)
            {
                case "peryun":
                    personYunPan.Items.Clear();
//个人云盘文件
                    myyunlist = AccountManage.GetPerYunpan();
                    addperfile();
                    break;
                case "clayun":
                    //班级云盘文件
                    classYunPan.Items.Clear();
                    myyunlist = AccountManage.GetPerYunpan();
                    // Builds the class tree for the class index chosen in the combo.
                    addfileclass(classyunselect);//班级云
                    break;
                case "schyun":
                    //学校云盘文件
                    schoolYunPan.Items.Clear();
                    // UserLogin.schoolid selects which school's storage is fetched.
                    schooldisk = AccountManage.GetSchoolYunNew(UserLogin.schoolid);
                    AddSchoolfile(0);
                    break;
            }
        }
       
        //个人云盘文件夹加载
        private void addperfile() 
        {
            // downsign gets one slot per folder, and downsignCount is only ever incremented. A second call to
            // this method with a larger folder list can therefore index past the end of the array.
            downsign = new int[myyunlist.data.personalPanTab.personPan.folderList.Count];
            level = new int[myyunlist.data.personalPanTab.personPan.folderList.Count];
            for (int i = 0; i < myyunlist.data.personalPanTab.personPan.folderList.Count; i++)
            {
                // Folders whose pid equals beginnum become roots, and every other index is
                // recorded in downsign. For example, with folders {id 5, pid 0} and {id 7, pid 5},
                // folder 5 is added at the root, CreateChildNode(5) nests 7 under it, and index 1
                // goes into downsign.
                if (myyunlist.data.personalPanTab.personPan.folderList[i].pid == beginnum)
                {
                    num = beginnum;
                    // level has a slot per folder; num restarts for each top-level folder and grows
                    // through CreateChildNode over its descendants.
                    level[num++] = beginnum;
                    TreeViewItem rt = GenerateFolder(1,i);
                    personYunPan.Items.Add(rt);
                    CreateChildNode(myyunlist.data.personalPanTab.personPan.folderList[i].id, myyunlist, rt);
                }

                else
                {
                    downsign[downsignCount++] = i;
                }
            }

            // Only files at the root are added here. Files inside folders are attached by
            // CreateChildNode.
            for (int i = 0; i < myyunlist.data.personalPanTab.personPan.fileList.Count; i ++)
            {
                if (myyunlist.data.personalPanTab.personPan.fileList[i].folderID== beginnum)
                {
                    personYunPan.Items.Add(GenerateFile(1,i));
                }
            }
        }

// 子循环 树状结构
        protected void CreateChildNode(int parentNode, MyYunPan datatable, TreeViewItem lbi2)
        {
            for (int i = 0; i < myyunlist.data.personalPanTab.personPan.folderList.Count; i++)
            {
                if (myyunlist.data.personalPanTab.personPan.folderList[i].pid == parentNode)
                {
                    level[num++] = parentNode;
                    TreeViewItem rt = GenerateFolder(1,i);
                    lbi2.Items.Add(rt);
                    CreateChildNode(myyunlist.data.personalPanTab.personPan.folderList[i].id, myyunlist, rt);
                }
            }
            for (int i = 0; i < myyunlist.data.personalPanTab.personPan.fileList.Count; i++)
            {
                if (myyunlist.data.personalPanTab.personPan.fileList[i].folderID == parentNode)
                {
                    TreeViewItem lbi3 = GenerateFile(1,i);
                    lbi2.Items.Add(lbi3);
                }
            }
        }

        //班级云盘文件
        private void addfileclass(int ownerclass) 
        {
            // Leaves the tree empty when nothing is loaded or the user belongs to no class.
            if (myyunlist == null || myyunlist.data.publicPanTab.classPanList.Count == 0)
            {
                return;
            }
            int i = ownerclass;
            for (int j = 0; j < myyunlist.data.publicPanTab.classPanList[i].folderList.Count; j++)
            {
                // Uses the same root rule as the personal tree. GenerateFolder reads
                // classPanList[classyunselect] using the index j taken from
                // classPanList[ownerclass], so the two must match, and every caller shown passes
                // classyunselect.
                if (myyunlist.data.publicPanTab.classPanList[i].folderList[j].pid == beginnum)
                {
                    TreeViewItem rt = GenerateFolder(2,j);
                    classYunPan.Items.Add(rt);
                    CreateClassNode(myyunlist.data.publicPanTab.classPanList[i].folderList[j].id, myyunlist, rt,ownerclass);
                }
            }
            for (int k = 0; k < myyunlist.data.publicPanTab.classPanList[i].fileList.Count; k++)
            {
                if (myyunlist.data.publicPanTab.classPanList[i].fileList[k].folderID == beginnum)
                {
                    TreeViewItem rt = GenerateFile(2,k);
                    classYunPan.Items.Add(rt);
                }
            }
        }

        /// <summary>
        /// Mirrors CreateChildNode for one class: child folders first, depth-first, and then the
        /// files held in folderid.
        /// </summary>
        private void CreateClassNode(int folderid, MyYunPan yunclass, TreeViewItem lbl,int clasNum)
        {
            if (myyunlist == null ) { return; }
            for (int q = 0; q < myyunlist.data.publicPanTab.classPanList[clasNum].folderList.Count; q++)
            {
                if (myyunlist.data.publicPanTab.classPanList[clasNum].folderList[q].pid == folderid)
                {
                    TreeViewItem rt = GenerateFolder(2,q);
                    lbl.Items.Add(rt);
                    CreateClassNode(myyunlist.data.publicPanTab.classPanList[clasNum].folderList[q].id, myyunlist, rt,clasNum);
                }
            }

            for (int r = 0; r < myyunlist.data.publicPanTab.classPanList[clasNum].fileList.Count; r++)
            {
                if (myyunlist.data.publicPanTab.classPanList[clasNum].fileList[r].folderID == folderid)
                {
                    TreeViewItem lbi3 = GenerateFile(2,r);
                    lbl.Items.Add(lbi3);
                }
            }
        }
        
        //学校云盘文件
        private void AddSchoolfile(int fid)  
        {
            // School roots use a fixed parent id of 0 rather than beginnum. isfile becomes "true"
            // once any root folder exists.
            for (int i = 0; i < schooldisk.data.schoolPanTab.schoolPan.folderList.Count; i++)
            {
                if (schooldisk.data.schoolPanTab.schoolPan.folderList[i].pid == 0)
                {
                    isfile = "true";
                    TreeViewItem rt = GenerateFolder(3,i);
                    schoolYunPan.Items.Add(rt);
                    CreateSchoolNode(schooldisk.data.schoolPanTab.schoolPan.folderList[i].id, schooldisk, rt);
                }
            }

            for (int i = 0; i < schooldisk.data.schoolPanTab.schoolPan.fileList.Count; i++)
            {
                if (schooldisk.data.schoolPanTab.schoolPan.fileList[i].folderID == 0)
                {
                    schoolYunPan.Items.Add(GenerateFile(3, i));
                }
            }
        }

        private void CreateSchoolNode(int folderid, NewYunPan yunclass, TreeViewItem lbl)
        {
            // Follows the same pattern as the other trees: child folders recursively, then the
            // files that sit directly in folderid.
            for (int w = 0; w < schooldisk.data.schoolPanTab.schoolPan.folderList.Count; w++)
            {
                if (schooldisk.data.schoolPanTab.schoolPan.folderList[w].pid == folderid)
                {
                    TreeViewItem rt = GenerateFolder(3,w);
                    lbl.Items.Add(rt);
                    CreateSchoolNode(schooldisk.data.schoolPanTab.schoolPan.folderList[w].id, yunclass, rt);
                }
            }
            for (int r = 0; r < schooldisk.data.schoolPanTab.schoolPan.fileList.Count; r++)
            {
                if (schooldisk.data.schoolPanTab.schoolPan.fileList[r].folderID == folderid)
                {
                    TreeViewItem lbi3 = GenerateFile(3, r);
                    lbl.Items.Add(lbi3);
                }
            }
        }

        //生成文件夹
        private TreeViewItem GenerateFolder(int could,int num)
        {
            TreeViewItem lbi = new TreeViewItem();
            // UserDefinition.MainWindow must be set and must hold this style resource, otherwise
            // FindResource throws.
            lbi.Style = (Style)UserDefinition.MainWindow.FindResource("TreeViewItemStyle_Normal");
            SendFileItem sip = new SendFileItem(2);
            sip.simage.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage("folder")));
            lbi.Margin = new Thickness(0, 0, 0, 0);
            // could selects the source: 1 is personal, 2 is the selected class and 3 is school.
            // num is an index into that source's folderList, and any other value of could leaves
            // the name empty.
            if (could == 1)
            {
                sip.filename.Text = myyunlist.data.personalPanTab.personPan.folderList[num].folderName;
                lbi.Header = myyunlist.data.personalPanTab.personPan.folderList[num].id;
            }
            if (could == 2)
            {
                sip.filename.Text = myyunlist.data.publicPanTab.classPanList[classyunselect].folderList[num].folderName;
                lbi.Header = myyunlist.data.publicPanTab.classPanList[classyunselect].folderList[num].id;
            }
            if (could == 3)
            {
                sip.filename.Text = schooldisk.data.schoolPanTab.schoolPan.folderList[num].folderName;
                lbi.Header = schooldisk.data.schoolPanTab.schoolPan.folderList[num].id;
            }
            // Folders and files both end up with a SendFileItem header. A folder's filesign3.Tag
            // stays null, which is how send_Click recognises it.
            lbi.Header = sip;
            return lbi;
        }

        //生成文件
        private TreeViewItem GenerateFile(int cloudtype,int sign)
        {
            TreeViewItem lbi = new TreeViewItem();
            SendFileItem sip = new SendFileItem(2);
            // cloudtype uses the same codes as GenerateFolder, and sign indexes that source's
            // fileList. filesign1 holds the guid, filesign2 the type, filesign3 the URL with the
            // folder id as its Tag, and send_Click reads these back.
            if (cloudtype == 1)
            {
                    sip.filesign1.Text = myyunlist.data.personalPanTab.personPan.fileList[sign].guid;
                    sip.filesign2.Text = myyunlist.data.personalPanTab.personPan.fileList[sign].fileType.ToString();
                    // A file's Tag is always a non-null string, even for folder id 0, so
                    // send_Click accepts the item.
                    sip.filesign3.Tag = myyunlist.data.personalPanTab.personPan.fileList[sign].folderID.ToString();
                    sip.filesign3.Text = myyunlist.data.personalPanTab.personPan.fileList[sign].fileUrl;
                    sip.filename.Text = myyunlist.data.personalPanTab.personPan.fileList[sign].fileName;
                    // The extension starts after the last dot, so "a.b.docx" gives "docx". A
                    // name with no dot gives the whole lowercased name, because LastIndexOf returns
                    // -1 and -1 + 1 is 0.
                    filetypesign = sip.filename.Text.Substring(sip.filename.Text.LastIndexOf(".") + 1).ToLower();
                    sip.simage.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(filetypesign)));
                    // N4 adds group separators and four decimals for the current culture, e.g.
                    // 1234.5 becomes "1,234.5000" under en-US.
                    sip.filesize.Text = String.Format("{0:N4}", myyunlist.data.personalPanTab.personPan.fileList[sign].fileSize);
                    lbi.Header = sip;
            }
            if (cloudtype == 2)
            {
                //班级云盘文件
                    sip.filesign1.Text = myyunlist.data.publicPanTab.classPanList[classyunselect].fileList[sign].guid;
                    sip.filesign2.Text = myyunlist.data.publicPanTab.classPanList[classyunselect].fileList[sign].fileType.ToString();
                    sip.filesign3.Tag = myyunlist.data.publicPanTab.classPanList[classyunselect].fileList[sign].folderID.ToString();
                    sip.filesign3.Text = myyunlist.data.publicPanTab.classPanList[classyunselect].fileList[sign].fileUrl;
                    sip.filename.Text = myyunlist.data.publicPanTab.classPanList[classyunselect].fileList[sign].fileName;
                    filetypesign = sip.filename.Text.Substring(sip.filename.Text.LastIndexOf(".") + 1).ToLower();
                    
                    sip.simage.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(filetypesign)));
                    sip.filesize.Text = String.Format("{0:N4}", myyunlist.data.publicPanTab.classPanList[classyunselect].fileList[sign].fileSize);
                    lbi.Header = sip;
            }
            if (cloudtype == 3)
            {
                 {
                    sip.filesign1.Text = schooldisk.data.schoolPanTab.schoolPan.fileList[sign].guid;
                    sip.filesign2.Text = schooldisk.data.schoolPanTab.schoolPan.fileList[sign].fileType.ToString();
                    sip.filesign3.Tag = schooldisk.data.schoolPanTab.schoolPan.fileList[sign].folderID.ToString();
                    sip.filesign3.Text = schooldisk.data.schoolPanTab.schoolPan.fileList[sign].fileUrl;
                    sip.filename.Text = schooldisk.data.schoolPanTab.schoolPan.fileList[sign].fileName;
                    filetypesign = sip.filename.Text.Substring(sip.filename.Text.LastIndexOf(".") + 1).ToLower();
                    
                    sip.simage.Source = new BitmapImage(new Uri(CommonInfo.FileTypeImage(filetypesign)));
                    // School sizes use plain ToString, so they show without fixed decimals or
                    // grouping.
                    sip.filesize.Text = schooldisk.data.schoolPanTab.schoolPan.fileList[sign].fileSize.ToString();
                    lbi.Header = sip;
                 } 
            }
            lbi.Style = (Style)UserDefinition.MainWindow.FindResource("TreeViewItemStyle_Normal");
            return lbi;
        }

        //取消
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //发送
        private void send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ishave is reset first, so a send that picks nothing leaves it false for the
                // caller.
                ishave = false;
                // Starts from the personal tree's selection. The switch replaces it according to
                // the current tab's name, and a tab with any other name keeps the personal
                // selection.
                TreeViewItem seletelbi = (TreeViewItem)personYunPan.SelectedItem;
                switch (((TabItem)selectfile.SelectedItem).Name)
                {
                    case "peryun":
                        seletelbi = (TreeViewItem)personYunPan.SelectedItem;
                        break;
                    case "clayun":
                        seletelbi = (TreeViewItem)classYunPan.SelectedItem;
                        break;
                    case "schyun":
                        seletelbi = (TreeViewItem)schoolYunPan.SelectedItem;
                        break;
                }
                if (seletelbi != null)
                {
                    // A folder or a StackPanel header returns without closing, so the user can
                    // choose again.
                    if (seletelbi.Header is StackPanel || ((SendFileItem)seletelbi.Header).filesign3.Tag == null)
                    {
                        return;
                    }
                    else
                    {
                        ishave = true;
                        guid = ((SendFileItem)seletelbi.Header).filesign1.Text;
                        fileName = ((SendFileItem)seletelbi.Header).filename.Text;
                        fileSize = ((SendFileItem)seletelbi.Header).filesize.Text;//文件大小
                        fileType = ((SendFileItem)seletelbi.Header).filesign2.Text;
                        fileUrl = ((SendFileItem)seletelbi.Header).filesign3.Text;//文件路径
                        folderID = ((SendFileItem)seletelbi.Header).filesign3.Tag.ToString();
                        // The window closes only here, after every property is filled, so a caller
                        // waiting on it reads a complete set.
                        Close();
                    }
                }
            }
            catch (Exception ex) 
            {
                // The error is shown and the window stays open.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        //鼠标移动
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this handler's event ensures.
            this.DragMove();
        }
        //班级选择
        private void classselet_SelectionChanged(object sender, SelectionChangedEventArgs e) 
        {
            // The combo index lines up with classPanList. The tree is rebuilt from the data
            // already in myyunlist, with no new fetch.
            classyunselect = classselet1.SelectedIndex;
            classYunPan.Items.Clear();
            addfileclass(classyunselect);
        }

        //切换
        private void selectfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from nested selectors such as the
            // class combo. This check passes only the tab control's own changes.
            if (e.Source is TabControl)
            {
                TabItem tab = (TabItem)selectfile.SelectedItem;
                switch (tab.Name)
                {
                    case "peryun":
                        classselet1.Visibility = System.Windows.Visibility.Hidden;
                        if(!firUserPer)
                        {
                            firUserPer = true;
                            personYunPan.Items.Clear();
                            yunpantype = "peryun";
                            addlist(0);
                        }
                        break;
                    case "clayun":
                        classselet1.Visibility = System.Windows.Visibility.Visible;
                        if (!firUsercla)
                        {
                            // When this changes the index, classselet_SelectionChanged runs and
                            // builds the tree for class 0. addlist below then clears the tree,
                            // fetches the data again and rebuilds it, so only one copy remains.
                            classselet1.SelectedIndex = 0;

                            firUsercla = true;
                            yunpantype = "clayun";
                            classYunPan.Items.Clear();
                            addlist(0);
                        }
                        break;
                    case "schyun":
                        classselet1.Visibility = System.Windows.Visibility.Hidden;
                        if (!firUserSch)
                        {
                            firUserSch = true;
                            yunpantype = "schyun";
                            schoolYunPan.Items.Clear();
                            addlist(0);
                        }
                        break;
                }  
            }
        }
    }
}
