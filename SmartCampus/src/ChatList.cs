/*
 * Builds the main window's WPF contact trees from roster data. Each Init method turns one group's
 * member list into a collapsible group TreeViewItem with one FriendList-headed row per member,
 * then attaches that group to the tree its code names: admin classes, moving classes, custom
 * groups, parents or organization. Student, parent and custom-group rows route mouse presses
 * through Talking_MouseDoubleClick. On a double click it opens or reuses a recent chat session,
 * and otherwise it defers to the main window; teacher rows use the main window's own handler.
 * Search helpers append flat result rows, and every Init call appends a new group node rather than
 * replacing earlier ones.
 */
using NIM.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using SmartCampus.CustomControl;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using SmartCampusModel;
using SmartCampusTool;
using SmartCampusCommon;




namespace SmartCampus
{
    /// <summary>
    /// Apart from AddTvw, every method is static; AddTvw is an instance method, so it can only be
    /// called on a ChatList object.
    /// </summary>
    class ChatList
    {
        public static TreeViewItem AddTree;
        public static StackPanel UserHeader;
        public static Image UserIcon;
        public static BitmapImage image;
        public static TextBlock NickName;
        public static TreeViewItem ViewItemList;
        public static System.Collections.Specialized.StringCollection friend;

        //右键点击时选中节点
        static void AddTree_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The as-cast yields null for any sender that is not a TreeViewItem, and such events
            // are ignored; otherwise the pressed row receives keyboard focus.
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                item.Focus();
            }
        }

        //自定义右键菜单列表（发送信息和删除好友）
        static ContextMenu rightButtonMenu()
        {
            // A fresh menu is built on every call, with three entries in this order: send message,
            // a separator, delete friend.
            MenuItem SendMsg = new MenuItem();
            SendMsg.Header = "发送消息";

            MenuItem Delete = new MenuItem();
            Delete.Header = "删除好友";
            
            ContextMenu cm = new ContextMenu();
            cm.Items.Add(SendMsg);          //发送消息
            cm.Items.Add(new Separator());  //添加菜单项分割线
            cm.Items.Add(Delete);           //删除好友
            return cm;
        }

        //学生群组通讯录初始化
        public static void StudentListInit(MainWin ContactList, GroupList crl, StudentList parenta)
        {
            try
            {
                // The group node for one administrative class is attached to TvwSAdminClass only
                // at the very end, so an exception inside the loop is reported by the catch and
                // leaves the tree unchanged.
                TreeViewItem tvi = new TreeViewItem();
                // RGB 51,51,51 is the dark gray #333333, used for group text in every Init method.
                tvi.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                // With no member data the method returns before anything is attached, so the class
                // gets no node at all, not even an empty one.
                if (parenta.data == null) return;
                // tag records the ids already added, filled from slot 0 upward by id; each pass
                // adds at most one id, so id never passes data.Count and the array cannot
                // overflow.
                string[] tag = new string[parenta.data.Count];
                int id = 0;
                if (parenta.data != null)
                {
                    for (int i = 0; i < parenta.data.Count; i++)
                    {
                        // Only members whose type is 2 are listed; all other entries are skipped
                        // and not counted.
                        if (parenta.data[i].type == 2)
                        {
                            // Duplicate ids are dropped: with type-2 entries A, B, A the loop adds
                            // rows for A and B, id ends at 2, and the header reads "<group_name>
                            // (2)".
                            if (!tag.Contains(parenta.data[i].id))
                            {
                                TreeViewItem item = new TreeViewItem();
                                FriendList fl = new FriendList();
                                fl.Width = 265;
                                // An empty headImage or the value "1" falls back to the bundled
                                // default icon; any other value is loaded as a relative or
                                // absolute URI.
                                if (parenta.data[i].headImage == "" || parenta.data[i].headImage == "1")
                                {
                                    fl.UserHead = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
                                }
                                else
                                {
                                    fl.UserHead = new BitmapImage(new Uri(parenta.data[i].headImage, UriKind.RelativeOrAbsolute));
                                }
                                fl.FriendName = parenta.data[i].name;
                                fl.UserId = parenta.data[i].id;
                                fl.ClassName = crl.group_name;
                                fl.StudentNo = parenta.data[i].studentNo;
                                item.Width = 265;
                                item.Header = fl;
                                // The row's Tag is the member id, which Talking_MouseDoubleClick
                                // compares with the Tags of recent-session rows so the same
                                // contact is not added to that list twice.
                                item.Tag = parenta.data[i].id;
                                // The negative left margin pulls member rows 40 units left; member
                                // rows built by the other Init methods use the same offset.
                                item.Margin = new Thickness(-40, 1, 0, 1);
                                item.Style = ContactList.FindResource("TreeViewItemStyle_Normal") as Style;
                                // PreviewMouseDown fires on every press, so
                                // Talking_MouseDoubleClick itself separates double clicks from
                                // single ones by ClickCount.
                                item.PreviewMouseDown += new MouseButtonEventHandler(Talking_MouseDoubleClick);
                                tvi.Items.Add(item);
                                tag[id++] = parenta.data[i].id;
                            }
                        }
                    }
                }
                // The count in the header is id, the number of unique type-2 rows actually added,
                // not data.Count.
                string header = string.Format(crl.group_name + " (" + id + ")");
                tvi.Header = header;
                tvi.Margin = new Thickness(15, 6, 0, 0);
                tvi.Style = ContactList.FindResource("TwoTreeViewItem") as Style;
                ContactList.TvwSAdminClass.Items.Add(tvi);
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user with its message and stack trace and then
                // swallowed, so callers never see the exception.
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //走班通讯录初始化
        public static void GoStudentLstInit(MainWin ContactList, GoClassList crl, GoClassStudent parenta)
        {
            try
            {
                // Two parallel group nodes are built for one moving class: tvi collects student
                // rows for TvwSGoClass, tvi2 collects parent rows for TvwPGoClass, one row of each
                // per list entry.
                TreeViewItem tvi = new TreeViewItem();
                TreeViewItem tvi2 = new TreeViewItem();
                tvi.Foreground = tvi2.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                // A null studentList still produces both group nodes, empty but carrying the
                // header count taken from crl.
                if (parenta.data.studentList != null)
                {
                    for (int i = 0; i < parenta.data.studentList.Count; i++)
                    {
                        TreeViewItem item = new TreeViewItem();
                        TreeViewItem item2 = new TreeViewItem();
                        FriendList fl = new FriendList();
                        FriendList fl2 = new FriendList();
                        fl.Width = fl2.Width = 265;
                        // Every student and parent row here gets the default icon; no per-person
                        // image is read.
                        fl.UserHead = fl2.UserHead = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
                        fl.FriendName = parenta.data.studentList[i].studentName;
                        fl.UserId = parenta.data.studentList[i].studentUserId;
                        fl.ClassName = parenta.data.studentList[i].class_name;
                        // StudentNo holds the student id on the student row and the parent's
                        // mobile on the parent row, both converted to text.
                        fl.StudentNo = parenta.data.studentList[i].studentId.ToString();
                        fl2.FriendName = parenta.data.studentList[i].parentName;
                        fl2.UserId = parenta.data.studentList[i].parentUserId;
                        fl2.ClassName = parenta.data.studentList[i].class_name;
                        fl2.StudentNo = parenta.data.studentList[i].parentMobile.ToString();
                        item.Width = item2.Width = 265;
                        item.Header = fl;
                        item2.Header = fl2;
                        // Each row is tagged with its own user id, as its session is.
                        item.Tag = parenta.data.studentList[i].studentUserId;
                        item2.Tag = parenta.data.studentList[i].parentUserId;
                        item.Margin = item2.Margin = new Thickness(-40, 1, 0, 1);
                        item.Style = item2.Style = ContactList.FindResource("TreeViewItemStyle_Normal") as Style;
                        // Student and parent rows share the same press handler, so either can open
                        // a session for its own user id.
                        item.PreviewMouseDown += new MouseButtonEventHandler(Talking_MouseDoubleClick);
                        item2.PreviewMouseDown += new MouseButtonEventHandler(Talking_MouseDoubleClick);
                        tvi.Items.Add(item);
                        tvi2.Items.Add(item2);
                    }
                }
                // The header count is crl.studentCount as reported for the class, not the number
                // of rows added; subject "Math", room "301" and count 40 give "Math(301) (40)".
                string header = string.Format(crl.subject_name + "(" + crl.roomName + ") (" + crl.studentCount + ")");
                tvi2.Header = tvi.Header = header;
                tvi2.Margin = tvi.Margin = new Thickness(15, 6, 0, 0);
                tvi2.Style = tvi.Style = ContactList.FindResource("TwoTreeViewItem") as Style;
                ContactList.TvwSGoClass.Items.Add(tvi);
                ContactList.TvwPGoClass.Items.Add(tvi2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //一般群组通讯录初始化
        public static void DefinedGroupLstInit(MainWin ContactList, CustomGroup crl, DefinedGroupNum parenta, int usertype)
        {
            try
            {
                // Custom groups are not deduplicated: every entry becomes a row and is counted in
                // the header.
                TreeViewItem tvi = new TreeViewItem();
                tvi.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                if (parenta.data != null)
                {
                    for (int i = 0; i < parenta.data.Count; i++)
                    {
                        TreeViewItem item = new TreeViewItem();
                        FriendList fl = new FriendList();
                        fl.Width = 265;
                        fl.UserHead = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
                        fl.FriendName = parenta.data[i].name;
                        // UserId comes from userId, while Tag and StudentNo come from the entry's
                        // id, so the Tag compared against recent sessions is the entry id.
                        fl.UserId = parenta.data[i].userId;
                        fl.ClassName = crl.groupName;
                        fl.StudentNo = parenta.data[i].id.ToString();
                        item.Width = 265;
                        item.Header = fl;
                        item.Tag = parenta.data[i].id.ToString();
                        item.Margin = new Thickness(-40, 1, 0, 1);
                        item.Style = ContactList.FindResource("TreeViewItemStyle_Normal") as Style;
                        item.PreviewMouseDown += new MouseButtonEventHandler(Talking_MouseDoubleClick);
                        tvi.Items.Add(item);
                    }
                }
                // A null member list still yields an attached node headed "<groupName>(0)";
                // otherwise the count is data.Count, with no space before the bracket.
                string header = "";
                if (parenta.data == null)
                {
                    header = string.Format(crl.groupName + "(0)");
                }
                else
                {
                    header = string.Format(crl.groupName + "(" + parenta.data.Count + ")");
                }
                tvi.Header = header;
                tvi.Margin = new Thickness(15, 6, 0, 0);
                tvi.Style = ContactList.FindResource("TwoTreeViewItem") as Style;
                // usertype picks the target tree: 0 for TvwTeachersGroup, 1 for TvwPStuGroup, and
                // any other value, negative ones included, for TvwSStuGroup.
                if (usertype == 0)
                {
                    ContactList.TvwTeachersGroup.Items.Add(tvi);
                }
                else if (usertype == 1)
                {
                    ContactList.TvwPStuGroup.Items.Add(tvi);
                }
                else
                {
                    ContactList.TvwSStuGroup.Items.Add(tvi);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //家长通讯录初始化
        public static void ParentListInit(MainWin ContactList, string crl, int classd, ParentList parenta)
        {
            try
            {
                // crl is the class name, used both as each row's ClassName and as the header text.
                TreeViewItem tvi = new TreeViewItem();
                tvi.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                if (parenta != null)
                {
                    for (int i = 0; i < parenta.data.Count; i++)
                    {
                        TreeViewItem item = new TreeViewItem();
                        FriendList fl = new FriendList();
                        fl.Width = 265;
                        // A face is used only if it is non-empty, at least 20 characters long and
                        // not "1"; shorter values fall back to the default icon.
                        if (parenta.data[i].face != "" && parenta.data[i].face.Length >= 20 && parenta.data[i].face != "1")
                        {
                            fl.UserHead = new BitmapImage(new Uri(parenta.data[i].face, UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            fl.UserHead = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
                        }
                        fl.FriendName = parenta.data[i].name;
                        // Parent rows are given no Tag, unlike the member rows built by the other
                        // Init methods.
                        fl.UserId = parenta.data[i].user_id;
                        fl.ClassName = crl;
                        // StudentNo holds the parent's mobile number here.
                        fl.StudentNo = parenta.data[i].parent_mobile;
                        item.Width = 265;
                        item.Header = fl;
                        item.Margin = new Thickness(-40, 1, 0, 1);
                        item.Style = ContactList.FindResource("TreeViewItemStyle_Normal") as Style;
                        item.PreviewMouseDown += new MouseButtonEventHandler(Talking_MouseDoubleClick);
                        tvi.Items.Add(item);
                    }
                }
                // The header count is data.Count, so repeated parents are listed and counted as
                // they come.
                string header = string.Format(crl + " (" + parenta.data.Count + ")");
                tvi.Header = header;
                tvi.Margin = new Thickness(15, 6, 0, 0);
                tvi.Style = ContactList.FindResource("TwoTreeViewItem") as Style;
                ContactList.TvwPAdminClass.Items.Add(tvi);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //教师通讯录初始化
        public static void AddTeacherListInit(MainWin ContactList, TeacherGroupList crl, int classd, TeacherList parenta, bool isfirst)
        {
            try
            {
                // The group name comes from crl.data[classd], so classd must be a valid index into
                // crl.data; otherwise the index error is reported by the catch and nothing is
                // added.
                TreeViewItem tvi = new TreeViewItem();
                tvi.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                // With no teacher data nothing is attached, as in StudentListInit.
                if (parenta.data == null) return;
                string[] tag = new string[parenta.data.Count];
                int id = 0;
                if (parenta != null)
                {
                    for (int i = 0; i < parenta.data.Count; i++)
                    {
                        // Teachers are deduplicated by user_id with the same tag-array scheme as
                        // StudentListInit.
                        if (!tag.Contains(parenta.data[i].user_id))
                        {
                            TreeViewItem item = new TreeViewItem();
                            FriendList fl = new FriendList();
                            fl.Width = 265;
                            // Besides the length and "1" checks used elsewhere, the face must also
                            // pass ValidatorHelper.IsUrl before it is loaded.
                            if (parenta.data[i].face != "" && parenta.data[i].face.Length >= 20 && parenta.data[i].face != "1" && ValidatorHelper.IsUrl(parenta.data[i].face))
                            {
                                // When isfirst is set the face is parsed as an absolute URI;
                                // otherwise it may be relative or absolute.
                                if (isfirst)
                                {
                                    fl.UserHead = new BitmapImage(new Uri(parenta.data[i].face));
                                    int fileindex = parenta.data[i].face.LastIndexOf('/');
                                    string filename = parenta.data[i].face.Substring(fileindex + 1);
                                }
                                else
                                {
                                    fl.UserHead = new BitmapImage(new Uri(parenta.data[i].face, UriKind.RelativeOrAbsolute));
                                }
                            }
                            else
                            {
                                fl.UserHead = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
                            }
                            fl.FriendName = parenta.data[i].name;
                            fl.ClassName = crl.data[classd].group_name;
                            fl.UserId = parenta.data[i].user_id;
                            fl.StudentNo = parenta.data[i].teacher_mobile;
                            item.Width = 265;
                            item.Header = fl;
                            item.Margin = new Thickness(-40, 1, 0, 1);
                            item.Style = ContactList.FindResource("TreeViewItemStyle_Normal") as Style;
                            // Teacher rows answer MouseLeftButtonUp with the main window's
                            // TeacherTalking_MouseDoubleClick instead of Talking_MouseDoubleClick,
                            // so the ClickCount handling below does not apply to them.
                            item.MouseLeftButtonUp += new MouseButtonEventHandler(ContactList.TeacherTalking_MouseDoubleClick);
                            tvi.Items.Add(item);
                            tag[id++] = parenta.data[i].user_id;
                        }
                    }
                }
                // As in StudentListInit, the header count is the number of unique rows added.
                string header = string.Format(crl.data[classd].group_name + " (" + id + ")");
                tvi.Header = header;
                tvi.Margin = new Thickness(15, 6, 0, 0);
                tvi.Style = ContactList.FindResource("TwoTreeViewItem") as Style;

                ContactList.TvwOrganization.Items.Add(tvi);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //通讯录左键双击事件
        public static void Talking_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // isc becomes true when a recent-session row with the same Tag already exists.
            bool isc = false;
            // This runs on every press; only the second press of a double click, where ClickCount
            // is 2, opens a chat.
            if (e.ClickCount == 2)
            {
                TreeViewItem tvi = sender as TreeViewItem;
                List<Chat> cl = new List<Chat>();
                Chat cl1 = new Chat();
                NIMSessionType type;
                // While contact tab 0 is selected the session is a team session; any other
                // selected tab yields a peer-to-peer session.
                if (UserDefinition.MainWindow.tab_contact.SelectedIndex == 0)
                {
                    type = NIMSessionType.kNIMSessionTypeTeam;
                }
                else
                {
                    type = NIMSessionType.kNIMSessionTypeP2P;
                }
                // The sender must be a TreeViewItem whose Header is a FriendList, as the Init
                // methods set up; the Chat record is filled from it and stamped with the current
                // time.
                cl1.send_userid = ((FriendList)tvi.Header).UserId;
                cl1.send_name = ((FriendList)tvi.Header).FriendName;
                cl1.infotime = DateTimeConvert.ToTimetag(System.DateTime.Now);
                cl1.headimage = ((FriendList)tvi.Header).UserHead.ToString();
                // session_type stores the enum member's name, for example "kNIMSessionTypeP2P".
                cl1.session_type = type.ToString();
                cl.Add(cl1);
                // Every recent-session row is checked, without stopping at the first match; static
                // object.Equals compares string Tags by value, so "15" matches "15" but not a
                // boxed number 15.
                foreach (TreeViewItem treeItem in UserDefinition.MainWindow.recentSessionList.Items)
                {
                    if (Equals(treeItem.Tag, tvi.Tag))
                    {
                        isc = true;
                    }
                }
                // Only a new contact is passed to SQLiteConnect.fillChatList, added to the
                // recent-session tree with "add" and appended to UserDefinition.chatcontact; an
                // existing one is just shown.
                if (!isc)
                {
                    SmartCampusCommon.SQLiteConnect.fillChatList(cl1);
                    RecentSessionList.ContactListInit(UserDefinition.MainWindow, cl, cl1.send_userid, "add");
                    UserDefinition.chatcontact.Add(cl1);
                }
                // Whether the contact was new or not, the main frame switches to tab 1.
                UserDefinition.MainWindow.MainFrm1.SelectedIndex = 1;
            }
            else
            {
                // Any other press, including the first click of a double click and ClickCount 3 or
                // higher, is forwarded to the main window's StudentTalking_MouseDoubleClick.
                UserDefinition.MainWindow.StudentTalking_MouseDoubleClick(sender, e);
            }
        }

        //检索出来的学生添加到学生群组通讯录
        public static void SearchList(MainWin main, TreeView tview, string name, string id, string group)
        {
            // Adds one search result row to the given tree; earlier rows stay in place, and no
            // mouse handler is attached here.
            TreeViewItem item = new TreeViewItem();
            item.Tag = id;
            item.Margin = new Thickness(-20, 0, 0, 1);
            ChatItem fl = new ChatItem();
            item.Style = main.FindResource("ThreeTreeViewItem") as Style;
            fl.Width = 245;
            fl.UserID = id;
            // The time field is given the text "yc" and then hidden, so search rows show no time.
            fl.txttime.Text = "yc";
            fl.txttime.Visibility = Visibility.Hidden;
            // group goes into UserInfo, and the icon is always the default one, whatever the
            // result.
            fl.UserInfo = group;
            fl.UserIco = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
            fl.UserName = name;
            item.Header = fl;
            tview.Items.Add(item);
        }

        //检索出来的教师添加到教师群组通讯录
        public static void SearchListInit(MainWin mainwin, List<DatumList> parenta)
        {
            try
            {
                // tvi is replaced by a new item for each result before it is used.
                TreeViewItem tvi = new TreeViewItem();
                TreeViewItem item = new TreeViewItem();
                // Results are deduplicated by user_id with the same tag-array scheme as the Init
                // methods.
                string[] tag = new string[parenta.Count];
                int id = 0;
                if (parenta != null)
                {
                    for (int i = 0; i < parenta.Count; i++)
                    {
                        if (!tag.Contains(parenta[i].user_id))
                        {
                            // Each row is assembled by hand: a 40-high horizontal StackPanel
                            // holding a 25×25 rounded Border painted with the avatar, then a
                            // TextBlock with the name.
                            TextBlock tb = new TextBlock();
                            tb.FontSize = 13;
                            tb.Foreground = System.Windows.Media.Brushes.Black;
                            tb.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                            tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                            StackPanel stack = new StackPanel();
                            stack.Margin = new Thickness(30, 0, 0, 0);
                            stack.Orientation = Orientation.Horizontal;
                            stack.Height = 40;
                            stack.Width = 215;


                            Border item1 = new Border();
                            item1.Height = 25;
                            item1.Width = 25;
                            item1.CornerRadius = new System.Windows.CornerRadius(5);
                            item1.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                            item1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            item1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            // The avatar Border carries teacher_id, while the name TextBlock
                            // carries user_id.
                            item1.Tag = parenta[i].teacher_id;
                            // The face rule matches ParentListInit: non-empty, at least 20
                            // characters and not "1", with no IsUrl check.
                            if (parenta[i].face != "" && parenta[i].face.Length >= 20 && parenta[i].face != "1")
                            {
                                item1.Background = new ImageBrush(new BitmapImage(new Uri(parenta[i].face, UriKind.RelativeOrAbsolute)));
                            }
                            else
                            {
                                item1.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                            }
                            tvi = new TreeViewItem();
                            tb.Text = parenta[i].name;
                            tb.Tag = parenta[i].user_id;
                            stack.Children.Add(item1);
                            stack.Children.Add(tb);
                            tvi.Header = stack;
                            tvi.Margin = new Thickness(-40, 1, 0, 1);
                            tvi.Style = mainwin.FindResource("TreeViewItemStyle_Normal") as Style;
                            // Rows take their style and handler from mainwin but are added to
                            // UserDefinition.MainWindow.friend, after any rows already there.
                            tvi.MouseLeftButtonUp += new MouseButtonEventHandler(mainwin.TeacherTalking_MouseDoubleClick);
                            UserDefinition.MainWindow.friend.Items.Add(tvi);
                            tag[id++] = parenta[i].user_id;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds the same avatar-and-name row as SearchListInit for parenta.data[i], but attaches
        /// no click handler and takes its style from UserDefinition.MainWindow.
        /// </summary>
        private TreeViewItem AddTvw(TeacherList parenta, int i)
        {
            TextBlock tb = new TextBlock();
            tb.FontSize = 13;
            tb.Foreground = System.Windows.Media.Brushes.Black;
            tb.Margin = new System.Windows.Thickness(10, 0, 0, 0);
            tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            StackPanel stack = new StackPanel();
            stack.Margin = new Thickness(30, 0, 0, 0);
            stack.Orientation = Orientation.Horizontal;
            stack.Height = 40;
            stack.Width = 215;


            Border item1 = new Border();
            item1.Height = 25;
            item1.Width = 25;
            item1.CornerRadius = new System.Windows.CornerRadius(5);
            item1.Margin = new System.Windows.Thickness(10, 0, 0, 0);
            item1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            item1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // As in SearchListInit, the Border is tagged with teacher_id and the TextBlock with
            // user_id.
            item1.Tag = parenta.data[i].teacher_id;
            // The same 20-character face rule applies; anything else gets the default icon.
            if (parenta.data[i].face != "" && parenta.data[i].face.Length >= 20 && parenta.data[i].face != "1")
            {
                item1.Background = new ImageBrush(new BitmapImage(new Uri(parenta.data[i].face, UriKind.RelativeOrAbsolute)));
            }
            else
            {
                item1.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
            }

            tb.Text = parenta.data[i].name;
            tb.Tag = parenta.data[i].user_id;
            TreeViewItem tvi = new TreeViewItem();
            stack.Children.Add(item1);
            stack.Children.Add(tb);
            tvi.Header = stack;
            tvi.Margin = new Thickness(-40, 1, 0, 1);

            tvi.Style = UserDefinition.MainWindow.FindResource("TreeViewItemStyle_Normal") as Style;
            return tvi;
        }
    }
}
