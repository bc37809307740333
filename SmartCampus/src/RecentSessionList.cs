/*
 * Loads the user's recent NIM sessions, merges them into the shared contact list and the
 * `ressioner` table, and draws them as rows in the main window's session tree. `LoadSessionList`
 * queries the SDK and turns each `SessionInfo` into a `Chat`. P2P entries update matching rows or
 * are appended and saved through `SQLiteConnect`, and `ContactListInit` then rebuilds the tree
 * from `UserDefinition.chatcontact`. `ContactListInit` queues its work on the tree's dispatcher
 * and builds one `TreeViewItem` with a `ChatItem` header per entry. Ids "3" to "7" are grouped
 * under a shared notice node. Each row's context menu can remove the session from the database,
 * the tree and the open chat tabs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NIM.Session;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using SmartCampus.CustomControl;
using SmartCampusCommon;
using SmartCampusTool;
using NIM.User;
using System.Windows.Input;
using SmartCampusModel;
using System.Threading;

namespace SmartCampus
{
    /// <summary>
    /// Keeps the SDK sessions read by `LoadSessionList`. Its static members build and edit the tree
    /// in `UserDefinition.MainWindow` directly.
    /// </summary>
    class RecentSessionList
    {
        private readonly InvokeActionWrapper _actionWrapper = new InvokeActionWrapper();
        readonly TreeView _sessionListBox = null;
        /// <summary>
        /// Gets every `Chat` built in `LoadSessionList`, including entries that are later skipped
        /// by `continue` and never reach `chatcontact`.
        /// </summary>
        readonly List<Chat> _sessionsCollection = new List<Chat>();
        private int _pinnedSessionsCount = 0;
        /// <summary>
        /// Receives each `SessionInfo` returned by the query. Nothing here clears it, so every call
        /// of `LoadSessionList` appends the full list again.
        /// </summary>
        readonly List<SessionInfo> _sessions = new List<SessionInfo>();
        public RecentSessionList(TreeView box)
        {
           
            _sessionListBox = box;
        }

        /// <summary>
        /// 第一次加载会话列表
        /// </summary>
        public void FirstLoadSessionList()
        {
            // Draws the tree from whatever `chatcontact` already holds, without querying the SDK.
            ContactListInit(UserDefinition.MainWindow, UserDefinition.chatcontact, UserLogin.nameid, "文件助手");
        }

        /// <summary>
        /// 加载会话列表
        /// </summary>
        public void LoadSessionList()
        {
            try
            {
                // The callback may run off the UI thread, so the shared lists and tables are
                // changed on the UI thread.
                SessionAPI.QueryAllRecentSession(delegate(int res_code, SesssionInfoList list)
                {
                    // `Invoke` blocks the SDK callback thread until every session has been merged
                    // and the tree rebuild has been queued.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        //防止会话列表为空导致出错
                        if (list == null || list.SessionList == null)
                        {
                            // With no sessions returned, the tree is still drawn from the existing
                            // contact list.
                            ContactListInit(UserDefinition.MainWindow, UserDefinition.chatcontact, UserLogin.nameid, "文件助手");
                        }
                        else
                        {
                            foreach (SessionInfo info in list.SessionList)
                            {
                                _sessions.Add(info);
                                Chat RecentSession = new Chat();
                                if (info.SessionType == NIMSessionType.kNIMSessionTypeTeam)
                                {
                                    // The cached team name and icon are written into the `Chat`
                                    // only when this callback runs. If it runs after the `AllTeam`
                                    // lookup below, its name replaces the table's `group_name`.
                                    NIM.Team.TeamAPI.QueryCachedTeamInfo(info.Id, (id, teaminfo) =>
                                    {
                                        RecentSession.send_name = teaminfo.Name;
                                        RecentSession.headimage = teaminfo.TeamIcon;
                                    });
                                }
                                else
                                {
                                    // The online name-card query is asynchronous, so `send_name`
                                    // may still be empty when it is checked below. In that case
                                    // the local user lookup fills it in.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        List<string> useridlist = new List<string>();
                                        useridlist.Add(info.Id);
                                        NIM.User.UserAPI.QueryUserNameCardOnline(useridlist, delegate(UserNameCard[] ret)
                                        {
                                            // An empty result leaves the name and icon as they
                                            // were. The fallback below then supplies them.
                                            if (ret == null || !ret.Any())
                                            {
                                                return;
                                            }
                                            RecentSession.send_name = ret[0].NickName;
                                            RecentSession.headimage = ret[0].IconUrl;
                                        });
                                    }), null);
                                
                                }
                                // Stays false only for P2P sessions with no row in `ressioner`.
                                // Those are the only sessions appended and saved at the end of the
                                // loop.
                                bool send_exist = false;
                                RecentSession.send_userid = info.Id;
                                RecentSession.infotime = info.Timetag;
                                RecentSession.infotype = info.MsgType.ToString();
                                RecentSession.session_type = info.SessionType.ToString();
                                // Picks the preview text by message type. Text keeps its content,
                                // images get a fixed label, and files show their name. Custom
                                // messages leave `info` unchanged, and every other type gets an
                                // empty string.
                                if (info.MsgType == NIM.NIMMessageType.kNIMMessageTypeText)
                                {
                                    RecentSession.info = info.Content;
                                }
                                else if (info.MsgType == NIM.NIMMessageType.kNIMMessageTypeImage)
                                {
                                    RecentSession.info = "[图片]";
                                }
                                else if (info.MsgType == NIM.NIMMessageType.kNIMMessageTypeFile)
                                {
                                    // File message content is parsed as JSON and must carry a
                                    // `name` property.
                                    JObject tempBody = JObject.Parse(info.Content);
                                    RecentSession.info = tempBody["name"].ToString();
                                }
                                else if (info.MsgType != NIM.NIMMessageType.kNIMMessageTypeCustom)
                                {
                                    RecentSession.info = "";
                                }
                                _sessionsCollection.Add(RecentSession);

                                if (info.SessionType == NIMSessionType.kNIMSessionTypeP2P)
                                {
                                    if (RecentSession.send_name == "" || RecentSession.send_name == null)
                                    {
                                        // `lookUserInfo` returns the name at index 0 and the icon
                                        // at index 1. With no name, the session is labelled as a
                                        // stranger and skipped, so it never enters `chatcontact`
                                        // or `ressioner`.
                                        string[] UserInfo = CommonInfo.lookUserInfo(info.Id);
                                        if (UserInfo == null || UserInfo[0] == null)
                                        {
                                            RecentSession.send_name = "陌生人";
                                            continue;
                                        }
                                        RecentSession.send_name = UserInfo[0];
                                        RecentSession.headimage = UserInfo[1];
                                    }
                                    // Single quotes in the id are doubled so they cannot end the
                                    // `DataTable` filter string early. A null id is searched as an
                                    // empty string.
                                    DataRow[] finduser = UserDefinition.ressioner.Select("ContactsUserid='" + (RecentSession.send_userid ?? "").Replace("'", "''") + "'");
                                    if (finduser.Length != 0)
                                    {
                                        // The row index in `ressioner` is also used as the index
                                        // into `chatcontact`, so the two must stay in the same
                                        // order. For example, a match at row 3 replaces
                                        // `chatcontact[3]` with the new `Chat`.
                                        int index = UserDefinition.ressioner.Rows.IndexOf(finduser[0]);
                                        UserDefinition.ressioner.Rows[index]["infotime"] = info.Timetag;
                                        // The table row stores the raw message content, not the
                                        // preview text built above.
                                        UserDefinition.ressioner.Rows[index]["info"] = info.Content;
                                        UserDefinition.ressioner.Rows[index]["infotype"] = info.MsgType.ToString();
                                        UserDefinition.chatcontact.RemoveAt(index);
                                        UserDefinition.chatcontact.Insert(index, RecentSession);
                                        send_exist = true;
                                    }
                                }
                                else
                                {
                                    // Team sessions take their name from `AllTeam` when a row
                                    // matches. Unnamed teams are skipped, and named ones set
                                    // `send_exist`, so this method never appends team sessions to
                                    // `chatcontact` or `ressioner`.
                                    DataRow[] findrow = UserDefinition.AllTeam.Select("group_id='" + (RecentSession.send_userid ?? "").Replace("'", "''") + "'");
                                    if (findrow.Length != 0)
                                    {
                                        int i = UserDefinition.AllTeam.Rows.IndexOf(findrow[0]);
                                        RecentSession.send_name = UserDefinition.AllTeam.Rows[i]["group_name"].ToString();
                                    }
                                    if (RecentSession.send_name == "" || RecentSession.send_name == null)
                                    {
                                        continue;
                                    }
                                    send_exist = true;
                                }
                                // Appending to `chatcontact` and `ressioner` together keeps their
                                // indexes aligned for the lookup above. `fillChatList` also stores
                                // the new contact in SQLite.
                                if (!send_exist)
                                {
                                    UserDefinition.chatcontact.Add(RecentSession);
                                    SQLiteConnect.fillChatList(RecentSession);
                                    DataRow myrow = UserDefinition.ressioner.NewRow();
                                    myrow["ContactsUserid"] = RecentSession.send_userid;
                                    myrow["name"] = RecentSession.send_name;
                                    myrow["infotime"] = RecentSession.infotime;
                                    myrow["info"] = RecentSession.info;
                                    myrow["infotype"] = RecentSession.infotype;
                                    myrow["headimage"] = RecentSession.headimage;
                                    myrow["session_type"] = RecentSession.session_type;
                                    UserDefinition.ressioner.Rows.Add(myrow);
                                }
                            }
                            // The tree is rebuilt once, after every session has been merged.
                            ContactListInit(UserDefinition.MainWindow, UserDefinition.chatcontact, UserLogin.nameid, "文件助手");
                        }
                    }));
                 });
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void InsertSession(SessionInfo info)
        {

        }

        /// <summary>
        /// Replaced with a new node on each `ContactListInit` pass. It collects the rows for ids
        /// "3" to "7".
        /// </summary>
        static TreeViewItem NoticeTree = null;

        /// <summary>
        /// Builds one tree row per `Chat`. Comparisons use `userid` against "1" and `username`
        /// against "add". The callers shown pass the login id and "文件助手", so the "add" tint is not
        /// applied by them. Rows are added to whatever items the tree already holds.
        /// </summary>
        public static void ContactListInit(MainWin MainW, List<Chat> Chatnum, string userid, string username)
        {

            int NoticeLocal = 0;
            bool qycnotice = false;
            // `BeginInvoke` queues the build and returns at once. The loop therefore runs after
            // the caller has finished, reading `Chatnum` as it is at that time.
            MainW.recentSessionList.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // One catch wraps the whole loop, so an exception on any entry shows a message box
                // and stops the entries after it.
                try
                {
                    NoticeTree = new TreeViewItem();
                    TreeViewItem AddTree;
                    // Walks the list from its end, so with `Items.Add` the last `Chat` becomes the
                    // top row. For example, `[A, B, C]` is drawn as C, B, A.
                    for (int i = Chatnum.Count - 1; i >= 0; i--)
                    {
                        string teamname = null;
                        string teamface = null;
                        //添加会话时
                        if (Chatnum[i].session_type == "kNIMSessionTypeTeam")
                        {
                            // Fills `teamname` and `teamface` only if the cached info is non-null.
                            // The team branch below falls back to the stored values otherwise.
                            NIM.Team.TeamAPI.QueryCachedTeamInfo(Chatnum[i].send_userid, (id, info) =>
                            {
                                if (info != null)
                                {
                                    teamname = info.Name;
                                    teamface = info.TeamIcon;
                                }
                            });
                        }
                        AddTree = new TreeViewItem();
                        AddTree.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                        AddTree.PreviewMouseLeftButtonDown += MainW.RecentcContacts_MouseDown;
                        AddTree.MouseRightButtonUp += AddTree_MouseRightButtonUp;
                        // Each row gets its own menu instance from `RightButtonMenu`.
                        AddTree.ContextMenu = RightButtonMenu();
                        AddTree.Margin = new Thickness(-22, 1, 1, 1);
                        // The user or group id in `Tag` identifies the row for the mouse-down
                        // handler.
                        AddTree.Tag = Chatnum[i].send_userid;
                        AddTree.Style = (System.Windows.Style)MainW.FindResource("ThreeTreeViewItem");
                        ChatItem Chat = new ChatItem();
                        Chat.Background = new SolidColorBrush(Colors.Transparent);
                        Chat.Width = 245;
                        Chat.UserSessionType = Chatnum[i].session_type;
                        Chat.UserID = Chatnum[i].send_userid;
                        Chat.UserInfo = Chatnum[i].info;
                        string bstrTime, tempTime;
                        // Same-day messages show the time, the previous day shows "昨天", and older
                        // ones show month and day joined by a dash, so month 11 and day 5 give
                        // "11-5". Days are compared through `ToShortDateString` strings in the
                        // current culture.
                        tempTime = DateTimeConvert.FromTimetag(Chatnum[i].infotime, true).ToShortTimeString();
                        bstrTime = DateTimeConvert.FromTimetag(Chatnum[i].infotime, true).ToShortDateString();
                        if (bstrTime == DateTime.Now.Date.ToShortDateString())
                        {
                            Chat.UserTime = tempTime;
                        }
                        else if (bstrTime == DateTime.Now.AddDays(-1).ToShortDateString())
                        {
                            Chat.UserTime = "昨天";
                        }
                        else
                        {
                            Chat.UserTime = DateTimeConvert.FromTimetag(Chatnum[i].infotime, true).Month + "-" + DateTimeConvert.FromTimetag(Chatnum[i].infotime, true).Day;
                        }
                        if (Chatnum[i].session_type == "kNIMSessionTypeP2P")
                        {
                            // The logged-in user's own P2P session is drawn as the file assistant
                            // with a fixed icon. An empty preview is replaced with a placeholder
                            // text.
                            if (Chatnum[i].send_userid == UserLogin.nameid)
                            {
                                Chat.UserIco = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/FileAssistant.png"));
                                Chat.UserName = "文件助手";
                                if (Chat.UserInfo == "")
                                {
                                    Chat.UserInfo = "最近没有传输文件";
                                }
                            }
                            else
                            {
                                Chat.UserName = Chatnum[i].send_name;
                                // Only http and pack avatar URIs are loaded. Anything else gets
                                // the default header icon.
                                if (!string.IsNullOrEmpty(Chatnum[i].headimage) && (Chatnum[i].headimage.StartsWith("http://") || Chatnum[i].headimage.StartsWith("pack://")))
                                    Chat.UserIco = new BitmapImage(new Uri(Chatnum[i].headimage));
                                else
                                    Chat.UserIco = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico"));
                            }
                        }
                        else if (Chatnum[i].session_type == "kNIMSessionTypeTeam")
                        {
                            // The pause gives the cached-team callback time to assign the name and
                            // icon. If it has not run yet, the stored name and icon are kept.
                            Thread.Sleep(200);
                            if (teamname == null)
                            {
                                teamname = Chatnum[i].send_name;
                                teamface = Chatnum[i].headimage;
                            }
                            Chat.UserName = teamname;
                            if (!string.IsNullOrEmpty(teamface))
                                Chat.UserIco = new BitmapImage(new Uri(teamface));
                            else
                                Chat.UserIco = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/team.png"));
                            // The resolved name and icon are written back to the `Chat` and saved
                            // through `UpdataChatList`.
                            Chatnum[i].send_name = teamname;
                            Chatnum[i].headimage = teamface;
                            SQLiteConnect.UpdataChatList(Chatnum[i]);
                        }
                        else
                        {
                            //消息中心的不显示时间
                            Chat.UserName = Chatnum[i].send_name;
                            Chat.UserTimelocation = true;
                            Chat.UserIco = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/logo.png"));
                        }
                        if (userid == "1")
                        {
                            Chat.imgMsgs.Visibility = Visibility.Visible;
                        }
                        if (username == "add")
                        {
                            Chat.Background = new SolidColorBrush(Color.FromRgb(236, 245, 250));
                        }
                        AddTree.Header = Chat;
                        // Ids "1" to "7" bypass the normal list. Ids "1" and "2" get no row at
                        // all, and ids "3" to "7" become children of `NoticeTree` with a smaller
                        // left margin.
                        if (Chatnum[i].send_userid == "1" || Chatnum[i].send_userid == "2" || Chatnum[i].send_userid == "3" || Chatnum[i].send_userid == "4" || Chatnum[i].send_userid == "5" || Chatnum[i].send_userid == "6" || Chatnum[i].send_userid == "7")
                        {
                            if (Chatnum[i].send_userid == "1" || Chatnum[i].send_userid == "2")
{
                            continue;
                            }
                            AddTree.Margin = new Thickness(-2, 1, 1, 1);
                            NoticeTree.Items.Add(AddTree);
                            // The first notice child sets up the group node's style and header,
                            // then inserts it at the top of the tree. Later children only add
                            // themselves to it.
                            if (!qycnotice)
                            {
                                NoticeTree.Style = (System.Windows.Style)MainW.FindResource("DefaultTreeViewItem");
                                NoticeTree.Margin = new Thickness(-2, 1, 1, 1);
                                NoticeTree.Width = 245;
                                NoticeTree.Tag = 0;
                                qycnotice = true;
                                NoticeLocal = i;
                                ChatItem items = new ChatItem();
                                Chat.Width = 245;
                                items.UserID = "0";
                                items.UserName = "通知";
                                items.UserInfo = "暂无通知";
                                items.UserSessionType = Chatnum[i].session_type;
                                items.Background = new SolidColorBrush(Colors.Transparent);
                                items.UserIco = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/logo.png"));
                                NoticeTree.Header = items;
                                MainW.recentSessionList.Items.Insert(0, NoticeTree);
                            }
                        }
                        else
                        {
                            if (userid == "1")
                            {
                                // With userid "1", new rows go in at position 2 so they stay below
                                // the first two entries. A shorter list takes it at its end.
                                MainW.recentSessionList.Items.Insert(Math.Min(MainW.recentSessionList.Items.Count, 2), AddTree);
                            }
                            else
                            {
                                // The user's own session goes to the top and has no context menu,
                                // so it cannot be removed from the list.
                                if (Chatnum[i].send_userid == UserLogin.nameid)
                                {
                                    AddTree.ContextMenu = null;
                                    MainW.recentSessionList.Items.Insert(0, AddTree);
                                }
                                else
                                {
                                    MainW.recentSessionList.Items.Add(AddTree);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Focusing a `TreeViewItem` selects it. As a result, the `SelectedItem` read in
        /// `removeitem_Click` is the row that was right-clicked.
        /// </summary>
        private static void AddTree_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                tvi.Focus();
            }
        }
        /// <summary>
        ///右键菜单 
        /// </summary>
        private static ContextMenu RightButtonMenu()
        {
            MenuItem sessiontop = new MenuItem();
            sessiontop.Header = " 置顶 ";
            sessiontop.Click += SessionTop_Click;

            MenuItem sendnews = new MenuItem();
            sendnews.Header = "发送消息";


            MenuItem removeitem = new MenuItem();
            removeitem.Header = "从会话列表移除";
            removeitem.Click += removeitem_Click;

            ContextMenu sessititem = new ContextMenu();
            sessititem.Width = 128;
            sessititem.Items.Add(sendnews);
            sessititem.Items.Add(removeitem);
            return sessititem;
        }






        public static void SessionTop_Click(object sender, RoutedEventArgs e)
        {

        }

        void OnSessionChanged(object sender, SessionChangedEventArgs e)
        {
            if (e.Info.Command == NIMSessionCommand.kNIMSessionCommandAdd || e.Info.Command == NIMSessionCommand.kNIMSessionCommandUpdate)
            {
            }
            if (e.Info.Command == NIMSessionCommand.kNIMSessionCommandRemove)
            {
            }
        }
        /// <summary>
        ///右键菜单添加对应会话-->移除会话
        /// </summary>
        public static void removeitem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's logical parent is the `ContextMenu`, and its placement target is the
            // row the menu was opened on.
            TreeViewItem BtnParebt = (TreeViewItem)ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent((sender as MenuItem)));
            TreeViewItem SelectT = (TreeViewItem)UserDefinition.MainWindow.recentSessionList.SelectedItem;
            // The user id comes from the selected row's `ChatItem` header. This relies on the
            // right-click focus above having selected that row.
            string MyUserid = ((ChatItem)SelectT.Header).UserID;
            // The row leaves the tree only if SQLite reports the session was deleted. The matching
            // chat tab is closed in either case.
            if (SQLiteConnect.DeleteSession(MyUserid))
            {
                UserDefinition.MainWindow.recentSessionList.Items.Remove(BtnParebt);
            }
            foreach (TabItem MyTitem in UserDefinition.MainWindow.chat1.Items)
            {
                // Chat tabs are matched by header text equal to the user id.
                if (MyTitem.Header.ToString() == MyUserid)
                {

                    UserDefinition.MainWindow.chat1.Items.Remove(MyTitem);
                    if (UserDefinition.MainWindow.chat1.Items.Count != 1 || UserDefinition.MainWindow.chat1.Items.Count !=0)
                    {
                        UserDefinition.MainWindow.chat1.SelectedIndex = UserDefinition.MainWindow.chat1.Items.Count - 1;
                    }
                    // Leaving the loop right after `Remove` avoids continuing a `foreach` over a
                    // collection that has just changed, which would throw.
                    break;
                }
            }
        }


    }
}
