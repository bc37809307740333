/*
 * Fills a TreeView with the user's IM teams and shows a team's members when it is clicked.
 * LoadTeams clears the tree and queries every team. Then, on the UI thread, it adds an item per
 * valid team through UpdateTeamItem and passes teams not yet in UserDefinition.AllTeam to
 * SQLiteConnect.fillTeamList. Clicking an item runs Team_MouseDoubleClick, which queries the
 * members, records them in _teamMembers and a per-click set, and has UpdateTreeView draw one tile
 * per member into a ContactsInfo shown in the main window. AddTeamItem adds a single team later.
 */
using NIM.Team;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using SmartCampus.CustomControl;
using NIM;
using System.Windows.Documents;
using System.Collections.Concurrent;
using SmartCampusModel;
using NimUtility;
using SmartCampusCommon;
using Newtonsoft.Json;

namespace SmartCampus
{
    /// <summary>
    /// 群列表
    /// </summary>
    public class TeamList
    {
        private readonly InvokeActionWrapper _actionWrapper = new InvokeActionWrapper();
        TreeView _teamListView = null;
        private string _teamId;
        /// <summary>
        ///  群信息
        /// </summary>
        private Dictionary<string, NIMTeamMemberInfo> _teamMembers = new Dictionary<string, NIMTeamMemberInfo>();
        
        public TeamList(TreeView list)
        {
            _teamListView = list;
            // Subscribes to a static event, so this instance stays reachable while that handler is
            // registered.
            TeamAPI.TeamEventNotificationHandler += OnTeamEventNotify;

        }
        /// <summary>
        /// Leaves _teamListView null; only AddTeamItem (via UpdateTeamItem with load false) assigns
        /// it in that case.
        /// </summary>
        public TeamList()
        {
           

        }
        //监听群事件
        private void OnTeamEventNotify(object sender, NIMTeamEventArgs e)
        {
            if (e.Data.TeamEvent.NotificationType == NIMNotificationType.kNIMNotificationIdLocalGetTeamList)
            {
            }
        }
        /// <summary>
        ///加载群
        /// </summary>
        public void LoadTeams()
        {
            // Cleared before the asynchronous query, so the tree stays empty until the callback
            // adds items.
            _teamListView.Items.Clear();
            TeamAPI.QueryAllMyTeamsInfo((NIMTeamInfo[] list) =>
            {
                // BeginInvoke moves the item building onto the tree view's UI thread.
                _teamListView.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (list != null)
                    {
                        List<TeamModel> teammList = new List<TeamModel> { };
                        for (int i = 0; i < list.Count(); i++)
                        {
                            UpdateTeamItem(list[i], true);
                            TeamModel teamModel = new TeamModel { };
                            // With an empty AllTeam table every team is queued for saving;
                            // otherwise only teams whose group_id has no row yet.
                            if (UserDefinition.AllTeam.Rows.Count == 0) {
                                teamModel.group_id = list[i].TeamId;
                                teamModel.group_name = list[i].Name;
                                teammList.Add(teamModel);
                            }
                            else
                            {
                                // Single quotes are doubled for the filter expression: id a'b
                                // becomes 'a''b'. A null TeamId is searched as "".
                                DataRow[] dr = UserDefinition.AllTeam.Select("group_id='" + (list[i].TeamId ?? "").Replace("'", "''") + "'");
                                if (dr.Length < 1)
                                {
                                    teamModel.group_id = list[i].TeamId;
                                    teamModel.group_name = list[i].Name;
                                    teammList.Add(teamModel);
                                }
                            }
                        }
                        // Called even when no new teams were found.
                        SQLiteConnect.fillTeamList(teammList);
                    }
                }));
            });

        }
        //群信息
        public void Team_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

          
            try
            {
               
                // The team comes from MainWindow.TeamGroupList.SelectedItem, not from sender; its
                // Header must be the FriendList built by UpdateTeamItem.
                TreeViewItem _treeViewItem = (TreeViewItem)UserDefinition.MainWindow.TeamGroupList.SelectedItem;
                _teamId = ((FriendList)_treeViewItem.Header).UserId;
                TeamAPI.QueryCachedTeamInfo(_teamId, (string id, NIMTeamInfo info) =>
                {
                    
                     
                });
                ContactsInfo stucontentinfo = new ContactsInfo(0, _treeViewItem);
                // Each opened team gets its own member set (群成员列表), filled by its own callback.
                HashSet<string> members = new HashSet<string>();

                TeamAPI.QueryTeamMembersInfo(_teamId, (string tid, int coutn, bool hasUinfo, NIMTeamMemberInfo[] info) =>
                 {
                     if (info != null)
                     {
                         foreach (var membersInfo in info)
                         {

                             // Members still waiting to accept are left out of both the tile set
                             // and _teamMembers.
                             if (membersInfo.Type != NIMTeamUserType.kNIMTeamUserTypeLocalWaitAccept)
                             {
                                 members.Add(membersInfo.AccountId);

                                 _teamMembers[membersInfo.AccountId] = membersInfo;
                             }

                         }
                         // Runs only when the query returned member data; otherwise the view is
                         // not replaced.
                         UpdateTreeView(stucontentinfo, members);
                     }
                 });

            }
            catch (Exception)
            {
                throw;
            }
            
        }
        /// <summary>
        /// 更新群列表
        /// </summary>
        /// <param name="stucontentinfo"></param>
        /// <param name="_memberCollection"></param>
        public void UpdateTreeView(ContactsInfo stucontentinfo, HashSet<string> _memberCollection)
        {
            _teamListView.Dispatcher.BeginInvoke((Action)(() =>
            {
                foreach (var m in _memberCollection)
                {

                    Border border = new Border();
                    TextBlock textBlock = new TextBlock();
                    textBlock.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                    textBlock.Margin = new Thickness(5, 5, 5, 0);
                    textBlock.HorizontalAlignment = HorizontalAlignment.Center;
                    textBlock.Foreground = Brushes.Black;
                    StackPanel s = new StackPanel();
                    s.MouseLeftButtonDown += TeamMumbers_MouseLeftButtonDown;
                    s.Orientation = Orientation.Vertical;
                    s.Height = 70;
                    s.Width = 60;
                    Border b = new Border();
                    b.CornerRadius = new CornerRadius(3);
                    b.Height = 40;
                    b.Width = 40;
                    s.Background = new SolidColorBrush(Colors.Transparent);
                    textBlock.Tag = m;
                    // Index 0 is the display text and index 1 the avatar URL; an empty, null or
                    // "1" avatar falls back to the bundled header icon. Any other value must be an
                    // absolute URI.
                    string[] users = CommonInfo.lookUserInfo(m);
                    textBlock.Text = users[0];
                    if (users[1] != "" && users[1] != null && users[1] != "1")
                    {
                        b.Background = new ImageBrush(new BitmapImage(new Uri(users[1])));
                    }
                    else
                    {
                        b.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
                    }
                    b.Margin = new Thickness(0, 10, 0, 0);
                    b.VerticalAlignment = VerticalAlignment.Center;
                    s.Margin = new Thickness(10, 8, 0, 0);
                    // An empty display name falls back to the account id.
                    textBlock.Text = textBlock.Text == "" ? m : textBlock.Text;
                    s.Children.Add(b);
                    s.Children.Add(textBlock);
                    stucontentinfo.teamg.Children.Add(s);
            }
                // Each call shows a new Frame holding this team's ContactsInfo in the main
                // window's contacts area.
                UserDefinition.MainWindow.contacts1.Content = new Frame
                {
                    Content = stucontentinfo
                };

            }));
        }

            private void TeamMumbers_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
        }

        /// <summary>
        /// 更新群条目
        /// </summary>
        /// <param name="info"></param>
        /// <param name="load"></param>
        void UpdateTeamItem(NIMTeamInfo info, bool load)
        {
            // Null or invalid teams are skipped without adding an item.
            if (info == null || !info.TeamValid)
                return;
            if (load)
            {

            }

            else
            {
                // With load false (from AddTeamItem), items go into the main window's
                // TeamGroupList, which also sets _teamListView on an instance built without a
                // TreeView.
                _teamListView = UserDefinition.MainWindow.TeamGroupList;

            }
            // Invoke is synchronous; when called from LoadTeams it is already on the UI thread.
            _teamListView.Dispatcher.Invoke((Action)(() =>
            {
                TreeViewItem treeviewitem = new TreeViewItem();
                FriendList friendList = new FriendList();
                friendList.Width = 265;
                if (info.TeamIcon == "")
                {
                    // An empty TeamIcon uses the bundled team image; any other value is loaded as
                    // an absolute URI.
                    var path = new Uri("pack://application:,,,/uiresources/SysImage/team.png");
                    friendList.UserHead = new BitmapImage(path);
                }
                else
                {
                    friendList.UserHead = new BitmapImage(new Uri(info.TeamIcon));
                }
                friendList.FriendName = info.Name;
                friendList.UserId = info.TeamId;
                friendList.ClassName = "";
                friendList.StudentNo = "";
                treeviewitem.Width = 265;
                treeviewitem.Header = friendList;
                // The team id is kept both in Tag and in FriendList.UserId; Team_MouseDoubleClick
                // reads UserId.
                treeviewitem.Tag = info.TeamId;
                treeviewitem.Margin = new Thickness(-30, 1, 1, 1);
                treeviewitem.Header = friendList;
                treeviewitem.Style = (Style)UserDefinition.MainWindow.FindResource("TreeViewItemStyle_Normal");
                // Attached to MouseLeftButtonUp, so a single click opens the member view.
                treeviewitem.MouseLeftButtonUp += Team_MouseDoubleClick;
                _teamListView.Items.Add(treeviewitem);
            }
            ));
        }
   

        /// <summary>
        /// Uses the cached team info; UpdateTeamItem then adds it to the main window's list.
        /// </summary>
        public void AddTeamItem(string tid)
        {
            TeamAPI.QueryCachedTeamInfo(tid, (string id, NIMTeamInfo ret) =>
            {              
                UpdateTeamItem(ret, false);
            });
        }
    }
}
