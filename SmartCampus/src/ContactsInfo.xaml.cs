/*
 * A WPF page that shows one contact's details: a team, a teacher, a parent or a student, selected
 * by a group number 0 to 3. A constructor first calls common to choose the visible panels and
 * field labels. It then fills the values either from the clicked tree item's FriendList header or
 * from the local SQLite search tables. sendinfo_Click turns the displayed contact into a Chat
 * record, highlights or adds it in the main window's recent-session list, and selects or opens its
 * chat tab. For teams, ImaTSet_MouseLeftButtonDown invites members through the NIM team API,
 * collects the accepted IDs in _memberCollection, and Resh redraws them as avatar tiles.
 */
using NIM.Team;
using SmartCampus.CustomControl;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using NIM.Session;

namespace SmartCampus
{
    public partial class ContactsInfo : Page
    {
        /// <summary>
        /// Starts at 5, which matches no group, so a page built with the parameterless constructor
        /// takes the one-to-one branch in sendinfo_Click; both content methods overwrite it with
        /// the real group.
        /// </summary>
        int grouplist = 5;
        /// <summary>
        /// Team ID used by the invite dialog and the invite call; it is set from the tree item's
        /// tag for teams, and SearchContentInfo sets it to whatever id is passed, for any group.
        /// </summary>
        string teamid = null;
        /// <summary>
        /// IDs of invited members to draw in the team panel; being a set, an ID returned by several
        /// invites is kept and drawn once.
        /// </summary>
        HashSet<string> _memberCollection = new HashSet<string>();
        TeamList teamlist = null;

        /// <summary>
        /// 无参数初始化
        /// </summary>
        public ContactsInfo()
        {

            // No group layout or content is set here, and UserDefinition.contactsinfo is not
            // updated.
            InitializeComponent();
        }

        /// <summary>
        /// 两参数初始化  通过列表
        /// </summary>
        /// <param name="contentgroup">是哪一组 0为群组  1为教师  2为家长  3为学生</param>
        /// <param name="item">列表中选中的项</param>
        public ContactsInfo(int contentgroup, System.Windows.Controls.TreeViewItem item)
        {
            InitializeComponent();
            // Registers this page in UserDefinition.contactsinfo before any content is filled.
            UserDefinition.contactsinfo = this;
            this.ShowsNavigationUI = false;
            // common sets the panels and labels for the group, then ShowContentInfo fills the
            // values beside those labels.
            common(contentgroup);
            ShowContentInfo(contentgroup, item);
        }
        /// <summary>
        /// 三参数初始化 通过搜索
        /// </summary>
        public ContactsInfo(int contentgroup, string useid, string name)
        {
            InitializeComponent();
            UserDefinition.contactsinfo = this;
            this.ShowsNavigationUI = false;
            common(contentgroup);
            // Search results carry only an ID and a name, so the details are looked up again from
            // the local database.
            SearchContentInfo(contentgroup, useid, name);
        }

        /// <summary>
        /// 界面公共部分
        /// </summary>
        /// <param name="contentgroup"></param>
        private void common(int contentgroup)
        {
            // Group 0 shows the team panel, and groups 1 to 3 show the contact panel with their
            // own labels; any other value leaves the XAML defaults untouched.
            switch (contentgroup)
            {
                case 0:
                    this.ImaTset.Visibility = Visibility.Visible;
                    grouplist = contentgroup;
                   this.teamline.Visibility = Visibility.Visible;
                    this.TeamGroup.Visibility = Visibility.Visible;
                    this.ContactsGroup.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    this.TeamGroup.Visibility = Visibility.Collapsed;
                    this.ContactsGroup.Visibility = Visibility.Visible;
                    this.showcontent4.Visibility = Visibility.Visible;
                    this.showinfo4.Visibility = Visibility.Visible;
                    this.showline.Visibility = Visibility.Visible;
                    this.teamline.Visibility = Visibility.Collapsed;
                    this.showinfo1.Text = "职工编号";
                    this.showinfo2.Text = "手 机 号";
                    this.showinfo3.Text = "任教学科";
                    this.showinfo4.Text = "部      门";
                    break;
                case 2:
                    this.TeamGroup.Visibility = Visibility.Collapsed;
                    this.ContactsGroup.Visibility = Visibility.Visible;
                    this.showcontent4.Visibility = Visibility.Visible;
                    this.showinfo4.Visibility = Visibility.Visible;
                    this.showline.Visibility = Visibility.Visible;
                    this.teamline.Visibility = Visibility.Collapsed;
                    this.showinfo1.Text = "子女班级";
                    this.showinfo2.Text = "子女姓名";
                    this.showinfo3.Text = "手 机 号";
                    this.showinfo4.Text = "成员关系";
                    break;
                case 3:
                    this.TeamGroup.Visibility = Visibility.Collapsed;
                    this.ContactsGroup.Visibility = Visibility.Visible;
                    // Students have only three fields, so the fourth row and its separator line
                    // are collapsed.
                    this.showcontent4.Visibility = Visibility.Collapsed;
                    this.showinfo4.Visibility = Visibility.Collapsed;
                    this.showline.Visibility = Visibility.Collapsed;
                    this.teamline.Visibility = Visibility.Collapsed;
                    this.showinfo1.Text = "学   号";
                    this.showinfo2.Text = "学籍号";
                    this.showinfo3.Text = "班   级";
                    break;
            }
        }
        /// <summary>
        /// 关联信息
        /// </summary>
        /// <param name="contentgroup"></param>
        /// <param name="item"></param>
        private void ShowContentInfo(int contentgroup, System.Windows.Controls.TreeViewItem item)
        {
            grouplist = contentgroup;


            // Teams get their name and avatar in the switch below, so the person lookup runs only
            // for groups 1 to 3.
            if (contentgroup != 0)
            {
                contentname.Text = ((FriendList)item.Header).FriendName;
                contentname.Tag = ((FriendList)item.Header).UserId;
                string[] user = CommonInfo.lookUserInfo(contentname.Tag.ToString());
                // lookUserInfo's element 1 is used as the avatar URL; a null array, or a null or
                // empty element, falls back to the packaged default header icon.
                if (user != null && user[1] != null && user[1] != "")
                {
                    contenthead.Background = new ImageBrush(new BitmapImage(new Uri(user[1])));
                }
                else
                {
                    contenthead.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                }
            }


            switch (contentgroup)
            {
                case 0:
                    this.teamname.Text = ((FriendList)item.Header).FriendName;
                    this.teamname.Tag = ((FriendList)item.Header).UserId;
                    // The team name and ID are copied into contentname as well, because
                    // sendinfo_Click writes the session row from contentname whatever the group.
                    contentname.Tag = this.teamname.Tag;
                    contentname.Text = this.teamname.Text;
                    contenthead.Background = new ImageBrush(((FriendList)item.Header).UserHead);
                    // Keeps the team ID for the invite dialog and invite call in
                    // ImaTSet_MouseLeftButtonDown.
                    teamid = this.teamname.Tag.ToString();
                    NIM.Team.TeamAPI.QueryTeamMembersInfo(this.teamname.Tag.ToString(), delegate (string tid, int coutn, bool hasUinfo, NIM.Team.NIMTeamMemberInfo[] info)
                    {
                    });
                    break;
                case 1:
                    // Values come straight from FriendList properties; the second to fourth fields
                    // get one or two leading spaces.
                    showcontent1.Text = ((FriendList)item.Header).UserId; ;
                    showcontent2.Text = " " + ((FriendList)item.Header).StudentNo;
                    showcontent4.Text = " " + ((FriendList)item.Header).ClassName;
                    break;
                case 2:
                    showcontent1.Text = ((FriendList)item.Header).StudentNo;
                    showcontent2.Text = " " + ((FriendList)item.Header).UserId;
                    showcontent3.Text = "  " + ((FriendList)item.Header).ClassName;
                    break;
                case 3:
                    showcontent3.Text = " " + ((FriendList)item.Header).ClassName;
                    break;
            }
        }


        /// <summary>
        /// 关联信息1
        /// </summary>
        /// <param name="contentgroup"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        private void SearchContentInfo(int contentgroup, string id, string name)
        {
            teamid = id;
            grouplist = contentgroup;
            if (contentgroup != 0)
            {
                contentname.Tag = id;
                string[] user = CommonInfo.lookUserInfo(id);
                if (user != null && user[1] != null && user[1] != "" && user[1].Length > 7 && user[1].Substring(0, 7) == "http://")
                {
                    try
                    {
                        contenthead.Background = new ImageBrush(new BitmapImage(new Uri(user[1])));
                    }
                    catch
                    {
                        // A URL that passes the prefix check but still cannot be parsed or loaded
                        // falls back to the default icon instead of ending the constructor with an
                        // exception.
                        contenthead.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }
                }
                else
                {
                    contenthead.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                }
            }

            switch (contentgroup)
            {
                case 0:
                    this.teamname.Text = name;
                    this.teamname.Tag = id;
                    NIM.Team.TeamAPI.QueryTeamMembersInfo(this.teamname.Tag.ToString(), delegate (string tid, int coutn, bool hasUinfo, NIM.Team.NIMTeamMemberInfo[] info)
                    {
                    });
                    break;
                case 1:
                    // Only the first matching row is used; column 1 becomes the displayed name,
                    // and nothing here is changed when there are no rows.
                    DataTable teacher = SQLiteConnect.SearchTeacher("0", id);
                    if (teacher.Rows.Count != 0)
                    {
                        this.contentname.Text = teacher.Rows[0][1].ToString();
                        this.showcontent1.Text = teacher.Rows[0][0].ToString();
                        this.showcontent2.Text = " " + teacher.Rows[0][1].ToString();
                        this.showcontent4.Text = " " + teacher.Rows[0][0].ToString();
                    }
                    break;
                case 2:
                    DataTable parent = SQLiteConnect.SearchParent("0", id);
                    if (parent.Rows.Count != 0)
                    {
                        this.contentname.Text = parent.Rows[0][1].ToString();
                        this.showcontent1.Text = parent.Rows[0][1].ToString();
                        this.showcontent2.Text = " " + parent.Rows[0][0].ToString();
                    }
                    break;
                case 3:
                    // An id of "0" skips the database lookup and shows only the name passed in.
                    if (id != "0")
                    {
                        DataTable student = SQLiteConnect.SearchStudent("0", id);
                        if (student.Rows.Count != 0)
                        {
                            this.contentname.Text = student.Rows[0][1].ToString();
                            this.showcontent1.Text = student.Rows[0][1].ToString();
                            this.showcontent2.Text = " " + student.Rows[0][0].ToString();
                        }
                    }
                    else
                    {
                        this.contentname.Text = name;
                    }

                    break;
            }
        }


        /// <summary>
        /// 发送消息，开始聊天
        /// </summary>
        public void sendinfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NIMSessionType st;
                List<Chat> chat = new List<Chat>();
                Chat chator = new Chat();
                // Group 0 opens a team session keyed by the team tag, and every other group opens
                // a one-to-one session keyed by contentname's tag; both tags must be set by a
                // content method first, or ToString throws and the catch below reports it.
                if (grouplist == 0)
                {
                    chator.send_userid = this.teamname.Tag.ToString();
                    chator.send_name = this.teamname.Text;
                    st = NIMSessionType.kNIMSessionTypeTeam;
                }
                else
                {
                    chator.send_userid = contentname.Tag.ToString();
                    chator.send_name = contentname.Text;
                    st = NIMSessionType.kNIMSessionTypeP2P;
                }
                chator.infotime = DateTimeConvert.ToTimetag(DateTime.Now);
                // Stores the string form of the avatar's image source, so the recent list and
                // session row can show the same picture; this needs contenthead's background to be
                // an ImageBrush, which every content path sets.
                chator.headimage = ((ImageBrush)contenthead.Background).ImageSource.ToString();
                chator.session_type = st.ToString();
                chat.Add(chator);

                bool ishave = false;
                // Switches the main window's frame to index 1 before touching the session list and
                // chat tabs.
                UserDefinition.MainWindow.MainFrm1.SelectedIndex = 1;
                // Invoke runs the delegate synchronously on the UI thread, so the session list and
                // tab control are changed on their owning thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    foreach (TreeViewItem j in UserDefinition.MainWindow.recentSessionList.Items)
                    {
                        j.Background = new SolidColorBrush(Colors.White);
                        ((ChatItem)j.Header).Background = new SolidColorBrush(Colors.White);
                        // Every entry is first reset to white, then the entry whose tag equals the
                        // session ID is given the light-blue highlight, so exactly the matching
                        // entries end up highlighted.
                        if (j.Tag.ToString() == chator.send_userid)
                        {
                            ishave = true;
                            ((ChatItem)j.Header).Background = new SolidColorBrush(Color.FromRgb(230, 245, 250));
                            j.Background = new SolidColorBrush(Color.FromRgb(236, 245, 250));
                        }
                    }
                    // A session not yet in the list is written to the database, added to the
                    // recent-session list through a one-element list with "add", and appended to
                    // the in-memory chatcontact list.
                    if (!ishave)
                    {
                        ishave = false;
                        //添加到数据库
                        SQLiteConnect.fillChatList(chator);
                        //添加到最近会话列表
                        RecentSessionList.ContactListInit(UserDefinition.MainWindow, chat, chator.send_userid, "add");
                        //添加到内存
                        UserDefinition.chatcontact.Add(chator);
                    }


                    // Chat tabs use the session ID as their header; if one exists it is selected
                    // and the delegate returns, so no new tab and no new session row are created.
                    foreach (TabItem j in UserDefinition.MainWindow.chat1.Items)
                    {
                        if (j.Header.ToString() == chator.send_userid)
                        {
                            UserDefinition.MainWindow.chat1.SelectedItem = j;
                            return;
                        }
                    }
                    //在切换选项卡中添加本次聊天
                    TabItem item = new TabItem();
                    item.Header = chator.send_userid;
                    WeChat winchat = new WeChat(chator.send_userid, chator.send_name, st, false);
                    Frame fm = new Frame() { Content = winchat };
                    fm.Margin = new System.Windows.Thickness(-4, -4, -4, -4);
                    item.Content = fm;
                    UserDefinition.MainWindow.chat1.Items.Add(item);

                    //条状到本次聊天的选项卡切换上
                    UserDefinition.MainWindow.chat1.SelectedIndex = UserDefinition.MainWindow.chat1.Items.Count - 1;
                    // A row is added to UserDefinition.ressioner only when a new tab was created,
                    // with empty info and infotype and the same time and avatar as the Chat
                    // record.
                    DataRow conter = UserDefinition.ressioner.NewRow();
                    conter["ContactsUserid"] = contentname.Tag.ToString();
                    conter["name"] = contentname.Text;
                    conter["infotime"] = chator.infotime;
                    conter["info"] = "";
                    conter["infotype"] = "";
                    conter["headimage"] = chator.headimage;
                    conter["session_type"] = st.ToString();
                    UserDefinition.ressioner.Rows.Add(conter);
                }));
            }

            catch (Exception E)
            {
                // Any exception here, including a failed cast or a missing tag, is shown in full
                // in a message box rather than rethrown.
                MessageBox.Show(E.ToString());
            }
        }

        private void ImaAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // ShowDialog blocks until the ChooseFriends window is closed.
            ChooseFriends choose = new ChooseFriends();
            choose.ShowDialog();
        }


        private void Resh()
        {
            // BeginInvoke queues the rebuild on the panel's dispatcher, so Resh can be called from
            // any thread and returns before the tiles are drawn.
            this.teamg.Dispatcher.BeginInvoke(new Action(() =>

            {

                // The tiles are rebuilt from the whole collection on each call.
                this.teamg.Children.Clear();
                foreach (string member in this._memberCollection)
                {
                    TextBlock memberText = new TextBlock();

                    memberText.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                    memberText.Margin = new Thickness(5, 5, 5, 0);
                    memberText.HorizontalAlignment = HorizontalAlignment.Center;
                    memberText.Foreground = Brushes.Black;
                    StackPanel mpanel = new StackPanel();

                    mpanel.Orientation = Orientation.Vertical;
                    mpanel.Height = 70;
                    mpanel.Width = 60;

                    Border headimg = new Border();
                    headimg.CornerRadius = new CornerRadius(3);
                    headimg.Height = 40;
                    headimg.Width = 40;



                    mpanel.Background = new SolidColorBrush(Colors.Transparent);
                    memberText.Tag = member;
                    // Element 0 of the lookup is the display name and element 1 is the avatar URL.
                    string[] infoonly = CommonInfo.lookUserInfo(member);
                    memberText.Text = infoonly[0];
                    // An avatar value of empty, null or "1" is treated as having no avatar, and
                    // the default header icon is used.
                    if (infoonly[1] != "" && infoonly[1] != null && infoonly[1] != "1")
                    {
                        headimg.Background = new ImageBrush(new BitmapImage(new Uri(infoonly[1])));
                    }
                    else
                    {

                        headimg.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }

                    headimg.Margin = new Thickness(0, 10, 0, 0);
                    headimg.VerticalAlignment = VerticalAlignment.Center;


                    mpanel.Margin = new Thickness(10, 8, 0, 0);
                    // When the lookup gives an empty name, the tile shows the raw member ID
                    // instead.
                    memberText.Text = memberText.Text == "" ? member : memberText.Text;

                    mpanel.Children.Add(headimg);
                    mpanel.Children.Add(memberText);

                    this.teamg.Children.Add(mpanel);
                }

            }));
        }

        private void ImaTSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The dialog receives the current team ID; after it closes, isCancel decides whether
            // anything is sent.
            CreateAdvancedTeam mod = new CreateAdvancedTeam(this.teamid);
            mod.ShowDialog();
            if (!mod.isCancel)
            {

                string[] invite = mod.Invite;
                NIM.Team.TeamAPI.Invite(this.teamid, invite, "", delegate (NIM.Team.NIMTeamEventData r)
                {
                    // Response code 200 or 810 counts as success; the returned IDs are added to
                    // the set and the tiles are redrawn from the whole set.
                    if ((int)r.TeamEvent.ResponseCode == 810 || (int)r.TeamEvent.ResponseCode == 200)
                    {
                        foreach (string s in r.TeamEvent.IdCollection)
                        {

                            this._memberCollection.Add(s);

                        }
                        this.Resh();
                    }
                    else
                    {
                        // The kNIMResNotExist code is shown as a Chinese message saying the target
                        // does not exist; any other failing code is shown by its enum name.
                        MessageBox.Show("添加失败:\r\n" + (r.TeamEvent.ResponseCode.ToString() == "kNIMResNotExist" ? "请求的目标（用户或对象）不存在" : r.TeamEvent.ResponseCode.ToString()));
                    }
                });
            }
        }
    }
}
