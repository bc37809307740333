/*
 * Shows a modal folder picker for one of three cloud drives and hands the chosen folder id back
 * through a static property. The constructor loads the drive data through AccountManage and builds
 * a TreeView. For personal and school drives, a root node tagged 0 holds the top-level folders,
 * which are those whose pid equals the smallest pid found. For a class drive, the matching class
 * is the root. Each node's Tag holds a folder id: selecting a node stores it in foldernum, and
 * saving copies it to transferpath or copypath depending on the mode. ShowDialog wraps the owner's
 * content with a dimming overlay, and CloseInfoSet unwraps it after the window closes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SmartCampusModel;
using SmartCampusBLL;
using Newtonsoft.Json.Linq;
using System.Media;
using Newtonsoft.Json;
using SmartCampusCommon;
using SmartCampusTool;
using NIM.User;
using NIM.Team;

namespace SmartCampus
{
    /// <summary>
    /// FolderList.xaml 的交互逻辑
    /// </summary>
    public partial class FolderList : System.Windows.Window
    {
        /// <summary>
        /// Drive data for personal and class modes; both read the same personal-drive payload
        /// returned by AccountManage.GetPerYunpan.
        /// </summary>
        private MyYunPan yunfolder;
        /// <summary>
        /// School-drive data, set only when yuntype is 3.
        /// </summary>
        private SchoolYunPan schoolfolder;
        /// <summary>
        /// The pid treated as top level; InitNum or InitNumSchool set it to the smallest pid in the
        /// folder list, and it stays 0 when that list is empty.
        /// </summary>
        private int beginnum = 0;
        /// <summary>
        /// "transfer" makes btnsave_Click write transferpath; any other value makes it write
        /// copypath.
        /// </summary>
        private string userType;
        private int[] downsign;
        private int downsignCount = 0;
        /// <summary>
        /// Index into classPanList of the class being shown; addfileclass sets it before
        /// addfileclassfold reads it through the field.
        /// </summary>
        private int classnum;
        /// <summary>
        /// Tag of the selected node as text; null until a node is selected, which btnsave_Click
        /// checks before saving.
        /// </summary>
        private string foldernum;
        /// <summary>
        /// Builds an empty window; the tree is filled only by the three-argument constructor.
        /// </summary>
        public FolderList()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 2：班级云盘，1：个人云盘 3：校级云盘
        /// </summary>
        /// <param name="yuntype"></param>
        public FolderList(int yuntype,string usertype,int ownerclass)
        {
            InitializeComponent();
            // yuntype is shown first, and each of the three modes below replaces it with a title
            // string, so only a value outside 1 to 3 stays visible, over an empty tree.
            this.showtitle.Content = yuntype;
            userType = usertype;
            if (yuntype == 1)
            {
                yunfolder = new MyYunPan();
                yunfolder = AccountManage.GetPerYunpan();
                // Both branches build the same tree; usertype changes only the title here and,
                // later, which static path btnsave_Click writes.
                if (usertype == "transfer")
                {
                    showtitle.Content = "个人云盘-转移文件";
                    // InitNum must run before addfiletreeview, because the tree filter compares
                    // each folder's pid with beginnum.
                    this.InitNum();
                    this.addfiletreeview();
                }
                else
                {
                    showtitle.Content = "个人云盘-复制文件";
                    this.InitNum();
                    this.addfiletreeview();
                }
                  
            } 
            if (yuntype == 2)
            {
                yunfolder = new MyYunPan();
                // The class drive list comes from the same personal payload, under
                // publicPanTab.classPanList.
                yunfolder = AccountManage.GetPerYunpan();
                if (usertype == "transfer")
                {
                    showtitle.Content = "班级云盘-转移文件";
                    // Class mode skips InitNum, because addfileclass roots the class folders at
                    // pid 0 directly.
                    this.addfileclass(ownerclass);
                }
                else
                {
                    showtitle.Content = "班级云盘-复制文件";
                    this.addfileclass(ownerclass);
                }

            } 
            if (yuntype == 3)
            {
                schoolfolder = new SchoolYunPan();
                schoolfolder = AccountManage.SchoolCloudPan(0, UserLogin.schoolid);
                if (usertype == "transfer")
                {
                    showtitle.Content = "校级云盘-转移文件";
                    // Same order as the personal mode: beginnum is found first, then the tree is
                    // built against it.
                    this.InitNumSchool();
                    this.addschoolfile();
                }
                else
                {
                    showtitle.Content = "校级云盘-复制文件";
                    this.InitNumSchool();
                    this.addschoolfile();
                }
            }
        }
        /// <summary>
        /// Blocks until the dialog closes, then the caller can read transferpath or copypath.
        /// </summary>
        public static void ShowDialog(int yuntype,string usertype,int ownerclass,Window owner)
        {
            // Both results are cleared first, so after this call returns a path is non-null only
            // if the user saved in this dialog.
            FolderList.transferpath = null;
            FolderList.copypath = null;
            // Semi-transparent black overlay (alpha 20 of 255) laid over the owner's old content
            // while the dialog is open.
            var grid = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(20, 0, 0, 0))
            };
            //copy old content to new container,add mask container
            var content = owner.Content as UIElement;
            // The content must be detached from the owner before another panel can take it as a
            // child, since a WPF element has only one logical parent.
            owner.Content = null;
            var container = new Grid();
            container.Children.Add(content);
            // Order matters: the original content is child 0 and the overlay child 1, and
            // CloseInfoSet takes child 0 back out.
            container.Children.Add(grid);
            owner.Content = container;
            var dialog = new FolderList(yuntype,usertype,ownerclass)
            { 
                Owner = owner
            };
            dialog.ShowDialog();
        }
        /// <summary>
        /// Scans all personal folders for the smallest pid and stores it in beginnum; for pids 5, 3
        /// and 7 the result is 3. With no folders, beginnum keeps its previous value.
        /// </summary>
        private void InitNum()
        {
            if (yunfolder.data.personalPanTab.personPan.folderList.Count != 0)
            {
                int max = yunfolder.data.personalPanTab.personPan.folderList[0].pid;
                int min = yunfolder.data.personalPanTab.personPan.folderList[0].pid;
                for (int i = 1; i < yunfolder.data.personalPanTab.personPan.folderList.Count; i++)
                {
                    if (yunfolder.data.personalPanTab.personPan.folderList[i].pid > max)
                    {
                        max = yunfolder.data.personalPanTab.personPan.folderList[i].pid;
                    }
                    if (yunfolder.data.personalPanTab.personPan.folderList[i].pid < min)
                    {
                        min = yunfolder.data.personalPanTab.personPan.folderList[i].pid;
                    }
                }
                this.beginnum = min;
            }
            else
            {
                return;
            }

        }
        /// <summary>
        /// Adds the 全部文件 root with Tag 0 and, under it, every personal folder whose pid equals
        /// beginnum, each followed by its subtree from CreateChildNode.
        /// </summary>
        private void addfiletreeview()
        {
            // downsign gets one slot per folder, and downsignCount only grows for folders that are not top
            // level, so the index cannot run past the array. The array is filled but never read
            // here.
            downsign = new int[yunfolder.data.personalPanTab.personPan.folderList.Count];
            TreeViewItem sltv1 = new TreeViewItem();
            sltv1.Header = "全部文件";
            sltv1.Tag = 0;
            this.folderlist.Items.Add(sltv1);
            if (null == yunfolder)
            {
                return;
            }
            else
            {
                for (int i = 0; i < yunfolder.data.personalPanTab.personPan.folderList.Count; i++)
                {
                    if (yunfolder.data.personalPanTab.personPan.folderList[i].pid == this.beginnum)
                    {
                        TreeViewItem lbi2 = new TreeViewItem();
                        lbi2.Header = yunfolder.data.personalPanTab.personPan.folderList[i].folderName;
                        lbi2.Tag = yunfolder.data.personalPanTab.personPan.folderList[i].id;
                        sltv1.Items.Add(lbi2);
                        // Recursion starts from this folder's id, so its descendants are found by
                        // matching their pid to it.
                        this.CreateChildNode(yunfolder.data.personalPanTab.personPan.folderList[i].id, yunfolder, lbi2);
                    }
                    else
                    {
                        downsign[downsignCount++] = i;
                    }
                }
            }

        }
        /// <summary>
        /// Adds under lbi2 each personal folder whose pid equals parentNode and recurses into each
        /// one, scanning the whole list again at every level. For example, with folders {id 4, pid
        /// 1} and {id 9, pid 4}, a call with 1 adds folder 4, and the nested call with 4 adds
        /// folder 9 beneath it.
        /// </summary>
        protected void CreateChildNode(int parentNode, MyYunPan datatable, TreeViewItem lbi2)
        {
            for (int i = 0; i < yunfolder.data.personalPanTab.personPan.folderList.Count; i++)
            {
                if (yunfolder.data.personalPanTab.personPan.folderList[i].pid == parentNode)
                {
                    TreeViewItem lbi3 = new TreeViewItem();
                    lbi3.Header = yunfolder.data.personalPanTab.personPan.folderList[i].folderName;
                    lbi3.Tag = yunfolder.data.personalPanTab.personPan.folderList[i].id;
                    lbi2.Items.Add(lbi3);
                    this.CreateChildNode(yunfolder.data.personalPanTab.personPan.folderList[i].id, yunfolder, lbi3);
                }
            }
        }
        /// <summary>
        /// Adds one root node, labelled with the class name and tagged 0, for each class entry
        /// whose classId equals ownerclass, then fills it from that class's folder list.
        /// </summary>
        private void addfileclass(int ownerclass)
        {
            if (null == yunfolder)
            {
                return;
            }
            else
            {
                for (int i = 0; i < yunfolder.data.publicPanTab.classPanList.Count; i++)
                {
                    if (yunfolder.data.publicPanTab.classPanList[i].classId == ownerclass)
                    {
                        TreeViewItem lbl1 = new TreeViewItem();
                        lbl1.Header = yunfolder.data.publicPanTab.classPanList[i].className;
                        lbl1.Tag = 0;
                        this.folderlist.Items.Add(lbl1);
                        // Must be set before addfileclassfold, which reads the class folders
                        // through classnum rather than through a parameter.
                        this.classnum = i;
                        this.addfileclassfold(0,yunfolder, lbl1);
                    }

                }
            }
        }
        /// <summary>
        /// Uses the same recursive scheme as CreateChildNode over
        /// classPanList[classnum].folderList. A folderid of 0 picks the class's top-level folders,
        /// and each folder found passes its id down as the next folderid.
        /// </summary>
        private void addfileclassfold(int folderid, MyYunPan yunclass, TreeViewItem lbl)
        {
            if (null == yunfolder)
            {
                return;
            }
            else
            {
                for (int i = 0; i < yunfolder.data.publicPanTab.classPanList[classnum].folderList.Count; i++)
                {
                    if (yunfolder.data.publicPanTab.classPanList[classnum].folderList[i].pid == folderid)
                    {
                        TreeViewItem lbi2 = new TreeViewItem();
                        lbi2.Header = yunfolder.data.publicPanTab.classPanList[classnum].folderList[i].folderName;
                        lbi2.Tag = yunfolder.data.publicPanTab.classPanList[classnum].folderList[i].id;
                        lbl.Items.Add(lbi2);
                        this.addfileclassfold(yunfolder.data.publicPanTab.classPanList[classnum].folderList[i].id, yunfolder, lbi2);
                    }
                }
            }
        }
        /// <summary>
        /// Performs the same minimum-pid scan as InitNum, over the school folders.
        /// </summary>
        private void InitNumSchool()
        {
            if (schoolfolder.data.folders.Count != 0)
            {
                int max = schoolfolder.data.folders[0].pid;
                int min = schoolfolder.data.folders[0].pid;
                for (int i = 1; i < schoolfolder.data.folders.Count; i++)
                {
                    if (schoolfolder.data.folders[i].pid > max)
                    {
                        max = schoolfolder.data.folders[i].pid;
                    }
                    if (schoolfolder.data.folders[i].pid < min)
                    {
                        min = schoolfolder.data.folders[i].pid;
                    }
                }
                this.beginnum = min;
            }
            else
            {
                return;
            }

        }
        /// <summary>
        /// Builds the school tree like addfiletreeview. Each top-level folder's index i is passed
        /// on, so the child search looks only inside that folder's childFolders.
        /// </summary>
        private void addschoolfile()
        {
            downsign = new int[schoolfolder.data.folders.Count];
            TreeViewItem sltv1 = new TreeViewItem();
            sltv1.Header = "全部文件";
            sltv1.Tag = 0;
            this.folderlist.Items.Add(sltv1);
            for (int i = 0; i < schoolfolder.data.folders.Count; i++)
            {
                if (schoolfolder.data.folders[i].pid == this.beginnum)
                {
                    TreeViewItem lbl1 = new TreeViewItem();
                    lbl1.Header = schoolfolder.data.folders[i].folderName;
                    lbl1.Tag = schoolfolder.data.folders[i].id;
                    sltv1.Items.Add(lbl1);
                    this.SchoolCreateChildNode(schoolfolder.data.folders[i].id, schoolfolder, lbl1, i);
                }
                else
                {
                    downsign[downsignCount++] = i;
                }
            }
        }
        /// <summary>
        /// School folders are nested: children come from childFolders of folders[manfolder], the
        /// top-level folder, matched by pid at every depth.
        /// </summary>
        protected void SchoolCreateChildNode(int parentNode, SchoolYunPan schoolfold, TreeViewItem lbi2, int manfolder)
        {
            // For example, if top folder id 2 sits at index 0 with childFolders {id 5, pid 2} and
            // {id 8, pid 5}, the call with 2 adds 5 and the nested call with 5 adds 8.
            for (int i = 0; i < schoolfold.data.folders[manfolder].childFolders.Count; i++)
            {
                if (schoolfold.data.folders[manfolder].childFolders[i].pid == parentNode)
                {
                    TreeViewItem lbi3 = new TreeViewItem();
                    lbi3.Header = schoolfold.data.folders[manfolder].childFolders[i].folderName;
                    lbi3.Tag = schoolfold.data.folders[manfolder].childFolders[i].id;
                    lbi2.Items.Add(lbi3);
                    this.SchoolCreateChildNode(schoolfold.data.folders[manfolder].childFolders[i].id, schoolfold, lbi3, manfolder);
                }
            }
        }

        private void folderlist_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Every item was added as a TreeViewItem, so SelectedItem can be cast to one.
            TreeViewItem seltv = (TreeViewItem)this.folderlist.SelectedItem;
            this.showpath.Text = "你选择了" + seltv.Header + "文件";
            // The Tag is a folder id, or 0 for a root node, and is kept as text for btnsave_Click.
            this.foldernum = seltv.Tag.ToString();
        }
        /// <summary>
        /// Needs a selected node; a root node gives "0", which passes the check.
        /// </summary>
        private void btnsave_Click(object sender, RoutedEventArgs e)
        {
            if (foldernum == "" || foldernum == null)
            {
                showpath.Text = "你尚未选目标文件夹";
            }
            else
            {
                if (userType == "transfer")
                {
                    // Only one of the two static paths is written; the other stays null from
                    // ShowDialog.
                    FolderList.transferpath = foldernum;
                }
                else
                {
                    FolderList.copypath = foldernum;
                }
                this.Close();
                // Close comes first, then the owner's original content is restored from the
                // wrapper grid.
                this.CloseInfoSet();
            }
        }

        /// <summary>
        /// Closes without writing either path, so a caller sees both as null.
        /// </summary>
        private void FileTreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            this.CloseInfoSet();
        }
        /// <summary>
        /// 转交路径
        /// </summary>
        public static string transferpath { get; set; }
        /// <summary>
        /// 复制路径
        /// </summary>
        public static string copypath{get;set;}

        /// <summary>
        /// 头部区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 关闭弹层
        /// </summary>
        private void CloseInfoSet()
        {
            // Undoes the wrapping done by ShowDialog; if the owner's content is not a Grid,
            // nothing changes.
            Grid content = Owner.Content as Grid;
            if (null == content)
                return;
            UIElement content2 = VisualTreeHelper.GetChild(content, 0) as System.Windows.UIElement;
            // Removing it from the wrapper first frees its parent, so it can become Owner.Content
            // again.
            content.Children.Remove(content2);
            Owner.Content = content2;
        }
    }
}
