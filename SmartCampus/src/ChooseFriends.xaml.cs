/*
 * Builds a window that lists teachers by group, students and parents by class, and recent chat
 * contacts, all read from the local SQLite store; clicking a person toggles them into a selected
 * panel. The constructor fixes one of two modes. Given a send type and payload, confirm forwards
 * that text or file to each picked contact through their chat tab in the main window. With no
 * arguments, confirm only hands back the picked ids through Invite. Every row is built by
 * AddContacts, whose panel Tag and second child's Tag carry the user id that the select, remove
 * and confirm handlers read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using SmartCampusCommon;
using SmartCampusModel;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using NIM;
using NIM.Session;
using System.IO;
using System.Threading;
using System.Windows.Threading;

namespace SmartCampus
{
    /// <summary>
    /// Interaction logic for ChooseFriends.xaml
    /// </summary>
    public partial class ChooseFriends : Window
    {
        #region 选择好友
        private string stype = "";
        private string sinfo = "";
        /// <summary>
        /// Set only by the parameterless constructor; when true, confirm stores the picked ids in
        /// Invite and sends nothing.
        /// </summary>
        private bool InviteFriends = false;
        private Chat forChat = null;

        /// <summary>
        /// Holds every student and parent id already listed, so a person appears once across both
        /// tabs.
        /// </summary>
        private List<string> uerid = new List<string>();
        /// <summary>
        /// Ids picked for the invite result.
        /// </summary>
        private List<string> results = new List<string>();
        /// <summary>
        /// Id and name of the contact being handled in confirm's loop; the dispatcher callback
        /// reads them from these fields.
        /// </summary>
        string selectuseid = null;
        string selectname = null;
        /// <summary>
        /// Whether confirm found an already open chat tab for the current contact; it is reset at
        /// the start of each callback.
        /// </summary>
        private bool ishas = false;

        /// <summary>
        /// Set to true only by the cancel button; it stays false when the window closes through
        /// confirm.
        /// </summary>
        public bool isCancel { get; set; }

        /// <summary>
        /// Filled only in invite mode, from results, when confirm is clicked; it is left null in
        /// forward mode or on cancel.
        /// </summary>
        public string[] Invite { get; set; }

        /// <summary>
        /// Forward mode: sendtype picks text or file sending, and sendinfo is the text or the file
        /// path.
        /// </summary>
        public ChooseFriends(string sendtype, string sendinfo)
        {
            InitializeComponent();
            stype = sendtype;
            sinfo = sendinfo;
            Init();
        }

        /// <summary>
        /// Same as the two-argument form, and also keeps the given Chat in forChat.
        /// </summary>
        public ChooseFriends(string sendtype, string sendinfo,Chat sendinfo1)
        {
            InitializeComponent();
            stype = sendtype;
            sinfo = sendinfo;
            forChat = sendinfo1;
            Init();
        }

        /// <summary>
        /// Invite mode: there is no payload, so confirm only collects the selected ids.
        /// </summary>
        public ChooseFriends()
        {
            InitializeComponent();
            InviteFriends = true;
            Init();
        }

        /// <summary>
        /// Wires wheel forwarding on each scrollable list, then fills the teacher, student, parent
        /// and recent lists in that order. The student pass fills uerid before the parent pass
        /// runs, so an id that is both a student and a parent shows only under students. Any
        /// exception stops loading at that point and leaves the lists as far as they got.
        /// </summary>
        private void Init()
        {
            try
            {
                // Each of the five handlers re-raises the wheel input as a fresh MouseWheel event
                // on the same control, with that control as the source.
                Contacts.PreviewMouseWheel += (sender, e) =>
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    Contacts.RaiseEvent(eventArg);
                };
                RecentLst.PreviewMouseWheel += (sender, e) =>
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    RecentLst.RaiseEvent(eventArg);
                };
                ParentList.PreviewMouseWheel += (sender, e) =>
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    ParentList.RaiseEvent(eventArg);
                };
                Stduentlist.PreviewMouseWheel += (sender, e) =>
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    Stduentlist.RaiseEvent(eventArg);
                };
                SPanel.PreviewMouseWheel += (sender, e) =>
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    SPanel.RaiseEvent(eventArg);
                };
                //加载老师和班级……
                TeacherGroupList groupli = SQLiteConnect.GetTeacherGroup();

                LoadTeacherGroups(groupli);
                ClassRoomList Listdata = SQLiteConnect.GetClassList();

                // Adds one tree node per class. The header is added first and removed again when
                // the class has no students, so empty classes leave no node.
                for (int i = 0; i < Listdata.data.Count; i++)
                {
                    TreeViewItem Stduentitem = new TreeViewItem();
                    StackPanel StduentPa = AddGroups(230, Listdata.data[i].classId.ToString(), Listdata.data[i].className);
                    Stduentitem.Header = StduentPa;
                    Stduentitem.Margin = new Thickness(-23, 1, 0, 1);
                    Stduentlist.Items.Add(Stduentitem);
                    // The query text is built from the class id; the parent and teacher-group
                    // queries follow the same pattern.
                    string orderStr = "select * from Student where classId ='" + Listdata.data[i].classId + "'";
                    StudentList student = SQLiteConnect.GetStudent(orderStr);
                    if (student.data.Count == 0)
                    {
                        Stduentlist.Items.Remove(Stduentitem);
                    }
                    if (student.data != null)
                    {
                        for (int j = 0; j < student.data.Count; j++)
                        {
                            // Deduplication against uerid spans all classes, so an id listed under
                            // class 1 and class 2 is shown only under class 1.
                            bool isExist = uerid.Contains(student.data[j].id);
                            if (!isExist)
                            {
                                StackPanel stackp = AddContacts(230, student.data[j].id, student.data[j].name, student.data[j].headImage, false);
                                Stduentitem.Items.Add(stackp);
                                uerid.Add(student.data[j].id);
                            }
                        }
                    }
                }

                //加载家长……
                for (int i = 0; i < Listdata.data.Count; i++)
                {
                    TreeViewItem Stduentitem = new TreeViewItem();
                    StackPanel parnetPtanel = AddGroups(230, Listdata.data[i].classId.ToString(), Listdata.data[i].className);
                    Stduentitem.Header = parnetPtanel;
                    Stduentitem.Margin = new Thickness(-23, 1, 0, 1);
                    ParentList.Items.Add(Stduentitem);
                    string orderStr = "select * from Parent where classId ='" + Listdata.data[i].classId + "'";
                   ParentList  plist= SQLiteConnect.GetParent(orderStr);
                   if (plist.data.Count == 0)
                   {
                       ParentList.Items.Remove(Stduentitem);
                   }
                    if (plist.data != null)
                    {
                        for (int j = 0; j < plist.data.Count; j++)
                        {
                            bool isExist = uerid.Contains(plist.data[j].user_id.ToString());
                            if (!isExist)
                            {
                                StackPanel stackp = AddContacts(230, plist.data[j].user_id.ToString(), plist.data[j].name, plist.data[j].face, false);
                                Stduentitem.Items.Add(stackp);
                                uerid.Add(plist.data[j].user_id.ToString());

                            }
                        }
                    }
                }

                // Recent contacts come from UserDefinition.chatcontact and are not checked against
                // uerid, so a person can appear both here and in a tree.
                for (int i = 0; i < UserDefinition.chatcontact.Count; i++)
                {
                    // Entries whose send_userid is any of "1" through "7" are left out of the
                    // recent list.
                    if (UserDefinition.chatcontact[i].send_userid == "1" || UserDefinition.chatcontact[i].send_userid == "2" || UserDefinition.chatcontact[i].send_userid == "3" || UserDefinition.chatcontact[i].send_userid == "4" || UserDefinition.chatcontact[i].send_userid == "5" || UserDefinition.chatcontact[i].send_userid == "6" || UserDefinition.chatcontact[i].send_userid == "7")
                        continue;
                    StackPanel stackpan = AddContacts(230, UserDefinition.chatcontact[i].send_userid.ToString(), UserDefinition.chatcontact[i].send_name, UserDefinition.chatcontact[i].headimage, false);

                    RecentLst.Items.Add(stackpan);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Adds one tree node per teacher group that belongs to the logged-in school and has
        /// isClass equal to 0, filled from the Teacher table. Groups from other schools or with
        /// other isClass values are skipped.
        /// </summary>
        private void LoadTeacherGroups(TeacherGroupList groupli) 
        {
            for (int i = 0; i < groupli.data.Count; i++)
            {
                if (groupli.data[i].school_id.ToString() == UserLogin.schoolid && groupli.data[i].isClass == 0)
                {
                    TreeViewItem item = new TreeViewItem();
                    StackPanel sta = AddGroups(230, groupli.data[i].group_id.ToString(), groupli.data[i].group_name);
                    item.Header = sta;
                    item.Margin = new Thickness(-23, 1, 0, 1);
                    Contacts.Items.Add(item);
                    string orderStr = "select * from Teacher where group_id = '" + groupli.data[i].group_id + "'";
                    TeacherList teacherli = SQLiteConnect.GetTeacher(orderStr);
                    // Ids already placed in this group. The array is sized to the teacher count,
                    // so s cannot run past it, and it is rebuilt for each group, so a teacher can
                    // show in several groups but only once in each.
                    string[] teaid = new string[teacherli.data.Count];
                    int s = 0;
                    // The empty group's node was already added above, so it is taken out again
                    // before moving on.
                    if (teacherli.data.Count == 0)
                    {
                        Contacts.Items.Remove(item);
                        continue;
                    }
                    if (teacherli.data != null)
                    {
                        for (int j = 0; j < teacherli.data.Count; j++)
                        {
                            bool isExista = teaid.Contains(teacherli.data[j].user_id);
                            if (!isExista)
                            {
                                StackPanel stackpan = AddContacts(230, teacherli.data[j].user_id, teacherli.data[j].name, teacherli.data[j].face, false);
                                item.Items.Add(stackpan);
                                teaid[s++] = teacherli.data[j].user_id;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one person row: a 30×30 avatar, then a TextBlock whose Text is the name and whose
        /// Tag is the id, with the same id on the panel's Tag. With isSelect false the row toggles
        /// selection when clicked; with isSelect true it becomes a chip for the selected panel,
        /// carrying a small border that removes it.
        /// </summary>
        private StackPanel AddContacts(double stawidth, string useid, string name, string face, bool isSelect)
        {
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Height = 40;
            stackPanel.Width = stawidth;

            Border headback = new Border();
            headback.Height = 30;
            headback.Width = 30;
            // Only a face string starting with "http" is loaded as a remote image; null, empty or
            // any other value gets the packaged default header icon.
            if (face != ""&& face!=null && face.Substring(0, 4) == "http")
                headback.Background = new ImageBrush(new BitmapImage(new Uri(face)));
            else
                headback.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/header.ico")));
            headback.Margin = new Thickness(10, 0, 0, 0);
            headback.VerticalAlignment = VerticalAlignment.Center;
            headback.HorizontalAlignment = HorizontalAlignment.Center;

            TextBlock txt = new TextBlock();
            txt.Margin = new Thickness(10, 10, 0, 0); 
            txt.FontSize = 14;
            txt.Foreground = Brushes.Black;
            txt.Text = name;
            txt.Tag = useid;
            stackPanel.Tag = useid;

            stackPanel.Children.Add(headback);
            stackPanel.Children.Add(txt);

            if (isSelect)
            {
                Border del = new Border();
                del.Height = 15;
                del.Width = 15;
                del.VerticalAlignment = VerticalAlignment.Center;
                del.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/cue.gif")));
                del.MouseLeftButtonDown += new MouseButtonEventHandler(RemoveInfo_MouseLeftButtonUp);
                stackPanel.Children.Add(del);
            }
            else
            {
                // The handler runs on mouse-down, whatever its name says.
                stackPanel.MouseLeftButtonDown += new MouseButtonEventHandler(Select_MouseLeftButtonUp);
            }
            return stackPanel;
        }

        /// <summary>
        /// Builds a group or class header row: an empty 30×30 border and the name, with the group
        /// id on both the TextBlock and the panel Tag. It has no click handler, so headers cannot
        /// be selected.
        /// </summary>
        private StackPanel AddGroups(double stawidth, string groupid, string groupname)
        {
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Height = 40;
            stackPanel.Width = stawidth;

            Border headback = new Border();
            headback.Height = 30;
            headback.Width = 30;
            headback.Margin = new Thickness(10, 0, 0, 0);
            headback.VerticalAlignment = VerticalAlignment.Center;
            headback.HorizontalAlignment = HorizontalAlignment.Center;

            TextBlock txt = new TextBlock();
            txt.Margin = new Thickness(10, 10, 0, 0);
            txt.FontSize = 14;
            txt.Foreground = Brushes.Black;
            txt.Text = groupname;
            txt.Tag = groupid;

            stackPanel.Tag = groupid;
            stackPanel.Children.Add(headback);
            stackPanel.Children.Add(txt);
          
            return stackPanel;
        }

        /// <summary>
        /// Toggles a contact: clicking a row already in SPanel takes it out again, and otherwise a
        /// chip is added. The id and name are read from the row's second child, which AddContacts
        /// always makes the TextBlock.
        /// </summary>
        private void Select_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StackPanel stackP = sender as StackPanel;
            string friendName = (stackP.Children[1] as TextBlock).Text;
            string friendUserid = (stackP.Children[1] as TextBlock).Tag.ToString();
            string have = null;

            // An empty panel here means this click will add a chip, so Confirm is enabled before
            // the add.
            if (this.SPanel.Children.Count == 0)
                this.Confirm.IsEnabled = true;

            foreach (StackPanel sp in SPanel.Children)
            {
                // Returning right after the removal ends the loop over SPanel.Children at once, so
                // the loop never goes on over the changed collection.
                if ((sp.Children[1] as TextBlock).Tag.ToString() == friendUserid)
                {
                    SPanel.Children.Remove(sp);
                    if (this.SPanel.Children.Count == 0)
                        this.Confirm.IsEnabled = false;
                    results.Remove(friendUserid);
                    return;
                }
            }
            // have is null, so chips always show the default icon; they are 148 wide rather than
            // the 230 used in the lists.
            StackPanel sta = AddContacts(148, friendUserid, friendName, have, true);

            sta.Margin = new Thickness(0, 1, 0, 1);
            SPanel.Children.Add(sta);
            results.Add(friendUserid);
        }

        /// <summary>
        /// Removes a chip through its delete border. The border's parent is the chip built by
        /// AddContacts, whose Tag holds the id to drop from results, and Confirm is disabled once
        /// the panel is empty.
        /// </summary>
        private void RemoveInfo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Border del = sender as Border;
            StackPanel stackpanel = (StackPanel)del.Parent;

            string friendid = (del.Parent as StackPanel).Tag.ToString();
            SPanel.Children.Remove(stackpanel);
            results.Remove(friendid);
            if (this.SPanel.Children.Count == 0)
                this.Confirm.IsEnabled = false;
        }

        private void title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window by its title area and is only valid while the left button
            // is held down.
            this.DragMove();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.isCancel = true;
            this.Close();
        }

        private void friendSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Forward mode: for each selected id, focus or create that contact's chat tab, then send
        /// the text or image through it. Invite mode only collects the ids in results.
        /// </summary>
        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            if (!InviteFriends)
            {
                RichTextBox datarngtxt = null;
                WeChat talking = null;
                Chat cs = new Chat();
                foreach (StackPanel sp in SPanel.Children)
                {
                    selectuseid = (sp.Children[1] as TextBlock).Tag.ToString();
                    selectname = (sp.Children[1] as TextBlock).Text.ToString();
                    // Invoke runs each contact's work on the UI thread and waits for it, so
                    // selectuseid and selectname still hold this contact's values when the
                    // callback reads them.
                    System.Windows.Application.Current.Dispatcher.
                    Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() => 
                    {
                        ishas = false;
                        TabItem tabitem = null;
                        // An open tab is matched by its Header, which holds the contact id; the
                        // match is selected and its id becomes UserDefinition.CurrentNumber.
                        foreach (TabItem item in UserDefinition.MainWindow.chat1.Items)
                        {
                            if (item.Header.ToString() == selectuseid)
                            {
                                ishas = true;
                                UserDefinition.MainWindow.chat1.SelectedItem = item;
                                UserDefinition.CurrentNumber = (UserDefinition.MainWindow.chat1.SelectedItem as TabItem).Header.ToString();
                                tabitem = item;
                                break;
                            }
                        }
                        // With no open tab, a new P2P WeChat view is wrapped in a Frame, added as
                        // the last tab and selected, and its MyMessageBox is used for sending.
                        if (!ishas)
                        {
                            ishas = false;
                            TabItem tabItem = new TabItem();
                            tabItem.Header = selectuseid;
                            talking = new WeChat(selectuseid, selectname, NIMSessionType.kNIMSessionTypeP2P, false);
                            datarngtxt = talking.MyMessageBox;
                            Frame frame = new Frame { Content = talking };
                             frame.Margin = new Thickness(-4);
                            tabItem.Content = frame;
                            UserDefinition.MainWindow.chat1.Items.Add(tabItem);
                            UserDefinition.MainWindow.chat1.SelectedIndex = UserDefinition.MainWindow.chat1.Items.Count - 1;
                        }
                        // For an existing tab, the WeChat view and its message box are taken back
                        // out of the tab's Frame.
                        if (tabitem != null)
                        {
                            Frame fer = tabitem.Content as Frame;
                            talking = fer.Content as WeChat;
                            datarngtxt = talking.FindName("MyMessageBox") as RichTextBox;
                        }
                        // Text mode fills the message box with a single-paragraph document holding
                        // sinfo, then triggers the view's own send handler.
                        if (stype == "Text")
                        {
                            // Empty or null text returns from this callback only, so nothing is
                            // sent to this contact and the loop moves on to the next one.
                            if (sinfo == "" || sinfo == null)
                                return;
                            FlowDocument flowDocument = new FlowDocument();
                            Paragraph paragraph = new Paragraph();
                            Run run = new Run(sinfo);
                            paragraph.Inlines.Add(run);
                            flowDocument.Blocks.Add(paragraph);
                            datarngtxt.Document = flowDocument;
                            talking.SendMessageToFriend_Click(sender, e);
                        }
                        else
                        {

                            int length = sinfo.IndexOf("file:///");
                            if (length > -1)
                            {
                                sinfo = sinfo.Substring(8);
                            }
                            // Only an existing file is sent: the path goes into imagestr[0], and
                            // the forward and _fileDroped flags are set before the send handler
                            // runs. A missing file sends nothing.
                            if (File.Exists(sinfo))
                            {
                                talking.forward = true;
                                talking.imagestr[0] = sinfo;
                                talking._fileDroped = true;
                                talking.SendMessageToFriend_Click(sender, e);
                            }
                        }
                    }));
                }
            }
            else
            {
               
                // Hands back the ids in the order they were picked, without any that were removed
                // again.
                Invite = results.ToArray();
            }
            // The window closes in both modes; in forward mode this happens after all sends.
            this.Close();
        }
        #endregion
    }

}
