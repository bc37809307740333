/*
 * Runs the main window of a messaging client. It hooks NIM SDK callbacks for incoming and batched
 * messages, session changes, recalls, system notices, kick-out and logout. It writes those
 * messages to a local SQL store through SQLiteConnect and updates the chat tabs, the
 * recent-session tree and the blinking tray icon. Contact trees are filled by five
 * BackgroundWorkers that UpdataFriend starts whenever a school is selected, the first time during
 * Initialization; UserDefinition.UpdataFriend chooses between fetching through AccountManage and
 * reading the local store. Much of the shared state lives in UserDefinition statics and in fields
 * such as completedWorkers, _exitType and loadSession. With the default exit type, closing only
 * hides the window; an account change or exit goes through a NIM logout before the window really
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using SmartCampusBLL;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;

namespace SmartCampus
{
    public partial class MainWin : Window
    {
        /// <summary>
        /// Pack URIs for the chat tab icon: ChatImage is set when a conversation is opened, and
        /// ChatsImage when a message arrives while the chat tab is not showing.
        /// </summary>
        private const string ChatImage = "pack://application:,,,/uiresources/SysImage/chat.png";
        private const string ChatsImage = "pack://application:,,,/uiresources/SysImage/chats.png";
        /// <summary>
        /// Icon set on the task tab each time that tab is selected.
        /// </summary>
        private const string TaskImage = "pack://application:,,,/uiresources/SysImage/task.png";
        /// <summary>
        /// Compared with the status message of every contact fetch. A status other than 1 with
        /// exactly this text clears UserLogin.expersion and skips that class or group.
        /// </summary>
        private const string NoPermissionMessage = "没有权限获取该班级信息";
        /// <summary>
        /// Custom-message type value, compared as a string with json["type"]; matching messages get
        /// their info_url rebuilt by CloudFileJson.
        /// </summary>
        private const string CloudFileType = "1000000004";
        /// <summary>
        /// User ids of the notice sessions. Clicking one of these opens a RecentNotice page instead
        /// of a WeChat conversation and also clears the badge on its parent tree item.
        /// </summary>
        private static readonly string[] NoticeSessionIds = { "1", "2", "3", "4", "5", "6", "7" };
        /// <summary>
        /// Notice infotype codes that, once stored, also update the notice entry (UserID "0") in
        /// the recent-session tree and any open notice tab. Codes "1" and "2" are stored but not
        /// shown there.
        /// </summary>
        private static readonly string[] NoticeInfoTypes = { "3", "4", "5", "6", "7" };

        private readonly InvokeActionWrapper _actionWrapper = new InvokeActionWrapper();
        private MyYunPan myyun;
        private SchoolYunPan schoolyun;
        private const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Handle source of the native window, captured in SourceInitialized; it is null before the
        /// native window exists.
        /// </summary>
        private HwndSource _HwndSource;
        /// <summary>
        /// Static, so SelfId returns the same value for every MainWin; OnUserNameCardChanged uses
        /// it to pick the signed-in user's card.
        /// </summary>
        private static string _selfId;
        private NIM.User.UserNameCard _selfNameCard;
        /// <summary>
        /// The three workers that report progress. Each is replaced by a new instance on every
        /// UpdataFriend call, and the Add* methods call ReportProgress on whichever instance the
        /// field holds at that moment.
        /// </summary>
        private BackgroundWorker BackgroundworkerTeacher;
        private BackgroundWorker BackgroundworkerStudent;
        private BackgroundWorker BackgroundworkerParent;

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private DispatcherTimer updataTime = null;
        /// <summary>
        /// True until the first schools_SelectionChanged, which forces index 0 on that one call.
        /// </summary>
        private bool initialization = true;
        /// <summary>
        /// Per-tab flags read by MainFrm1_SelectionChanged; Contactsign makes sure LoadTeams runs
        /// only on the first visit to the contact tab.
        /// </summary>
        private bool Tasksign = false;
        private bool Chatsign = false;
        private bool Disksign = false;
        private bool Contactsign = false;
        private bool Managesign = false;
        /// <summary>
        /// Name of the selected main tab. Message handlers compare it with "chat" to decide whether
        /// to show the unread-chat icon.
        /// </summary>
        private string LocationMenu = null;
        /// <summary>
        /// Set by OnSessionChanged when the session already has a ressioner row, so the new-contact
        /// branch is skipped; it is reset at the end of the handled event.
        /// </summary>
        private bool iscontact = false;
        private RecentSessionList _recentSessionList = null;
        private Task _tasks = null;
        /// <summary>
        /// Thread that loads today's tasks. A new one starts only when none exists or the previous
        /// one has stopped, so loads never overlap.
        /// </summary>
        private Thread _refreshTask = null;
        private NewYunPan newyunpaninfo = null;
        private GoClassTeach goclass = null;
        /// <summary>
        /// Cursor for each resize direction; only bottom-right is mapped.
        /// </summary>
        private Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor>
        {
            { ResizeDirection.BottomRight, Cursors.SizeNWSE }
        };
        /// <summary>
        /// Decides what closing does. Close (the default) makes Window_Closing hide the window
        /// instead, Logout and Exit let it close, and Exit also logs out of NIM in Window_Closed.
        /// </summary>
        public MainFormExitType _exitType = MainFormExitType.Close;
        /// <summary>
        /// Set when the window is minimized through the title-bar button and cleared by maximize;
        /// while it is true, incoming messages flash the taskbar entry.
        /// </summary>
        public bool _minform = false;
        /// <summary>
        /// Null or "Normal" before the first maximize; MainMax_MouseLeftBuutonDown toggles it
        /// between "Maximized" and "Normal".
        /// </summary>
        private string formstate = null;
        /// <summary>
        /// One-shot flag shared by Initialization and dispatcherTimer_Tick. Whichever sees it true
        /// first clears it and loads the sessions, so only one of the two loads runs.
        /// </summary>
        private bool loadSession = true;
        private TeacherGroupList tgl = null;
        /// <summary>
        /// Cleared before a deliberate logout or exit, so the disconnect callback ignores the
        /// disconnect that follows.
        /// </summary>
        private bool _notifyNetworkDisconnect = true;
        /// <summary>
        /// Set by the kick-out callback; Window_Closed then skips its own NIM logout.
        /// </summary>
        public bool _beKicked = false;
        internal TeamList _teamList = null;
        private readonly Dictionary<string, NIM.Friend.NIMFriendProfile> _friendsDictionary = new Dictionary<string, NIM.Friend.NIMFriendProfile>();
        private readonly SessionList _sessionList = null;
        /// <summary>
        /// Scratch flag for the tab loop in OnRecallMessage: it is set when a tab header matches
        /// the session and reset once the message has been removed.
        /// </summary>
        private bool recall = false;
        /// <summary>
        /// Two-slot record of the senders of "contacts" system notices. Slot 0 holds the last
        /// sender and slot 1 the newest; comparing them decides whether a store refresh runs.
        /// </summary>
        private string[] useid = new string[2];
        /// <summary>
        /// Stays 0 until the first "contacts" notice, then stays 1.
        /// </summary>
        private int useidIndex = 0;
        private int changeFriend = 1;
        private int DelayRefresh = 0;
        /// <summary>
        /// True while BackgroundUpdates runs, so that a further "contacts" notice does not start a
        /// second refresh.
        /// </summary>
        private bool _DynamicUpdate = false;
        /// <summary>
        /// Indices into crl.data of the classes whose students BackgroundUpdates stored; classNum
        /// counts the filled entries.
        /// </summary>
        private int[] classlist = null;
        private int classNum = 0;
        private int selectSchool = 0;
        /// <summary>
        /// Class-room list, replaced by UpdataFriend and BackgroundUpdates with either a fresh
        /// fetch or the stored list.
        /// </summary>
        private ClassRoomList crl = AccountManage.GetClassRoomList();
        /// <summary>
        /// Number of contact workers that have finished. The first completion shows the main
        /// window, and a first "contacts" notice refreshes the store at once only when this count
        /// is at least five.
        /// </summary>
        private int completedWorkers = 0;
        private SoundPlayer msgPlay = new SoundPlayer(Properties.Resources.msg);
        /// <summary>
        /// Re-entrancy guard for SearchRecent: Return and the search image do nothing while a
        /// search is running.
        /// </summary>
        private bool searchend = false;
        private bool isexit = false;
        /// <summary>
        /// Makes SearchRession attach the wheel forwarder to tvwSearchSession only once, however
        /// often the search text changes.
        /// </summary>
        private bool searchWheelAttached = false;

        /// <summary>
        /// Toggled on each notify-timer tick, so the tray icon alternates between two files and
        /// blinks.
        /// </summary>
        private static bool iconFlag = false;
        private static System.Drawing.Icon notify_newMsg_Icon = null;

        private enum ResizeDirection
        {
            BottomRight = 8,
        }

        /// <summary>
        /// Registers the NIM client callbacks before Application_Init.Initial, then labels the user
        /// and wires the notify timer, wheel forwarding and tab handler. It then loads data in
        /// Initialization, sets up the 20-second first-load timer and sizes the window.
        /// </summary>
        public MainWin()
        {
            InitializeComponent();
            set.ContextMenu = null;
            UserDefinition.MainWindow = this;
            UserDefinition.MainWindowState = true;
            RegisterClientCallback();
            Application_Init.Initial();
            // The label ends in 老师 (teacher); the suffix is added only when the name does not
            // already contain it.
            if (UserLogin.name.IndexOf("老师") > -1)
            {
                teach.Content = UserLogin.name;
            }
            else
            {
                teach.Content = UserLogin.name + "老师";
            }
            // Labels of six or more characters are cut to their first five characters plus "...",
            // with the full text kept in the tooltip. For example, a seven-character label shows
            // five characters and then "...".
            if (teach.Content.ToString().Length >= 6)
            {
                teach.ToolTip = teach.Content.ToString();
                teach.Content = teach.Content.ToString().Substring(0, 5) + "...";
            }
            // One-second notify timer. Each tick swaps the tray icon, so starting it in
            // Notify_NewMessage_Icon makes the icon blink until Window_Activated stops it.
            UserDefinition.timer_Notify.Tick += timer_Notify_Elapsed;
            UserDefinition.timer_Notify.Interval = new TimeSpan(0, 0, 0, 1);
            listwheel();
            MainFrm1.SelectionChanged += MainFrm1_SelectionChanged;
            // Initialization selects the first school, which starts the five contact workers
            // through schools_SelectionChanged and UpdataFriend.
            Initialization();
            // Only sets the interval and handler: every 20 seconds dispatcherTimer_Tick may load
            // the session list for a first install.
            UserDefinition.timer_First.Interval = new TimeSpan(0, 0, 20);
            UserDefinition.timer_First.Tick += dispatcherTimer_Tick;
            // Without a saved size (empty or "0"), the size comes from the primary screen. For
            // 1920x1080, Height = (1080 - 60) / 1.7 = 600 and Width = 600 × (1920 / 1080) / 1.1 ≈
            // 970.
            if (string.IsNullOrEmpty(UserDefinition.MainWindowSize) || UserDefinition.MainWindowSize == "0")
            {
                Height = (SystemParameters.PrimaryScreenHeight - 60) / 1.7;
                Width = Height * (SystemParameters.PrimaryScreenWidth / SystemParameters.PrimaryScreenHeight) / 1.1;
            }
            else
            {
                // The saved size has the form "width*height", the format Window_SizeChanged
                // writes, e.g. "970*600".
                string[] size = UserDefinition.MainWindowSize.Split('*');
                Width = Convert.ToDouble(size[0]);
                Height = Convert.ToDouble(size[1]);
            }
            // The minimums are applied after the size, so a smaller saved or derived size is
            // raised to them.
            MinHeight = 560;
            MinWidth = 927;
            // The HwndSource exists only once the native window has been created, hence the
            // capture in SourceInitialized.
            SourceInitialized += (sender, e) =>
            {
                _HwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            };
            MouseMove += Window_MouseMove;
        }

        public static string SelfId
        {
            get { return _selfId; }
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a single-quoted SQL or DataTable.Select
        /// literal, e.g. it's becomes it''s. Null is returned as null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// On a first install, loads the session list once on a tick, unless Initialization has
        /// already used up loadSession.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (UserDefinition.FirstInstall && loadSession)
            {
                loadSession = false;
                _recentSessionList.FirstLoadSessionList();
            }
        }

        /// <summary>
        /// Loads startup data: the teacher groups, the goclass list and the avatar. It then creates
        /// the task, team and recent-session helpers, hooks the NIM handlers, caches the chat
        /// contacts and teams, fills the school selectors and loads recent sessions on a background
        /// thread. Any exception is shown in a message box and the remaining steps are skipped.
        /// </summary>
        private void Initialization()
        {
            try
            {
                tgl = AccountManage.GetTeacherGroupList();
                goclass = AccountManage.GetWalkingStudyLst(UserLogin.schoolid);
                // Avatars are cached in a folder named by the MD5 of the login id under
                // SQLiteConnect.savepath. The file name is the part of headerurl after its last
                // '/', e.g. ".../img/b.png" gives "b.png".
                string headerDir = SQLiteConnect.savepath + "\\" + EncrytAnddecryt.MD5Encrypt(UserLogin.nameid);
                if (UserLogin.headerurl != "")
                {
                    string headerFile = UserLogin.headerurl.Substring(UserLogin.headerurl.LastIndexOf("/") + 1);
                    head.Background = new ImageBrush(new BitmapImage(new Uri(headerDir + "\\" + headerFile)));
                }
                _tasks = new Task(lstAgentToday, lstHistoryAgency);
                _teamList = new TeamList(TeamGroupList);
                _recentSessionList = new RecentSessionList(recentSessionList);
                // Subscribes the NIM message, notice and name-card handlers that OnLogoutFinished
                // later removes.
                LoadNimForm_HandleCreated();
                UserDefinition.chatcontact = SQLiteConnect.ChatContacts();
                UserDefinition.ressioner = SQLiteConnect.RessionChat();
                UserDefinition.AllTeam = SQLiteConnect.GetLocalTeam();
                // Subscribed before the list is filled, so setting SelectedIndex below fires it.
                schoollist.SelectionChanged += schools_SelectionChanged;
                // One ComboBoxItem and one ListBoxItem per school, in App.SchoolRole order, so a
                // list index is also an index into App.SchoolRole.data.
                for (int i = 0; i < App.SchoolRole.data.Count; i++)
                {
                    ComboBoxItem comboItem = new ComboBoxItem();
                    comboItem.Content = App.SchoolRole.data[i].school_name;
                    schools.Items.Add(comboItem);
                    ListBoxItem listItem = new ListBoxItem();
                    listItem.Content = App.SchoolRole.data[i].school_name;
                    listItem.Style = (Style)App.FirstLogin.FindResource("NoticeContainerStyle");
                    schoollist.Items.Add(listItem);
                }
                // Fires schools_SelectionChanged before schools1.Text is set on the next line. The
                // name comparison there therefore fails, and the first school's contacts load
                // through UpdataFriend. App.SchoolRole.data must hold at least one school.
                schoollist.SelectedIndex = 0;
                schools1.Text = App.SchoolRole.data[0].school_name;
                tab_contact.SelectedIndex = 1;
                if (loadSession)
                {
                    loadSession = false;
                    // Background thread, so it does not keep the process alive on exit.
                    Thread sessionThread = new Thread(_recentSessionList.LoadSessionList);
                    sessionThread.IsBackground = true;
                    sessionThread.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Forwards wheel input for the session, contact, search and task lists; see
        /// ForwardMouseWheel.
        /// </summary>
        private void listwheel()
        {
            ForwardMouseWheel(recentSessionList);
            ForwardMouseWheel(TeamGroupList);
            ForwardMouseWheel(TvwTeacherlist);
            ForwardMouseWheel(ParentList);
            ForwardMouseWheel(stduentlist);
            ForwardMouseWheel(TvwSearchRecent);
            ForwardMouseWheel(lstAgentToday);
            ForwardMouseWheel(lstHistoryAgency);
        }

        /// <summary>
        /// Turns each PreviewMouseWheel on the element into a new bubbling MouseWheel event with
        /// the same device, time and delta. The new event is raised on the element itself, so its
        /// ancestors receive it; the original event is left unhandled.
        /// </summary>
        private static void ForwardMouseWheel(UIElement element)
        {
            element.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                args.RoutedEvent = UIElement.MouseWheelEvent;
                args.Source = sender;
                element.RaiseEvent(args);
            };
        }

        /// <summary>
        /// While the left button is up, pointing at any element whose Name lacks "Resize" resets
        /// the cursor to the arrow. This undoes a resize cursor once the pointer leaves a resize
        /// grip.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null && !element.Name.Contains("Resize"))
                    Cursor = Cursors.Arrow;
            }
        }

        private void head_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PerInfo.ShowDialog("perinfo", this);
        }

        /// <summary>
        /// Runs after the window has closed. Only the Exit type ends the multimedia devices and,
        /// unless the account was kicked out, logs out and cleans up NIM.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _notifyNetworkDisconnect = false;
            if (_exitType == MainFormExitType.Exit)
            {
                MultimediaHandler.EndDevices();
                Thread.Sleep(100);
                if (!_beKicked)
                {
                    // Dispatcher.Invoke on the window's own thread runs synchronously, so the
                    // handler returns only after the logout has finished or timed out.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // The semaphore starts at zero, so WaitOne blocks until the logout
                        // callback releases it or five seconds pass; Cleanup runs in both cases.
                        Semaphore semaphore = new Semaphore(0, 1);
                        NIM.ClientAPI.Logout(NIM.NIMLogoutType.kNIMLogoutAppExit, new NIM.ClientAPI.LogoutResultDelegate(result =>
                        {
                            semaphore.Release();
                        }));
                        semaphore.WaitOne(TimeSpan.FromSeconds(5));
                        NIM.ClientAPI.Cleanup();
                    }));
                }
            }
        }

        /// <summary>
        /// With the default Close exit type, closing only hides the window and is cancelled.
        /// CloseForm must set Logout or Exit before Close() is called for a real close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_exitType != MainFormExitType.Close)
                return;
            Hide(sender, e);
            e.Cancel = true;
        }

        /// <summary>
        /// DragMove returns once the button is released; a double click then toggles maximize.
        /// </summary>
        private void MainMove_MouseLeftBuutonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            if (e.ClickCount == 2)
            {
                MainMax_MouseLeftBuutonDown(sender, e);
            }
        }

        private void MainMini_MouseLeftBuutonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded so that incoming messages flash the taskbar while the window is minimized.
            WindowState = WindowState.Minimized;
            _minform = true;
        }

        /// <summary>
        /// Toggles between a 960x600 window centred in the primary working area and one that fills
        /// it. For a 1920x1040 working area, restore sets Top to (1040 - 600) / 2 = 220 and Left to
        /// (1920 - 960) / 2 = 480. formstate starts null, so the first call maximizes.
        /// </summary>
        private void MainMax_MouseLeftBuutonDown(object sender, MouseButtonEventArgs e)
        {
            _minform = false;
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            if (formstate == "Maximized")
            {
                WindowState = WindowState.Normal;
                Top = (workingArea.Height - 600) / 2;
                Left = (workingArea.Width - 960) / 2;
                Height = 600;
                Width = 960;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                formstate = "Normal";
            }
            else
            {
                Top = 0;
                Left = 0;
                Width = workingArea.Width;
                Height = workingArea.Height;
                formstate = "Maximized";
            }
        }

        private void MainClose_MouseLeftBuutonDown(object sender, MouseButtonEventArgs e)
        {
            Hide(sender, e);
        }

        /// <summary>
        /// Hides the window and sets MainWindowState to false; while it is false, OnSessionChanged
        /// counts unread messages per sender in dtSession.
        /// </summary>
        private void Hide(object sender, EventArgs e)
        {
            base.Hide();
            UserDefinition.MainWindowState = false;
        }

        /// <summary>
        /// Activation ends the alerts: it stops the taskbar flashing, stops the blink timer and
        /// resets the tray icon to Shortcut.ico.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            ClassInfo.WindowExtensions.StopFlashingWindow(this);
            UserDefinition.notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\Icon\\Shortcut.ico", new System.Drawing.Size(16, 16));
            UserDefinition.timer_Notify.Stop();
        }

        /// <summary>
        /// SelectionChanged bubbles up from nested selectors, so only events whose Source is a
        /// TabControl pass. The switch then reads MainFrm1's selected tab, not the tab that raised
        /// the event.
        /// </summary>
        private void MainFrm1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.Source is TabControl))
                return;

            TabItem selected = (TabItem)MainFrm1.SelectedItem;
            LocationMenu = selected.Name;
            switch (selected.Name)
            {
                case "task":
                    MainFrm1.Focus();
                    Tasks.ImageSource = new BitmapImage(new Uri(TaskImage));
                    // While Tasksign is false, the date label is refreshed every time the task tab
                    // is shown.
                    if (!Tasksign)
                    {
                        todayTime.Text = DateTime.Now.ToShortDateString();
                    }
                    // A new loader thread starts only when none exists or the last one has
                    // finished, so repeated tab switches never run LoadTaskAgentToday in parallel.
                    if (_refreshTask == null || _refreshTask.ThreadState == ThreadState.Stopped)
                    {
                        _refreshTask = new Thread(_tasks.LoadTaskAgentToday);
                        _refreshTask.IsBackground = true;
                        _refreshTask.Start();
                    }
                    break;
                case "chat":
                    Chatsign = true;
                    break;
                case "Disk":
                    Disksign = true;
                    break;
                case "contact":
                    MainFrm1.Focus();
                    // Teams are loaded on the first visit only.
                    if (!Contactsign)
                    {
                        _teamList.LoadTeams();
                        Contactsign = true;
                    }
                    break;
                case "manage":
                    // While Managesign is false, each visit replaces the function module with a
                    // new FunHomePage.
                    if (!Managesign)
                    {
                        FunModule.Content = new Frame { Content = new FunHomePage() };
                    }
                    break;
            }
        }

        /// <summary>
        /// Fetches the school and personal disk info and writes the usage bars and labels.
        /// UpdataFriend starts it on its own thread, but the body is queued to yunpan's dispatcher,
        /// so the fetches and UI writes run on the UI thread. The try/catch covers only the
        /// queuing, not exceptions thrown inside the queued lambda.
        /// </summary>
        public void GetYnuPanWork()
        {
            try
            {
                yunpan.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    newyunpaninfo = AccountManage.GetSchoolYunNew(UserLogin.schoolid);
                    myyun = AccountManage.GetPerYunpan();
                    // With no personal disk data, every label keeps its previous text, including
                    // the school disk label.
                    if (myyun.data == null)
                        return;

                    var personPan = myyun.data.personalPanTab.personPan;
                    if (personPan.fileList.Count != 0)
                    {
                        // The bar shows used/total, e.g. 524288 of 1048576 gives 0.5. The total
                        // divided by 1048576 is shown as G beside the KB figure, so a total of
                        // 2097152 reads "2G".
                        persondiskpb.Value = Convert.ToDouble(personPan.usedSize) / Convert.ToDouble(personPan.totalSize);
                        string totalSize = Convert.ToString(Convert.ToDouble(personPan.totalSize) / 1048576);
                        spdisksize.Content = personPan.usedSize + "KB/" + totalSize + "G 共" + personPan.fileCount + "个文件";
                    }
                    else
                    {
                        // An empty file list shows a fixed zero-usage text whatever sizes are
                        // reported.
                        spdisksize.Content = "0KB/1G 共0个文件";
                    }

                    // Only the first class disk in the list is shown.
                    var classPans = myyun.data.publicPanTab.classPanList;
                    if (classPans.Count != 0)
                    {
                        classdiskpb.Value = Convert.ToDouble(classPans[0].usedSize) / Convert.ToDouble(classPans[0].totalSize);
                        scdisksize.Content = classPans[0].usedSize + "KB/" + Convert.ToString(Convert.ToDouble(classPans[0].totalSize) / 1048576) + "G 共" + classPans[0].fileCount + "个文件";
                    }
                    else
                    {
                        scdisksize.Content = "0KB/1G 共0个文件";
                    }

                    var schoolPan = newyunpaninfo.data.schoolPanTab.schoolPan;
                    if (schoolPan == null)
                    {
                        schooldisksize.Content = "0KB/1G 共0个文件";
                    }
                    else
                    {
                        // The school total is formatted with two decimals, e.g. 1572864 gives
                        // "1.50".
                        string totalSize = (Convert.ToDouble(schoolPan.totalSize) / 1048576).ToString("f2");
                        if (schoolPan.fileCount != 0)
                        {
                            schooliskpb.Value = Convert.ToDouble(schoolPan.usedSize) / Convert.ToDouble(schoolPan.totalSize);
                            // When more than 1024 is used, the label holds only used / 1024 as a
                            // bare number, e.g. 2048 gives "2". Otherwise it shows the full KB/G
                            // text with the file count.
                            schooldisksize.Content = Convert.ToDouble(schoolPan.usedSize) > 1024
                                ? (Convert.ToDouble(schoolPan.usedSize) / 1024).ToString()
                                : schoolPan.usedSize + "KB/" + totalSize + "G 共" + schoolPan.fileCount + "个文件";
                        }
                        else
                        {
                            schooldisksize.Content = "0KB/" + totalSize + "G 共0个文件";
                        }
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the defined-group trees for group types 0, 1 and 2. It runs as a worker's DoWork,
        /// but the whole loop is queued to the dispatcher, so the worker finishes at once and the
        /// fetches run on the UI thread. When UpdataFriend is false, every group is skipped.
        /// </summary>
        private void AddDedfinedGroup()
        {
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    for (int groupType = 0; groupType < 3; groupType++)
                    {
                        DefinedGroup degroup = AccountManage.GetDefinedGroup(groupType.ToString(), UserLogin.schoolid);
                        if (degroup.data == null)
                            continue;
                        for (int i = 0; i < degroup.data.Count; i++)
                        {
                            if (!UserDefinition.UpdataFriend)
                                continue;
                            DefinedGroupNum studenlist = AccountManage.GetDefinedGroupNum(degroup.data[i].groupId.ToString());
                            // Groups without permission clear UserLogin.expersion and are skipped;
                            // other failed statuses are still passed on to ChatList.
                            if (studenlist.status != 1 && studenlist.message.ToString() == NoPermissionMessage)
                            {
                                UserLogin.expersion = null;
                                continue;
                            }
                            // Copies of the loop variables: the queued lambda runs after the loop
                            // has moved on, and a captured for-loop variable would be read at its
                            // later value.
                            int index = i, type = groupType;
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ChatList.DefinedGroupLstInit(this, degroup.data[index], studenlist, type);
                            }));
                        }
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as AddDedfinedGroup, applied to the goclass courses. Each course's students
        /// are requested with pageIndex 1, the course id and the school id; a null goclass leaves
        /// the trees empty.
        /// </summary>
        private void AddGoClassStu()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (goclass == null)
                    return;
                for (int i = 0; i < goclass.data.Count; i++)
                {
                    if (!UserDefinition.UpdataFriend)
                        continue;
                    Dictionary<string, string> request = new Dictionary<string, string>();
                    request.Add("pageIndex", "1");
                    request.Add("courseid", goclass.data[i].id.ToString());
                    request.Add("schoolId", UserLogin.schoolid);
                    GoClassStudent studenlist = AccountManage.PostWalkingStudyLst(PackReflectionEntity.DictionaryJson(request));
                    if (studenlist.status != 1 && studenlist.message.ToString() == NoPermissionMessage)
                    {
                        UserLogin.expersion = null;
                        continue;
                    }
                    int index = i;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ChatList.GoStudentLstInit(this, goclass.data[index], studenlist);
                    }));
                }
            }));
        }

        /// <summary>
        /// Runs on BackgroundworkerStudent for each class group of the current school. With
        /// UpdataFriend set, it fetches the students, stores the class and students, and builds the
        /// tree on the UI thread. Otherwise it reads them from the Student table and builds the
        /// tree directly.
        /// </summary>
        private void AddContactStu()
        {
            for (int i = 0; i < tgl.data.Count; i++)
            {
                // Reports the raw loop index as the percentage, so the values follow the group
                // count rather than 0-100. WorkerReportsProgress must be true, as UpdataFriend
                // sets it, or ReportProgress throws InvalidOperationException.
                BackgroundworkerStudent.ReportProgress(i);
                // isClass 1 marks a class group. Groups of other schools are skipped, but their
                // index still advanced the progress.
                if (tgl.data[i].isClass != 1 || tgl.data[i].school_id.ToString() != UserLogin.schoolid)
                    continue;

                if (UserDefinition.UpdataFriend)
                {
                    Dictionary<string, string> request = new Dictionary<string, string>();
                    request.Add("classId", tgl.data[i].group_id.ToString());
                    request.Add("showStudent", "true");
                    StudentList studenlist = AccountManage.GetStudentList(PackReflectionEntity.DictionaryJson(request));
                    if (studenlist.status != 1 && studenlist.message.ToString() == NoPermissionMessage)
                    {
                        UserLogin.expersion = null;
                        continue;
                    }
                    int index = i;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SQLiteConnect.fillClassLists(tgl.data[index]);
                        SQLiteConnect.fillStudentList(studenlist, tgl.data[index].group_id.ToString());
                        ChatList.StudentListInit(this, tgl.data[index], studenlist);
                    }));
                }
                else
                {
                    // Student rows are keyed by classId, which is the group_id of the class group.
                    string sql = "select * from Student where classId ='" + SqlQuote(tgl.data[i].group_id.ToString()) + "'";
                    StudentList localStudents = SQLiteConnect.GetStudent(sql);
                    ChatList.StudentListInit(this, tgl.data[i], localStudents);
                }
            }
        }

        /// <summary>
        /// Runs on BackgroundworkerParent. With UpdataFriend set, it fetches the parents of each
        /// class taught in the current school, once per class id, then shows and stores them.
        /// Otherwise it reads them from the Parent table for tgl groups with isClass 0. Exceptions
        /// end the load silently.
        /// </summary>
        private void AddContactParent()
        {
            try
            {
                var teachClasses = App.currentinfo.data.teachClass;
                // Class ids already loaded. The array is sized to the class count, so loadedCount
                // can never pass its end; unfilled slots stay null.
                string[] loadedClassIds = new string[teachClasses.Count];
                int loadedCount = 0;
                if (UserDefinition.UpdataFriend)
                {
                    for (int i = 0; i < teachClasses.Count; i++)
                    {
                        BackgroundworkerParent.ReportProgress(i);
                        // classId 0 marks an entry without a class and is skipped.
                        if (teachClasses[i].classId == 0 || teachClasses[i].schoolId.ToString() != UserLogin.schoolid)
                            continue;
                        string classId = teachClasses[i].classId.ToString();
                        // Duplicate class ids are loaded only once, e.g. ids 7, 9, 7 load 7 and 9.
                        if (loadedClassIds.Contains(classId))
                            continue;
                        loadedClassIds[loadedCount++] = classId;
                        SmartCampusModel.ParentList parentlist = AccountManage.GetParentList(classId);
                        if (parentlist.status != 1 && parentlist.message.ToString() == NoPermissionMessage)
                        {
                            UserLogin.expersion = null;
                            continue;
                        }
                        int index = i;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The tree gets the class name at the original index, so skipped
                            // entries leave gaps in the indices passed to ChatList.
                            ChatList.ParentListInit(this, App.currentinfo.data.teachClass[index].className, index, parentlist);
                        }));
                        SQLiteConnect.fillParentList(parentlist, classId);
                    }
                }
                else
                {
                    for (int i = 0; i < tgl.data.Count; i++)
                    {
                        if (tgl.data[i].isClass == 0 && tgl.data[i].school_id.ToString() == UserLogin.schoolid)
                        {
                            string sql = "select * from Parent where classId ='" + SqlQuote(tgl.data[i].group_id.ToString()) + "'";
                            SmartCampusModel.ParentList localParents = SQLiteConnect.GetParent(sql);
                            ChatList.ParentListInit(this, tgl.data[i].group_name, i, localParents);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on BackgroundworkerTeacher and shows only groups with isClass 0 of the current
        /// school. With UpdataFriend set, it stores tgl, then fetches and stores each teacher
        /// group's members. Otherwise it reloads tgl from the store and reads the members from the
        /// Teacher table.
        /// </summary>
        private void AddTeacherList()
        {
            try
            {
                if (UserDefinition.UpdataFriend)
                {
                    SQLiteConnect.fillTeacherGroupList(tgl);
                    // The permission check comes after tgl has been stored; without permission no
                    // teacher group is shown.
                    if (tgl.status != 1 && tgl.message.ToString() == NoPermissionMessage)
                    {
                        UserLogin.expersion = null;
                        return;
                    }
                }
                else
                {
                    tgl = SQLiteConnect.GetTeacherGroup();
                }
                for (int i = 0; i < tgl.data.Count; i++)
                {
                    BackgroundworkerTeacher.ReportProgress(i);
                    if (tgl.data[i].isClass != 0 || tgl.data[i].school_id.ToString() != UserLogin.schoolid)
                        continue;

                    if (UserDefinition.UpdataFriend)
                    {
                        TeacherList teachers = AccountManage.GetTeacherList(tgl.data[i].group_id.ToString());
                        int index = i;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ChatList.AddTeacherListInit(this, tgl, index, teachers, true);
                        }));
                        // The store write runs on the worker thread while the tree update is
                        // queued to the UI thread; index equals i here.
                        SQLiteConnect.fillTeacherList(teachers, tgl.data[index].group_id.ToString());
                    }
                    else
                    {
                        string sql = "select * from Teacher where group_id ='" + SqlQuote(tgl.data[i].group_id.ToString()) + "' and school_id='" + SqlQuote(UserLogin.schoolid) + "'";
                        TeacherList localTeachers = SQLiteConnect.GetTeacher(sql);
                        ChatList.AddTeacherListInit(this, tgl, i, localTeachers, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disk sub-tabs are created on first use and keyed by header "1" to "5", which is the
        /// selected index + 1. An existing tab with that header is selected; otherwise a NetDisk
        /// with code index + 1 is added and, as the last item, selected. For example, index 2 looks
        /// for header "3" and, if it is absent, adds NetDisk(3, 校级).
        /// </summary>
        private void yunpan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = yunpan.SelectedIndex;
            string header = (index + 1).ToString();
            foreach (TabItem item in yunlist.Items)
            {
                if (item.Header.ToString() == header)
                {
                    yunlist.SelectedItem = item;
                    return;
                }
            }

            NetDisk disk = null;
            switch (index)
            {
                case 0:
                    disk = new NetDisk(1, "个人");
                    break;
                case 1:
                    // Only the class disk receives myyun, the personal disk data loaded by
                    // GetYnuPanWork.
                    disk = new NetDisk(2, "班级", myyun);
                    break;
                case 2:
                    disk = new NetDisk(3, "校级");
                    break;
                case 3:
                    disk = new NetDisk(4, "最近文件");
                    break;
                case 4:
                    disk = new NetDisk(5, "最近文件");
                    break;
            }
            if (disk != null)
            {
                TabItem tab = new TabItem();
                tab.Header = header;
                tab.Content = new Frame { Content = disk };
                yunlist.Items.Add(tab);
            }
            // Also runs when no disk was created (index -1 or above 4), selecting whichever tab is
            // last.
            yunlist.SelectedIndex = yunlist.Items.Count - 1;
        }

        /// <summary>
        /// Opens or focuses the chat for a clicked recent-session entry. The unread counts in
        /// dtSession are cleared first, even for a click on an image, which then returns without
        /// opening anything.
        /// </summary>
        public void RecentcContacts_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UserDefinition.dtSession.Clear();
            if (e.OriginalSource is Image)
                return;

            TreeViewItem item = (TreeViewItem)sender;
            CustomControl.ChatItem header = (CustomControl.ChatItem)item.Header;
            string userName = header.UserName;
            string userId = header.UserID;
            // Any session type string other than the P2P one is treated as a team.
            NIM.Session.NIMSessionType sessionType = header.UserSessionType == "kNIMSessionTypeP2P"
                ? NIM.Session.NIMSessionType.kNIMSessionTypeP2P
                : NIM.Session.NIMSessionType.kNIMSessionTypeTeam;

            // Stops the tray blink and records the opened user as CurrentNumber, which
            // OnReceiveMessage compares against.
            UserDefinition.timer_Notify.Stop();
            UserDefinition.notifyIcon.Icon = UserDefinition.Icon_Login;
            UserDefinition.CurrentNumber = userId;

            // Chat tabs use the session id as their header, so an existing conversation is reused
            // rather than opened twice.
            foreach (TabItem tab in chat1.Items)
            {
                if (tab.Header.ToString() == userId)
                {
                    header.imgMsgs.Visibility = Visibility.Hidden;
                    ChatS.ImageSource = new BitmapImage(new Uri(ChatImage));
                    chat1.SelectedItem = tab;
                    return;
                }
            }

            TabItem newTab = new TabItem();
            newTab.Header = userId;
            Frame frame;
            // Notice sessions are children of a parent item, whose badge is cleared as well.
            if (NoticeSessionIds.Contains(userId))
            {
                TreeViewItem parent = (TreeViewItem)item.Parent;
                if (parent != null)
                {
                    ((CustomControl.ChatItem)parent.Header).imgMsgs.Visibility = Visibility.Hidden;
                }
                frame = new Frame { Content = new RecentNotice(userId, userName) };
            }
            else
            {
                frame = new Frame { Content = new WeChat(userId, userName, sessionType, false) };
            }
            header.imgMsgs.Visibility = Visibility.Hidden;
            // The same -4 margin is applied wherever a chat frame is created.
            frame.Margin = new Thickness(-4);
            newTab.Content = frame;
            chat1.Items.Add(newTab);
            ChatS.ImageSource = new BitmapImage(new Uri(ChatImage));
            chat1.SelectedIndex = chat1.Items.Count - 1;
        }

        /// <summary>
        /// The double-click handlers pass 1 for teacher, 2 for parent and 3 for student to
        /// ContactsInfo, the same codes recentSessionList_SelectedItemChanged derives from the name
        /// prefix. A string header marks a group node and is ignored.
        /// </summary>
        public void StudentTalking_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item.Header is string)
                return;
            contacts1.Content = new Frame { Content = new ContactsInfo(3, item) };
            e.Handled = true;
        }

        /// <summary>
        /// Uses the list's selected item rather than sender, and has no group-node check.
        /// </summary>
        public void ParentTalking_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)ParentList.SelectedItem;
            contacts1.Content = new Frame { Content = new ContactsInfo(2, item) };
            e.Handled = true;
        }

        public void TeacherTalking_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)TvwTeacherlist.SelectedItem;
            if (item.Header is string)
                return;
            contacts1.Content = new Frame { Content = new ContactsInfo(1, item) };
            e.Handled = true;
        }

        private void setper1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Pop_Chat.IsOpen = false;
            PerInfo.ShowDialog("perinfo", this);
        }

        /// <summary>
        /// Opens GeneralSettings with the clicked TextBlock's name as its mode, except for the
        /// feedback entry.
        /// </summary>
        private void setnotice1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock.Name != "txtfeedback")
                GeneralSettings.ShowDialog(textBlock.Name.ToString(), this);
        }

        /// <summary>
        /// If _exitType is Logout after the password dialog closes, the exit flow runs with the
        /// same sender.
        /// </summary>
        private void setModifyPassword1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PerInfo.ShowDialog("repwds", this);
            if (_exitType == MainFormExitType.Logout)
            {
                Exit_MouseLeftButtonDown(sender, e);
            }
        }

        private void setdownloadapp1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the app download page through the shell.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://203.0.113.10:1000/Web/Skin//Six//login/downApp.html") { UseShellExecute = true });
        }

        /// <summary>
        /// Shows the About dialog named after the clicked TextBlock. If the dialog reports
        /// isLogout, the tray icon and the first-load timer are released and the account switch
        /// starts.
        /// </summary>
        private void Exit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            About.ShowDialog(textBlock.Name.ToString(), this);
            if (About.isLogout)
            {
                UserDefinition.notifyIcon.Text = null;
                UserDefinition.timer_First.Stop();
                UserDefinition.notifyIcon.Dispose();
                ChangeAccont();
            }
        }

        /// <summary>
        /// Clears the disconnect flag first, so the disconnect that follows is ignored. It then
        /// logs out for an account change, and the callback starts OnLogoutFinished on a new
        /// thread.
        /// </summary>
        private void ChangeAccont()
        {
            _notifyNetworkDisconnect = false;
            NIM.ClientAPI.Logout(NIM.NIMLogoutType.kNIMLogoutChangeAccout, new NIM.ClientAPI.LogoutResultDelegate(result =>
            {
                Thread logoutThread = new Thread(OnLogoutFinished);
                logoutThread.Start();
            }));
        }

        private void set_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Releasing the mouse over the settings control opens Pop_Chat.
        /// </summary>
        private void set_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Pop_Chat.IsOpen = true;
        }

        /// <summary>
        /// Removes the three handlers added in LoadNimForm_HandleCreated before cleanup, so this
        /// window stops receiving messages, system notices and card changes.
        /// </summary>
        private void OnLogoutFinished()
        {
            NIM.User.UserAPI.UserNameCardChangedHandler -= OnUserNameCardChanged;
            NIM.TalkAPI.OnReceiveMessageHandler -= OnReceiveMessage;
            NIM.SysMessage.SysMsgAPI.ReceiveSysMsgHandler -= OnReceivedSysNotification;
            NIM.VChatAPI.Cleanup();
            NIM.ClientAPI.Cleanup();
            ChangeAccount();
        }

        /// <summary>
        /// Runs on the UI thread: it hides the window, turns off auto-login and shows a new Login
        /// window. It then sets the Logout exit type before Close, so Window_Closing lets the close
        /// through instead of hiding.
        /// </summary>
        private void ChangeAccount()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                base.Hide();
                App.AutoLogin = false;
                Login login = new Login();
                login.Show();
                CloseForm(MainFormExitType.Logout);
                Close();
            }));
        }

        /// <summary>
        /// Must run before Close(); Window_Closing only hides while _exitType is Close.
        /// </summary>
        private void CloseForm(MainFormExitType exitType)
        {
            _exitType = exitType;
            UserDefinition.Logout = true;
        }

        /// <summary>
        /// Registers the NIM callbacks for disconnect, kick-out and automatic re-login, then calls
        /// ClientCallbacks.Register. The constructor calls it before Application_Init.Initial.
        /// </summary>
        public void RegisterClientCallback()
        {
            NIM.ClientAPI.RegDisconnectedCb(new Action(() =>
            {
                if (_notifyNetworkDisconnect)
                {
                    System.Drawing.Icon icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\Icon\\Login.ico", new System.Drawing.Size(16, 16));
                }
            }));
            // On kick-out, sets _beKicked so Window_Closed skips its own logout, then warns that
            // the account has logged in elsewhere and switches account on the UI thread.
            NIM.ClientAPI.RegKickoutCb(new NIM.ClientAPI.KickoutResultHandler(result =>
            {
                _beKicked = true;
                System.Windows.Forms.MessageBox.Show(UserLogin.nameid + "已登录，请注意账号安全");
                Dispatcher.Invoke(new Action(() =>
                {
                    ChangeAccont();
                }));
            }));
            NIM.ClientAPI.RegAutoReloginCb(new NIM.ClientAPI.LoginResultDelegate(result =>
            {
                // Reacts only to a successful login step.
                if (result.Code == NIM.ResponseCode.kNIMResSuccess && result.LoginStep == NIM.NIMLoginStep.kNIMLoginStepLogin)
                {
                    System.Drawing.Icon icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\Icon\\Online.ico", new System.Drawing.Size(16, 16));
                }
            }), null);
            ClientCallbacks.Register();
        }

        /// <summary>
        /// Hooks the NIM callbacks for messages, recall, system notices, sessions, name cards, data
        /// sync and multiport push. It also asks for the current multiport push state, which
        /// InitMultipushState handles.
        /// </summary>
        private void LoadNimForm_HandleCreated()
        {
            NIM.User.UserAPI.UserNameCardChangedHandler += OnUserNameCardChanged;
            NIM.ClientAPI.RegMulitiportPushEnableChangedCb(new NIM.ConfigMultiportPushDelegate(SyncMultipushState));
            NIM.TalkAPI.OnReceiveMessageHandler += OnReceiveMessage;
            NIM.TalkAPI.RegRecallMessageCallback(new NIM.RecallMessageDelegate(OnRecallMessage));
            NIM.SysMessage.SysMsgAPI.ReceiveSysMsgHandler += OnReceivedSysNotification;
            NIM.DataSync.DataSyncAPI.RegCompleteCb(new NIM.DataSync.DataSyncDelegate(OnDataSyncCompleted));
            NIM.ClientAPI.IsMultiportPushEnabled(new NIM.ConfigMultiportPushDelegate(InitMultipushState));
            NIM.ClientAPI.RegMultiSpotLoginNotifyCb(new NIM.ClientAPI.MultiSpotLoginNotifyResultHandler(OnMultiSpotLogin));
            NIM.Session.SessionAPI.RecentSessionChangedHandler += OnSessionChanged;
            // Batches are saved on the UI thread; the catch sees only failures to queue, not
            // exceptions inside SaveBatchMessages.
            NIM.TalkAPI.RegReceiveBatchMessagesCb(new NIM.ReceiveBatchMesaagesDelegate(list =>
            {
                try
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => SaveBatchMessages(list)));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Stores a received batch in ChatMsg. Message ids already stored are skipped. Unsupported
        /// types, and custom messages without a "type" property, are not stored.
        /// </summary>
        private void SaveBatchMessages(List<NIM.NIMReceivedMessage> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Caps the batch at indices 0-29, so a batch of 45 stores at most the first 30.
                if (i == 30)
                    return;

                NIM.NIMIMMessage content = list[i].MessageContent;
                if (SQLiteConnect.IsInfoExists(0, "select * from ChatMsg where msgid='" + SqlQuote(content.ResourceId.ToString()) + "' "))
                    continue;

                Chat record = new Chat();
                record.send_userid = content.SenderID;
                record.send_name = content.SenderNickname;
                record.msgid = content.ResourceId;
                record.receive_userid = content.ReceiverID;
                record.infotype = content.MessageType.ToString();
                record.infotime = content.TimeStamp;
                record.session_type = content.SessionType.ToString();
                // Messages from self are marked "send"; others are marked "receive", with the
                // signed-in user as receiver name.
                if (record.send_userid == UserLogin.nameid)
                {
                    record.sendorreceive = "send";
                }
                else
                {
                    record.sendorreceive = "receive";
                    record.receive_name = UserLogin.name;
                }
                record.from_device_id = content.SenderDeviceId;
                // Android senders are stored as 1 and every other client type as 0.
                record.from_client_type = content.SenderClientType.ToString() == "kNIMClientTypeAndroid" ? 1 : 0;

                if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeText)
                {
                    record.info = (content as NIM.NIMTextMessage).TextContent;
                }
                else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeImage)
                {
                    NIM.NIMImageMessage image = content as NIM.NIMImageMessage;
                    record.info = content.LocalFilePath;
                    // Size in KB with two decimals, e.g. 2048 bytes gives "2.00"; the live paths
                    // pass the raw size instead.
                    record.info_url = ImageInfoJson(image, (image.ImageAttachment.Size / 1024d).ToString("f2"));
                }
                else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeFile)
                {
                    NIM.NIMFileMessage file = content as NIM.NIMFileMessage;
                    // Team file messages carry an empty receiver name.
                    if (record.session_type == "kNIMSessionTypeTeam")
                    {
                        record.receive_name = "";
                    }
                    record.info_url = FileInfoJson(file);
                }
                else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeCustom)
                {
                    NIM.NIMCustomMessage<object> custom = content as NIM.NIMCustomMessage<object>;
                    record.info_url = custom.CustomContent.ToString();
                    JObject json = custom.CustomContent as JObject;
                    if (json != null)
                    {
                        // A custom JSON without "type" ends this iteration without storing
                        // anything.
                        if (json.Property("type") == null)
                            continue;
                        // Cloud-file messages keep the full file name, without trimming.
                        if (json["type"].ToString() == CloudFileType && json.Property("data") != null)
                        {
                            record.info_url = CloudFileJson(json, false);
                        }
                        // Download notices are stored with infotype "DownloadNotify" and the file
                        // name as their text.
                        if (json["type"].ToString() == UserDefinition.TYPE_DownLoad.ToString() && json.Property("data") != null)
                        {
                            record.infotype = "DownloadNotify";
                            record.info = json["data"]["fileName"].ToString();
                        }
                    }
                }
                else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeNotification)
                {
                    NIM.NIMTeamNotificationMessage notification = content as NIM.NIMTeamNotificationMessage;
                    // Builds a quote-separated invite text: sender A inviting B and C gives
                    // A"邀请"B"C"加入群聊. Without an id list the text is empty, but the record is still
                    // stored.
                    record.info = content.SenderID + "\"邀请";
                    var ids = notification.NotifyMsgData.Data.IdCollection;
                    if (ids != null)
                    {
                        for (int j = 0; j < ids.Count; j++)
                        {
                            record.info = record.info + "\"" + ids[j];
                        }
                        record.info += "\"加入群聊";
                    }
                    else
                    {
                        record.info = "";
                    }
                }
                else
                {
                    continue;
                }
                // Every batch record starts as not downloaded.
                record.isdownload = "0";
                SQLiteConnect.fillChatMsgList(record);
            }
        }

        /// <summary>
        /// Serializes the image attachment through PackReflectionEntity.DictionaryJson, using the
        /// same name, ext, size, url and yun keys as file and cloud messages. yun is "false" for
        /// direct attachments and "true" for cloud files.
        /// </summary>
        private static string ImageInfoJson(NIM.NIMImageMessage image, string size)
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("name", image.ImageAttachment.DisplayName);
            info.Add("ext", image.ImageAttachment.FileExtension);
            info.Add("size", size);
            info.Add("url", image.ImageAttachment.RemoteUrl);
            info.Add("height", image.ImageAttachment.Height.ToString());
            info.Add("width", image.ImageAttachment.Width.ToString());
            info.Add("yun", "false");
            return PackReflectionEntity.DictionaryJson(info);
        }

        /// <summary>
        /// Size in KB with two decimals, e.g. 1536 bytes gives "1.50".
        /// </summary>
        private static string FileInfoJson(NIM.NIMFileMessage file)
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("name", file.FileAttachment.DisplayName);
            info.Add("ext", file.FileAttachment.FileExtension);
            info.Add("size", (file.FileAttachment.Size / 1024d).ToString("f2"));
            info.Add("url", file.FileAttachment.RemoteUrl);
            info.Add("yun", "false");
            return PackReflectionEntity.DictionaryJson(info);
        }

        /// <summary>
        /// Builds the info_url for a cloud file. It holds a GetFile download URL on
        /// UserLogin.schoolUrl with the file guid and user id, the name (without extension when
        /// trimExtension is true), the extension after the last dot and the reported size. For
        /// example, "plan.docx" gives name "plan" or "plan.docx" and ext "docx"; with no dot and no
        /// trimming, ext is the whole name.
        /// </summary>
        private static string CloudFileJson(JObject json, bool trimExtension)
        {
            string url = UserLogin.schoolUrl + "/OfficDown/GetFile?guid=" + json["data"]["guid"].ToString() + "&userid=" + UserLogin.nameid;
            string fileName = json["data"]["fileName"].ToString();
            int dot = fileName.LastIndexOf('.');
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("name", trimExtension ? fileName.Substring(0, dot) : fileName);
            info.Add("ext", fileName.Substring(dot + 1));
            info.Add("size", json["data"]["fileSize"].ToString());
            info.Add("url", url);
            info.Add("yun", "true");
            return PackReflectionEntity.DictionaryJson(info);
        }

        private void OnDataSyncCompleted(NIM.DataSync.NIMDataSyncType syncType, NIM.DataSync.NIMDataSyncStatus status, string jsonAttachment)
        {
        }

        private static void OnMultiSpotLogin(NIM.NIMMultiSpotLoginNotifyResult result)
        {
        }

        private void SyncMultipushState(NIM.ResponseCode code, NIM.ConfigMultiportPushParam param)
        {
        }

        /// <summary>
        /// Handles the reply to the initial push-state query. On success push is enabled, and
        /// SetMultipushState reports only a failure.
        /// </summary>
        private void InitMultipushState(NIM.ResponseCode code, NIM.ConfigMultiportPushParam param)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (code == NIM.ResponseCode.kNIMResSuccess)
                {
                    NIM.ClientAPI.EnableMultiportPush(new NIM.ConfigMultiportPushDelegate(SetMultipushState));
                }
            }));
        }

        private void SetMultipushState(NIM.ResponseCode code, NIM.ConfigMultiportPushParam param)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (code != NIM.ResponseCode.kNIMResSuccess)
                {
                    System.Windows.Forms.MessageBox.Show("MultiportPush 操作失败:" + code.ToString());
                }
            }));
        }

        /// <summary>
        /// Mirrors NIM recent-session changes into the local store and the recent-session tree, and
        /// is ignored entirely during a first install. Add and Update build a Chat record and fill
        /// in the sender's name. They then update a known session or add a new one, and count
        /// unread messages while the window is hidden. MsgDeleted marks a known session as
        /// recalled.
        /// </summary>
        private void OnSessionChanged(object sender, NIM.Session.SessionChangedEventArgs e)
        {
            try
            {
                if (UserDefinition.FirstInstall)
                    return;

                NIM.Session.NIMSessionCommand command = e.Info.Command;
                if (command == NIM.Session.NIMSessionCommand.kNIMSessionCommandAdd || command == NIM.Session.NIMSessionCommand.kNIMSessionCommandUpdate)
                {
                    string fromuserid = e.Info.Id;
                    Chat chatlist = new Chat();
                    chatlist.session_type = e.Info.SessionType.ToString();
                    if (chatlist.session_type == "kNIMSessionTypeP2P")
                    {
                        // The online name-card query is queued. Its result fills send_name and
                        // headimage whenever the callback fires, which may be after the record
                        // below has been stored.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            NIM.User.UserAPI.QueryUserNameCardOnline(new List<string> { fromuserid }, new NIM.User.GetUserNameCardResultDelegate(cards =>
                            {
                                if (cards != null && cards.Any())
                                {
                                    chatlist.send_name = cards[0].NickName;
                                    chatlist.headimage = cards[0].IconUrl;
                                }
                            }));
                        }));
                    }
                    if (chatlist.session_type == "kNIMSessionTypeTeam")
                    {
                        // Team name and icon come from the cached team info, keyed by
                        // chatlist.send_userid as it stands when the queued call runs.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            NIM.Team.TeamAPI.QueryCachedTeamInfo(chatlist.send_userid, new NIM.Team.QueryCachedTeamInfoResultDelegate((teamId, teamInfo) =>
                            {
                                chatlist.send_name = teamInfo.Name;
                                chatlist.headimage = teamInfo.TeamIcon;
                            }));
                        }));
                    }
                    chatlist.send_userid = e.Info.Id;
                    chatlist.msgid = e.Info.MsgId;
                    chatlist.receive_userid = UserLogin.nameid;
                    chatlist.receive_name = UserLogin.name;
                    chatlist.infotype = e.Info.MsgType.ToString();
                    chatlist.infotime = e.Info.Timetag;
                    chatlist.sendorreceive = "receive";
                    chatlist.session_type = e.Info.SessionType.ToString();

                    // Preview text is the text content itself, or the placeholder 图片 (image) or 文件
                    // (file); custom messages are shown as files.
                    if (e.Info.MsgType == NIM.NIMMessageType.kNIMMessageTypeText)
                    {
                        chatlist.info = e.Info.Content;
                    }
                    else if (e.Info.MsgType == NIM.NIMMessageType.kNIMMessageTypeImage)
                    {
                        chatlist.info = "[图片]";
                    }
                    else if (e.Info.MsgType == NIM.NIMMessageType.kNIMMessageTypeFile)
                    {
                        chatlist.info = "[文件]";
                    }
                    else if (e.Info.MsgType == NIM.NIMMessageType.kNIMMessageTypeCustom)
                    {
                        chatlist.info = "[文件]";
                    }
                    else if (e.Info.MsgType == NIM.NIMMessageType.kNIMMessageTypeNotification)
                    {
                        // Team notification sessions are not stored: both Add and Update return
                        // here.
                        if (command.ToString() == "kNIMSessionCommandAdd")
                        {
                            chatlist.info = "你加入了群聊";
                            return;
                        }
                        if (command.ToString() == "kNIMSessionCommandUpdate")
                        {
                            return;
                        }
                    }

                    // P2P senders still without a name are looked up locally. Unknown ones are
                    // labelled 陌生人 (stranger), and the event ends without storing.
                    if (string.IsNullOrEmpty(chatlist.send_name) && chatlist.session_type == "kNIMSessionTypeP2P")
                    {
                        string[] userInfo = CommonInfo.lookUserInfo(e.Info.Id);
                        if (userInfo == null || userInfo[0] == null)
                        {
                            chatlist.send_name = "陌生人";
                            return;
                        }
                        chatlist.send_name = userInfo[0];
                        chatlist.headimage = userInfo[1];
                    }

                    if (UserDefinition.chatcontact != null)
                    {
                        // DataTable.Select filter; SqlQuote doubles quotes, which this filter
                        // syntax also treats as an escape.
                        DataRow[] knownRows = UserDefinition.ressioner.Select("ContactsUserid='" + SqlQuote(chatlist.send_userid) + "'");
                        if (knownRows.Length != 0)
                        {
                            // A known session updates its stored row and its tree item.
                            SQLiteConnect.UpdataChatList(chatlist);
                            iscontact = true;
                            recentSessionList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (LocationMenu != "chat")
                                {
                                    ChatS.ImageSource = new BitmapImage(new Uri(ChatsImage));
                                }
                                foreach (TreeViewItem sessionItem in recentSessionList.Items)
                                {
                                    CustomControl.ChatItem sessionHeader = (CustomControl.ChatItem)sessionItem.Header;
                                    if (sessionHeader.UserID == e.Info.Id)
                                    {
                                        sessionHeader.UserInfo = chatlist.info;
                                        sessionHeader.UserTime = DateTime.Now.ToShortTimeString();
                                        // Only messages from others raise the alert, show the
                                        // badge and move the item to index 2 of the tree; the
                                        // user's own messages only update the text and time.
                                        if (e.Info.Sender != UserLogin.nameid)
                                        {
                                            Notify_NewMessage_Icon();
                                            sessionHeader.imgMsgs.Visibility = Visibility.Visible;
                                            recentSessionList.Items.Remove(sessionItem);
                                            recentSessionList.Items.Insert(2, sessionItem);
                                        }
                                        break;
                                    }
                                }
                            }));
                        }
                    }

                    // New session: it is stored, added to the tree and chatcontact, and given a
                    // new ressioner row. The Select repeats the check because iscontact is also
                    // false when chatcontact is null.
                    if (!iscontact)
                    {
                        DataRow[] existingRows = UserDefinition.ressioner.Select("ContactsUserid='" + SqlQuote(chatlist.send_userid) + "'");
                        if (existingRows.Length != 0)
                            return;

                        DataRow newRow = UserDefinition.ressioner.NewRow();
                        SQLiteConnect.fillChatList(chatlist);
                        List<Chat> newContacts = new List<Chat>();
                        newContacts.Add(chatlist);
                        RecentSessionList.ContactListInit(this, newContacts, "1", "");
                        UserDefinition.chatcontact.Add(chatlist);
                        recentSessionList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ChatS.ImageSource = new BitmapImage(new Uri(ChatsImage));
                        }));
                        // The ressioner row is filled after fillChatList and the tree insert; its
                        // columns mirror the Chat fields.
                        newRow["infotime"] = chatlist.infotime.ToString();
                        newRow["ContactsUserid"] = chatlist.send_userid;
                        newRow["name"] = chatlist.send_name;
                        newRow["info"] = chatlist.info;
                        newRow["infotype"] = chatlist.infotype;
                        newRow["headimage"] = chatlist.headimage;
                        newRow["session_type"] = chatlist.session_type;
                        UserDefinition.ressioner.Rows.Add(newRow);
                    }

                    recentSessionList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // While the window is hidden or minimized, unread counts per sender build
                        // up in dtSession. A second message from the same sender turns 1 into 2,
                        // and a first message adds a row with Num 1.
                        if (!UserDefinition.MainWindowState || WindowState == WindowState.Minimized)
                        {
                            if (UserDefinition.dtSession.Select("NameId='" + SqlQuote(chatlist.send_userid) + "' ").Length != 0)
                            {
                                foreach (DataRow sessionRow in UserDefinition.dtSession.Rows)
                                {
                                    if (sessionRow[0].ToString() == chatlist.send_userid)
                                    {
                                        // Column 0 is compared with the sender id, and column 2
                                        // holds the count.
                                        sessionRow[2] = Convert.ToInt16(sessionRow[2]) + 1;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                DataRow sessionRow = UserDefinition.dtSession.NewRow();
                                sessionRow["NameId"] = chatlist.send_userid;
                                sessionRow["Name"] = chatlist.send_name;
                                sessionRow["Num"] = 1;
                                sessionRow["Type"] = chatlist.session_type;
                                UserDefinition.dtSession.Rows.Add(sessionRow);
                            }
                        }
                    }));
                }
                else if (command == NIM.Session.NIMSessionCommand.kNIMSessionCommandMsgDeleted)
                {
                    // Recall of the last message: only sessions already in ressioner are updated,
                    // showing 撤回了一条消息 (a message was recalled) as the preview.
                    DataRow[] knownRows = UserDefinition.ressioner.Select("ContactsUserid='" + SqlQuote(e.Info.Id) + "'");
                    if (knownRows.Length != 0)
                    {
                        iscontact = true;
                        recentSessionList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            foreach (TreeViewItem sessionItem in recentSessionList.Items)
                            {
                                CustomControl.ChatItem sessionHeader = (CustomControl.ChatItem)sessionItem.Header;
                                if (sessionHeader.UserID == e.Info.Id)
                                {
                                    if (e.Info.Sender != UserLogin.nameid)
                                    {
                                        Notify_NewMessage_Icon();
                                        sessionHeader.imgMsgs.Visibility = Visibility.Visible;
                                    }
                                    sessionHeader.UserInfo = "撤回了一条消息";
                                    sessionHeader.UserTime = DateTime.Now.ToShortTimeString();
                                    if (LocationMenu != "chat")
                                    {
                                        ChatS.ImageSource = new BitmapImage(new Uri(ChatsImage));
                                        sessionHeader.imgMsgs.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }));
                    }
                }
                // Reset for the next event.
                iscontact = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Handles recall notifications, and only successful ones. Each recalled id is deleted from
        /// the store, then removed from its open chat tab at idle priority together with a "dtime"
        /// separator just before it.
        /// </summary>
        private void OnRecallMessage(NIM.ResponseCode result, NIM.RecallNotification[] notify)
        {
            if (result.ToString() != "kNIMResSuccess")
                return;

            for (int i = 0; i < notify.Length; i++)
            {
                string msgid = notify[i].MsgId;
                SQLiteConnect.DeleteMsg(msgid);
                int index = i;
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(() =>
                {
                    string recalledId = notify[index].MsgId;
                    // For P2P the tab is keyed by the sender; for teams it is keyed by the
                    // receiver, which is the team id.
                    string sessionId = notify[index].SessionType.ToString() == "kNIMSessionTypeP2P"
                        ? notify[index].SenderId
                        : notify[index].ReceiverId;
                    // Tabs before the matching one are passed over; recall is set on the match and
                    // cleared once it has been handled.
                    foreach (TabItem tab in chat1.Items)
                    {
                        if (tab.Header.ToString() == sessionId)
                        {
                            recall = true;
                        }
                        if (!recall)
                            continue;

                        WeChat weChat = (tab.Content as Frame).Content as WeChat;
                        StackPanel messages = weChat.FindName("messageinfo") as StackPanel;
                        // First pass, from the end down to index 2: finds the recalled panel and
                        // removes a "dtime" panel just before it. Index u - 1 is at least 1, so
                        // child 0 is never touched.
                        for (int u = messages.Children.Count - 1; u > 1; u--)
                        {
                            StackPanel current = (StackPanel)messages.Children[u];
                            if (current.Tag != null && current.Tag.ToString() == recalledId)
                            {
                                StackPanel previous = (StackPanel)messages.Children[u - 1];
                                if (previous.Tag != null && previous.Tag.ToString() == "dtime")
                                {
                                    messages.Children.RemoveAt(u - 1);
                                }
                                break;
                            }
                        }
                        // The second pass searches again because removing the separator shifted
                        // the message panel down by one.
                        for (int u = messages.Children.Count - 1; u > 0; u--)
                        {
                            if (((StackPanel)messages.Children[u]).Tag.ToString() == recalledId)
                            {
                                messages.Children.RemoveAt(u);
                                break;
                            }
                        }
                        recall = false;
                        break;
                    }
                }));
            }
        }

        /// <summary>
        /// Removes UTF-16 surrogate code units (\p{Cs}), i.e. every character outside the Basic
        /// Multilingual Plane; "a😀b" becomes "ab".
        /// </summary>
        private string ReCont(string strCont)
        {
            return Regex.Replace(strCont, "\\p{Cs}", "");
        }

        /// <summary>
        /// Returns true at the first character for which isEmojiCharacter is false: a surrogate
        /// half, a control character other than NUL, tab, LF and CR, or U+FFFE/U+FFFF. "a😀" returns
        /// true at the high surrogate, and an empty string returns false.
        /// </summary>
        public static bool containsEmoji(string source)
        {
            for (int length = source.Length, i = 0; i < length; i++)
            {
                if (!isEmojiCharacter(source[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for characters in the allowed set: NUL, tab, LF, CR, U+0020-U+D7FF and
        /// U+E000-U+FFFD.
        /// </summary>
        private static bool isEmojiCharacter(char codePoint)
        {
            return codePoint == 0x0 || codePoint == 0x9 || codePoint == 0xA || codePoint == 0xD
                || (codePoint >= 0x20 && codePoint <= 0xD7FF)
                || (codePoint >= 0xE000 && codePoint <= 0xFFFD);
        }

        /// <summary>
        /// Routes each received message. If a chat tab for the session is open, AppendToOpenChat
        /// shows and stores the message. Otherwise P2P and team messages not belonging to
        /// CurrentNumber are stored by SaveBackgroundMessage. Exceptions are shown in a message
        /// box.
        /// </summary>
        private void OnReceiveMessage(object sender, NIM.NIMReceiveMessageEventArgs args)
        {
            try
            {
                // While the window is minimized through the title-bar button, the taskbar entry
                // flashes.
                if (_minform)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        ClassInfo.WindowExtensions.FlashWindow(this, 5u, 500u);
                    }));
                }
                StackPanel spnl = null;
                bool isyou = false;
                NIM.NIMIMMessage content = args.Message.MessageContent;
                string sid = content.SenderID;
                string uid;
                // Session key: for P2P it is the other party (the receiver when the user sent the
                // message), for teams the team id. For example, self sending to B gives B.
                if (content.SessionType.ToString() == "kNIMSessionTypeP2P")
                {
                    uid = sid == UserLogin.nameid ? content.ReceiverID : sid;
                }
                else
                {
                    uid = content.ReceiverID.ToString();
                }
                // Invoke rather than BeginInvoke, because the search must finish before isyou and
                // spnl are read below.
                Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    foreach (TabItem tab in chat1.Items)
                    {
                        if (tab.Header.ToString() == uid)
                        {
                            isyou = true;
                            WeChat weChat = (tab.Content as Frame).Content as WeChat;
                            spnl = weChat.FindName("messageinfo") as StackPanel;
                        }
                    }
                }));

                if (isyou)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        AppendToOpenChat(content, sid, spnl);
                    }));
                }
                else if (content.SessionType == NIM.Session.NIMSessionType.kNIMSessionTypeP2P && content.SenderID != UserDefinition.CurrentNumber)
                {
                    // Reached only for P2P messages whose sender differs from CurrentNumber; a
                    // message from CurrentNumber without an open tab is not stored.
                    SaveBackgroundMessage(content, false);
                }
                else if (content.SessionType == NIM.Session.NIMSessionType.kNIMSessionTypeTeam && content.ReceiverID != UserDefinition.CurrentNumber)
                {
                    SaveBackgroundMessage(content, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Renders a message into an open chat panel and stores it, stamped with the local time of
        /// display rather than the message's own time. For teams, sid becomes the team id, so the
        /// templates and receive_userid refer to the team. Unsupported types return without
        /// storing.
        /// </summary>
        internal void AppendToOpenChat(NIM.NIMIMMessage content, string sid, StackPanel spnl)
        {
            bool fromSelf = sid == UserLogin.nameid;
            Chat record = new Chat();
            record.send_userid = sid;
            record.send_name = fromSelf ? UserLogin.name : content.SenderNickname;
            record.infotype = content.MessageType.ToString();
            record.infotime = DateTimeConvert.ToTimetag(DateTime.Now);
            record.msgid = content.ResourceId;
            record.receive_userid = content.ReceiverID;
            record.sendorreceive = fromSelf ? "send" : "receive";
            record.receive_name = fromSelf ? "" : UserLogin.name;
            record.session_type = content.SessionType.ToString();
            if (record.session_type == "kNIMSessionTypeTeam")
            {
                sid = content.ReceiverID;
                record.receive_userid = sid;
                record.receive_name = "";
            }
            // Based on SenderID, not on the team-adjusted sid.
            bool fromFriend = content.SenderID != UserLogin.nameid;

            if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeCustom)
            {
                NIM.NIMCustomMessage<object> custom = content as NIM.NIMCustomMessage<object>;
                JObject json = custom.CustomContent as JObject;
                if (json != null)
                {
                    if (json["type"].ToString() == CloudFileType)
                    {
                        // An empty fileUrl blanks the stored text, but the card is still shown.
                        if (json["data"]["fileUrl"].ToString() == "")
                        {
                            record.info = "";
                        }
                        record.info_url = CloudFileJson(json, true);
                        if (fromFriend)
                            spnl.Children.Add(MessageTemplate.friendFile(sid, record));
                        else
                            spnl.Children.Add(MessageTemplate.selfFile(false, sid, record));
                    }
                    if (json["type"].ToString() == UserDefinition.TYPE_DownLoad.ToString() && json.Property("data") != null)
                    {
                        record.infotype = "DownloadNotify";
                        record.info = json["data"]["fileName"].ToString();
                        // Download notices show two plain rows: the current time, then the file
                        // name.
                        spnl.Children.Add(MessageTemplate.searchMsg(sid, DateTime.Now.ToString()));
                        spnl.Children.Add(MessageTemplate.searchMsg(sid, record.info));
                    }
                }
            }
            else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeText)
            {
                record.info = (content as NIM.NIMTextMessage).TextContent;
                if (fromFriend)
                    spnl.Children.Add(MessageTemplate.friendText(sid, record));
                else
                    spnl.Children.Add(MessageTemplate.selfText(sid, record));
            }
            else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeImage)
            {
                NIM.NIMImageMessage image = content as NIM.NIMImageMessage;
                record.info = image.LocalFilePath.ToString();
                // Raw attachment size, unlike the KB figure that SaveBatchMessages stores.
                record.info_url = ImageInfoJson(image, image.ImageAttachment.Size.ToString());
                if (fromFriend)
                    spnl.Children.Add(MessageTemplate.friendImage(sid, record));
                else
                    spnl.Children.Add(MessageTemplate.selfImage(sid, record));
            }
            else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeFile)
            {
                record.info_url = FileInfoJson(content as NIM.NIMFileMessage);
                if (!fromFriend && !string.IsNullOrEmpty(content.LocalFilePath))
                {
                    // sent from this program: the file is here already
                    record.info = content.LocalFilePath;
                    record.isdownload = "1";
                }
                if (fromFriend)
                    spnl.Children.Add(MessageTemplate.friendFile(sid, record));
                else
                    spnl.Children.Add(MessageTemplate.selfFile(false, sid, record));
            }
            else
            {
                return;
            }
            // Keeps "1" for a file sent from this program; everything else is stored as not
            // downloaded.
            record.isdownload = record.isdownload ?? "0";
            SQLiteConnect.fillChatMsgList(record);
        }

        /// <summary>
        /// Stores a message whose chat is not open. Messages from others trigger the tray and sound
        /// alert. Team messages record the team as receiver, and P2P messages the signed-in user.
        /// Download notices apply only to P2P and notifications only to teams; other types return
        /// unstored.
        /// </summary>
        private void SaveBackgroundMessage(NIM.NIMIMMessage content, bool isTeam)
        {
            Chat record = new Chat();
            if (content.SenderID != UserLogin.nameid)
            {
                Notify_NewMessage_Icon();
                if (isTeam)
                {
                    record.receive_userid = content.ReceiverID;
                }
                else
                {
                    record.receive_userid = UserLogin.nameid;
                    record.receive_name = UserLogin.name;
                }
                record.sendorreceive = "receive";
            }
            else
            {
                record.receive_userid = content.ReceiverID;
                record.sendorreceive = "send";
            }
            record.session_type = content.SessionType.ToString();
            record.send_userid = content.SenderID.ToString();
            record.send_name = content.SenderNickname;
            record.msgid = content.ResourceId;
            record.infotype = content.MessageType.ToString();
            record.infotime = content.TimeStamp;

            if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeText)
            {
                record.info = (content as NIM.NIMTextMessage).TextContent;
            }
            else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeImage)
            {
                NIM.NIMImageMessage image = content as NIM.NIMImageMessage;
                record.info = image.LocalFilePath.ToString();
                record.info_url = ImageInfoJson(image, image.ImageAttachment.Size.ToString());
            }
            else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeFile)
            {
                record.info_url = FileInfoJson(content as NIM.NIMFileMessage);
            }
            else if (content.MessageType == NIM.NIMMessageType.kNIMMessageTypeCustom)
            {
                NIM.NIMCustomMessage<object> custom = content as NIM.NIMCustomMessage<object>;
                record.info_url = custom.CustomContent.ToString();
                JObject json = custom.CustomContent as JObject;
                if (json != null)
                {
                    if (json["type"].ToString() == CloudFileType)
                    {
                        record.info_url = CloudFileJson(json, true);
                    }
                    if (!isTeam && json["type"].ToString() == UserDefinition.TYPE_DownLoad.ToString() && json.Property("data") != null)
                    {
                        record.infotype = "DownloadNotify";
                        record.info = json["data"]["fileName"].ToString();
                    }
                }
            }
            else if (isTeam && content.MessageType == NIM.NIMMessageType.kNIMMessageTypeNotification)
            {
                NIM.NIMTeamNotificationMessage notification = content as NIM.NIMTeamNotificationMessage;
                record.info = notification.SenderID + "\"邀请";
                var ids = notification.NotifyMsgData.Data.IdCollection;
                // Unlike the batch path, a notification without ids is not stored.
                if (ids == null)
                    return;
                for (int i = 0; i < ids.Count; i++)
                {
                    record.info = record.info + "\"" + ids[i];
                }
                record.info += "\"加入群聊";
            }
            else
            {
                return;
            }
            record.isdownload = "0";
            SQLiteConnect.fillChatMsgList(record);
        }

        /// <summary>
        /// Handles NIM system messages. Team invites are accepted automatically, and the attachment
        /// JSON decides the rest. Most types are stored as team-session notice records with a code
        /// or named infotype; "contacts" may start a store refresh instead.
        /// </summary>
        private void OnReceivedSysNotification(object sender, NIM.SysMessage.NIMSysMsgEventArgs e)
        {
            string NotificationType = null;
            Chat chatlist = new Chat();
            bool isNotice = false;
            if (e.Message == null || e.Message.Content == null)
                return;
            if (e.Message.Content.MsgType == NIM.SysMessage.NIMSysMsgType.kNIMSysMsgTypeTeamInvite)
            {
                NIM.Team.TeamAPI.AcceptTeamInvitation(e.Message.Content.ReceiverId, e.Message.Content.SenderId, new NIM.Team.TeamChangedNotificationDelegate(data =>
                {
                }));
            }
            // The attachment must deserialize into CustomNotice, whose type picks the branch.
            string attachment = e.Message.Content.Attachment.ToString();
            CustomNotice customNotice = PackReflectionEntity.Deserialize<CustomNotice>(attachment);
            // NotificationType is set only in some cases and goes into the summary 收到…,请处理
            // (received …, please handle). "leaveexamine" leaves it null, giving 收到,请处理.
            switch (customNotice.type)
            {
                case "read":
                    isNotice = true;
                    chatlist.infotype = "read";
                    break;
                case "comment":
                    isNotice = true;
                    chatlist.infotype = "comment";
                    break;
                case "active":
                    isNotice = true;
                    chatlist.infotype = "active";
                    break;
                case "attend":
                    isNotice = true;
                    chatlist.infotype = "1";
                    break;
                case "attach":
                    NotificationType = "群发通知";
                    isNotice = true;
                    chatlist.infotype = "6";
                    chatlist.info = customNotice.content;
                    break;
                case "homework":
                    isNotice = true;
                    chatlist.infotype = "2";
                    break;
                case "score":
                    isNotice = true;
                    chatlist.infotype = "score";
                    break;
                case "remain":
                    NotificationType = "系统通知";
                    isNotice = true;
                    chatlist.infotype = "5";
                    break;
                case "system":
                    NotificationType = "系统通知";
                    isNotice = true;
                    chatlist.infotype = "system";
                    break;
                case "form":
                    NotificationType = "表单通知";
                    isNotice = true;
                    chatlist.infotype = "3";
                    chatlist.info = "你收到了一条表单通知，请在任务中查看。";
                    break;
                case "examine":
                    NotificationType = "审批通知";
                    chatlist.infotype = "4";
                    isNotice = true;
                    break;
                case "leaveexamine":
                    chatlist.infotype = "4";
                    isNotice = true;
                    break;
                case "task":
                    isNotice = true;
                    chatlist.infotype = "task";
                    break;
                case "delnotice":
                    isNotice = true;
                    chatlist.infotype = "delnotice";
                    break;
                case "document":
                    NotificationType = "公文通知";
                    isNotice = true;
                    chatlist.infotype = "document";
                    break;
                // Tracks the last sender of a contacts notice. The first notice stores its sender,
                // turns on UpdataFriend, and refreshes only if at least five contact workers have
                // completed. Later notices refresh when the sender differs from the last one and
                // no refresh is running. A then A refreshes nothing the second time; A then B
                // refreshes and makes B the last sender.
                case "contacts":
                    if (useidIndex == 0)
                    {
                        useid[useidIndex++] = e.Message.Content.SenderId;
                        UserDefinition.UpdataFriend = true;
                        if (completedWorkers >= 5)
                        {
                            RunBackgroundUpdates();
                        }
                    }
                    else
                    {
                        useid[useidIndex] = e.Message.Content.SenderId;
                        if (useid[useidIndex] != useid[useidIndex - 1])
                        {
                            if (!_DynamicUpdate)
                            {
                                RunBackgroundUpdates();
                            }
                            useid[useidIndex - 1] = useid[useidIndex];
                        }
                        // Slot 1 is emptied after each comparison; useidIndex stays at 1.
                        useid[useidIndex] = null;
                    }
                    break;
            }

            if (!isNotice)
                return;

            chatlist.send_userid = e.Message.Content.SenderId;
            chatlist.infotime = e.Message.Content.Timetag;
            chatlist.msgid = e.Message.Content.Id.ToString();
            chatlist.receive_userid = e.Message.Content.ReceiverId;
            chatlist.sendorreceive = "receive";
            chatlist.session_type = "kNIMSessionTypeTeam";
            chatlist.info_url = attachment;
            SQLiteConnect.fillChatMsgList(chatlist);

            // Only infotypes "3" to "7" with a matching ressioner row update the UI; the others
            // are only stored.
            if (UserDefinition.chatcontact == null || !NoticeInfoTypes.Contains(chatlist.infotype))
                return;

            DataRow[] noticeRows = UserDefinition.ressioner.Select("ContactsUserid='" + SqlQuote(chatlist.infotype) + "'");
            if (noticeRows.Length == 0)
                return;

            recentSessionList.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (LocationMenu != "chat")
                {
                    ChatS.ImageSource = new BitmapImage(new Uri(ChatsImage));
                }
                foreach (TreeViewItem sessionItem in recentSessionList.Items)
                {
                    CustomControl.ChatItem sessionHeader = (CustomControl.ChatItem)sessionItem.Header;
                    // UserID "0" is the notice group item; its child whose UserID equals the
                    // infotype receives the text.
                    if (sessionHeader.UserID != "0")
                        continue;
                    Notify_NewMessage_Icon();
                    sessionHeader.imgMsgs.Visibility = Visibility.Visible;
                    sessionHeader.UserInfo = "收到" + NotificationType + ",请处理";
                    sessionHeader.UserTime = DateTime.Now.ToShortTimeString();
                    foreach (TreeViewItem childItem in sessionItem.Items)
                    {
                        CustomControl.ChatItem childHeader = (CustomControl.ChatItem)childItem.Header;
                        if (childHeader.UserID == chatlist.infotype)
                        {
                            childHeader.imgMsgs.Visibility = Visibility.Visible;
                            childHeader.UserInfo = chatlist.info;
                            childHeader.UserTime = DateTime.Now.ToShortTimeString();
                            break;
                        }
                    }
                }
            }));
            // An open notice tab whose header is the infotype gets the new notice appended.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (TabItem tab in chat1.Items)
                {
                    if (tab.Header.ToString() == chatlist.infotype)
                    {
                        RecentNotice noticePage = (RecentNotice)((Frame)tab.Content).Content;
                        noticePage.lsbNoticeList.Children.Add(RecentNotice.showNotice(chatlist.send_userid, chatlist.info, chatlist.info_url, chatlist.infotime, noticePage));
                        return;
                    }
                }
            }));
        }

        /// <summary>
        /// Runs BackgroundUpdates on a new BackgroundWorker each time; with no completion handler
        /// attached, completedWorkers is unaffected.
        /// </summary>
        private void RunBackgroundUpdates()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, ea) => BackgroundUpdates();
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Refreshes the stored contacts: teacher groups and teachers first, then students per
        /// class, then parents for those same classes. _DynamicUpdate stays true throughout and is
        /// cleared on success and failure alike.
        /// </summary>
        private void BackgroundUpdates()
        {
            try
            {
                _DynamicUpdate = true;
                TeacherGroupList groups = AccountManage.GetTeacherGroupList();
                // Clears the store with deletedata(6) before refilling it, the same call
                // UpdataFriend makes.
                SQLiteConnect.deletedata(6);
                SQLiteConnect.fillTeacherGroupList(groups);
                for (int i = 0; i < groups.data.Count; i++)
                {
                    if (groups.data[i].isClass == 0 && groups.data[i].school_id.ToString() == UserLogin.schoolid)
                    {
                        TeacherList teachers = AccountManage.GetTeacherList(groups.data[i].group_id.ToString());
                        SQLiteConnect.fillTeacherList(teachers, groups.data[i].group_id.ToString());
                    }
                }

                crl = AccountManage.GetClassRoomList();
                // An empty fetch falls back to UserDefinition.classroomlist.
                if (crl.data.Count == 0)
                {
                    crl = UserDefinition.classroomlist;
                }
                // Indices of the classes whose students were stored. With four classes where index
                // 1 belongs to another school and index 2 lacks permission, classlist starts 0, 3
                // and classNum is 2, so parents load for those two only.
                classlist = new int[crl.data.Count];
                classNum = 0;
                for (int i = 0; i < crl.data.Count; i++)
                {
                    if (crl.data[i].schoolId.ToString() != UserLogin.schoolid)
                        continue;
                    Dictionary<string, string> request = new Dictionary<string, string>();
                    request.Add("classId", crl.data[i].classId.ToString());
                    request.Add("showStudent", "true");
                    StudentList students = AccountManage.GetStudentList(PackReflectionEntity.DictionaryJson(request));
                    if (students.status != 1 && students.message.ToString() == NoPermissionMessage)
                    {
                        UserLogin.expersion = null;
                        continue;
                    }
                    classlist[classNum++] = i;
                    SQLiteConnect.fillClassList(crl, i);
                    SQLiteConnect.fillStudentList(students, crl.data[i].classId.ToString());
                }

                for (int n = 0; n < classNum; n++)
                {
                    int i = classlist[n];
                    if (crl.data[i].classId == 0 || crl.data[i].schoolId.ToString() != UserLogin.schoolid)
                        continue;
                    SmartCampusModel.ParentList parents = AccountManage.GetParentList(crl.data[i].classId.ToString());
                    if (parents.status != 1 && parents.message.ToString() == NoPermissionMessage)
                    {
                        UserLogin.expersion = null;
                        continue;
                    }
                    SQLiteConnect.fillParentList(parents, crl.data[i].classId.ToString());
                }
                _DynamicUpdate = false;
            }
            catch (Exception)
            {
                _DynamicUpdate = false;
            }
        }

        /// <summary>
        /// Updates the profile when the signed-in user's card is among the changed cards; with no
        /// match, null is passed and DisplayMyProfile ignores it.
        /// </summary>
        private void OnUserNameCardChanged(object sender, NIM.User.UserNameCardChangedArgs e)
        {
            if (e != null && e.UserNameCardList != null)
            {
                DemoTrace.WriteLine("用户名片变更:" + e.UserNameCardList.ToString());
                NIM.User.UserNameCard card = e.UserNameCardList.Find(c => c.AccountId == SelfId);
                DisplayMyProfile(card);
            }
        }

        /// <summary>
        /// Keeps the card and, through _actionWrapper, requests its icon URL when the URL is
        /// non-empty and well formed. The check is made on the unescaped URL, the request on the
        /// original one.
        /// </summary>
        private void DisplayMyProfile(NIM.User.UserNameCard card)
        {
            if (card == null)
                return;
            _selfNameCard = card;
            _actionWrapper.InvokeAction(new Action(() =>
            {
                if (!string.IsNullOrEmpty(card.IconUrl))
                {
                    string iconUrl = Uri.UnescapeDataString(card.IconUrl);
                    if (Uri.IsWellFormedUriString(iconUrl, UriKind.RelativeOrAbsolute))
                    {
                        using (System.Net.WebResponse response = System.Net.WebRequest.Create(card.IconUrl).GetResponse())
                        {
                            System.IO.Stream iconStream = response.GetResponseStream();
                        }
                    }
                }
            }));
        }

        private void addcontacts_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tab_contact.SelectedIndex == 0)
            {
                CreateAdvancedTeam createTeam = new CreateAdvancedTeam();
                createTeam.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the active school. The first call always uses index 0, and choosing the school
        /// already shown does nothing. Otherwise the school id and label change, and UpdataFriend
        /// reloads the contact trees.
        /// </summary>
        private void schools_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = schoollist.SelectedIndex;
                if (initialization)
                {
                    index = 0;
                    initialization = false;
                }
                if (App.SchoolRole.data[index].school_name.ToString() == schools1.Text)
                    return;
                UserLogin.schoolid = App.SchoolRole.data[index].school_id.ToString();
                schools1.Text = App.SchoolRole.data[index].school_name;
                // Any index other than selectSchool forces fresh fetches instead of stored data.
                if (index != selectSchool)
                {
                    UserDefinition.UpdataFriend = true;
                }
                ChangeSchool.IsOpen = false;
                UpdataFriend();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Clears the contact trees and the stored data, then takes crl from a fetch or from the
        /// store. It starts the disk-load thread and five workers (teachers, parents, students,
        /// defined groups, goclass), all reporting to bgMeet_RunWorkerCompleteds. Finally, an open
        /// class disk tab is rebuilt with whatever myyun holds at that moment.
        /// </summary>
        private void UpdataFriend()
        {
            TvwOrganization.Items.Clear();
            TvwPAdminClass.Items.Clear();
            TvwSAdminClass.Items.Clear();
            TvwSGoClass.Items.Clear();
            TvwPGoClass.Items.Clear();
            TvwTeachersGroup.Items.Clear();
            TvwPStuGroup.Items.Clear();
            TvwSStuGroup.Items.Clear();
            SQLiteConnect.deletedata(6);
            if (UserDefinition.UpdataFriend)
            {
                crl = AccountManage.GetClassRoomList();
            }
            else
            {
                crl = SQLiteConnect.GetClassList();
            }
            Thread diskThread = new Thread(GetYnuPanWork);
            diskThread.Start();

            BackgroundworkerTeacher = new BackgroundWorker();
            BackgroundworkerTeacher.DoWork += (o, ea) => AddTeacherList();
            // Must be true before AddTeacherList calls ReportProgress; it is set here, before
            // RunWorkerAsync.
            BackgroundworkerTeacher.WorkerReportsProgress = true;
            BackgroundworkerTeacher.RunWorkerCompleted += bgMeet_RunWorkerCompleteds;
            BackgroundworkerTeacher.RunWorkerAsync();

            BackgroundworkerParent = new BackgroundWorker();
            BackgroundworkerParent.DoWork += (o, ea) => AddContactParent();
            BackgroundworkerParent.RunWorkerCompleted += bgMeet_RunWorkerCompleteds;
            BackgroundworkerParent.WorkerReportsProgress = true;
            BackgroundworkerParent.RunWorkerAsync();

            BackgroundworkerStudent = new BackgroundWorker();
            BackgroundworkerStudent.DoWork += (o, ea) => AddContactStu();
            BackgroundworkerStudent.RunWorkerCompleted += bgMeet_RunWorkerCompleteds;
            BackgroundworkerStudent.WorkerReportsProgress = true;
            BackgroundworkerStudent.RunWorkerAsync();

            BackgroundWorker definedGroupWorker = new BackgroundWorker();
            definedGroupWorker.DoWork += (o, ea) => AddDedfinedGroup();
            definedGroupWorker.RunWorkerCompleted += bgMeet_RunWorkerCompleteds;
            definedGroupWorker.RunWorkerAsync();

            BackgroundWorker goClassWorker = new BackgroundWorker();
            goClassWorker.DoWork += (o, ea) => AddGoClassStu();
            goClassWorker.RunWorkerCompleted += bgMeet_RunWorkerCompleteds;
            goClassWorker.RunWorkerAsync();

            foreach (TabItem tab in yunlist.Items)
            {
                if (tab.Header.ToString() == "2")
                {
                    tab.Content = new Frame { Content = new NetDisk(2, "班级", myyun) };
                    return;
                }
            }
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            sh.Content = e.ProgressPercentage.ToString() + "%";
        }

        private void bw_ProgressChangeds(object sender, ProgressChangedEventArgs e)
        {
            shs.Content = e.ProgressPercentage.ToString() + "%";
        }

        private void bw_ProgressChangedp(object sender, ProgressChangedEventArgs e)
        {
            shp.Content = e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// Counts completed contact workers on the UI thread. The first completion, from whichever
        /// worker, closes the first-login windows, shows the main window and ends FirstInstall. The
        /// count also gates the contacts-notice refresh.
        /// </summary>
        private void bgMeet_RunWorkerCompleteds(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                completedWorkers++;
                if (completedWorkers == 1)
                {
                    App.FirstLogin.Close();
                    UserDefinition.FirstLogins.Close();
                    UserDefinition.MainWindow.Show();
                    UserDefinition.FirstInstall = false;
                }
            }));
        }

        /// <summary>
        /// Same as the first-completion path, but without closing App.FirstLogin.
        /// </summary>
        private void OpenMain()
        {
            UserDefinition.FirstLogins.Close();
            UserDefinition.MainWindow.Show();
            UserDefinition.FirstInstall = false;
        }

        /// <summary>
        /// The clicked row's second child is the task title. The first task with that name supplies
        /// remindBody, so with duplicate names the first one opens.
        /// </summary>
        private void lstHistoryAgency_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid row = sender as Grid;
            TextBlock title = (TextBlock)row.Children[1];
            var tasks = UserDefinition.HistoryAgency.data.dataList;
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].taskName == title.Text)
                {
                    Task(tasks[i].remindBody);
                    return;
                }
            }
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DockPanel row = sender as DockPanel;
            // Here the title is the third child of the DockPanel.
            TextBlock title = (TextBlock)row.Children[2];
            var tasks = UserDefinition.AgentToday.data.dataList;
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].taskName == title.Text)
                {
                    Task(tasks[i].remindBody);
                    return;
                }
            }
        }

        /// <summary>
        /// Relies on the ListView order matching dataList; index -1, when the selection is cleared,
        /// is ignored.
        /// </summary>
        private void lstHistoryAgency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView list = sender as ListView;
            if (list.SelectedIndex != -1)
            {
                Task(UserDefinition.HistoryAgency.data.dataList[list.SelectedIndex].remindBody);
            }
        }

        private void lstAgentToday_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView list = sender as ListView;
            if (list.SelectedIndex != -1)
            {
                Task(UserDefinition.AgentToday.data.dataList[list.SelectedIndex].remindBody);
            }
        }

        /// <summary>
        /// Opens a task page through the shell. remind is JSON carrying NoticeType and ApprovalId,
        /// and the URL is built on UserLogin.schoolUrl with the approval id and access token.
        /// Unrecognised types do nothing.
        /// </summary>
        private void Task(string remind)
        {
            remindContent content = PackReflectionEntity.Deserialize<remindContent>(remind);
            string pagePrefix = UserLogin.schoolUrl + "/Web/Skin/Six/Tpl/Default/";
            string pageQuery = "?id=" + content.ApprovalId + "&Token=" + UserLogin.accessToken;
            if (content.NoticeType == "officread")
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pagePrefix + "documentdetail.html" + pageQuery) { UseShellExecute = true });
            }
            else if (content.NoticeType == "officexamine")
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pagePrefix + "approve.html" + pageQuery) { UseShellExecute = true });
            }
            else if (content.NoticeType == "form")
            {
                // Form tasks first call GetSettingShow with the approval id and "0".
                AccountManage.GetSettingShow(content.ApprovalId.ToString(), "0");
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pagePrefix + "formongoingedit.html" + pageQuery) { UseShellExecute = true });
            }
            else if (content.NoticeType == "examine")
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pagePrefix + "ApplyDetail.html" + pageQuery) { UseShellExecute = true });
            }
            else if (content.NoticeType == "officpublic")
            {
                // Public documents start a named executable with the URL as its argument instead
                // of going through the shell.
                System.Diagnostics.Process.Start("iexplore.exe", pagePrefix + "documentFb.html" + pageQuery);
            }
        }

        private void closeSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            contactsearch.Text = "";
            closeSearch.Visibility = Visibility.Hidden;
            svSearchSession.Visibility = Visibility.Hidden;
            tvwSearchSession.Visibility = Visibility.Hidden;
            tab_contact.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens contact info for a search hit, using the prefix AddContactMatches puts in
        /// UserName. For "[家长]X", Substring(1, 1) gives 家 (code 2) and Substring(4) gives X. A role
        /// outside the three leaves info null, so the frame is empty.
        /// </summary>
        private void recentSessionList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ContactsInfo info = null;
            TreeViewItem item = (TreeViewItem)tvwSearchSession.SelectedItem;
            if (item == null)
                return;
            if (item.Header.ToString() == "好友")
                return;

            CustomControl.ChatItem header = (CustomControl.ChatItem)item.Header;
            string role = header.UserName.Substring(1, 1);
            string name = header.UserName.Substring(4, header.UserName.Length - 4);
            string userId = header.UserID.ToString();
            switch (role)
            {
                case "教":
                    info = new ContactsInfo(1, userId, name);
                    break;
                case "家":
                    info = new ContactsInfo(2, userId, name);
                    break;
                case "学":
                    info = new ContactsInfo(3, userId, name);
                    break;
            }
            contacts1.Content = new Frame { Content = info };
        }

        private void ImaSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SearchFriend();
        }

        private void contactsearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchFriend();
            }
        }

        /// <summary>
        /// Empty text does nothing; otherwise CommonInfo.Search runs before the matches are read
        /// from dtteacher, dtparent and dtstudent.
        /// </summary>
        private void SearchFriend()
        {
            if (!string.IsNullOrEmpty(contactsearch.Text))
            {
                List<string> added = new List<string>();
                friend.Items.Clear();
                CommonInfo.Search(contactsearch.Text);
                AddContactMatches(tvwSearchSession, added);
            }
        }

        /// <summary>
        /// Teachers are added first, so a user id found in several tables keeps its teacher entry;
        /// the shared list drops duplicates.
        /// </summary>
        private void AddContactMatches(TreeView target, List<string> added)
        {
            AddContactMatches(target, added, UserDefinition.dtteacher, "[教师]", 5);
            AddContactMatches(target, added, UserDefinition.dtparent, "[家长]", 5);
            AddContactMatches(target, added, UserDefinition.dtstudent, "[学生]", 4);
        }

        /// <summary>
        /// Column 0 is the user id, column 1 the name and imageColumn the picture: 5 for teachers
        /// and parents, 4 for students.
        /// </summary>
        private void AddContactMatches(TreeView target, List<string> added, DataTable table, string prefix, int imageColumn)
        {
            foreach (DataRow row in table.Rows)
            {
                string userId = row[0].ToString();
                if (added.Contains(userId))
                    continue;
                ChatList.SearchList(this, target, prefix + row[1], userId, row[imageColumn].ToString());
                added.Add(userId);
            }
        }

        private void Talking_TextChanged(object sender, TextChangedEventArgs e)
        {
            SvSearchRecent.Visibility = Visibility.Visible;
            SvRecentSession.Visibility = Visibility.Hidden;
        }

        private void CloseSearchRecent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SvSearchRecent.Visibility = Visibility.Hidden;
            SvRecentSession.Visibility = Visibility.Visible;
            search.Text = "";
            if (SvRecentSession.Visibility == Visibility.Visible)
            {
                CloseSearchRecent.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Return searches unless a search is already running; Backspace on empty text shows the
        /// recent sessions again.
        /// </summary>
        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !searchend)
            {
                SearchRecent();
                CloseSearchRecent.Visibility = Visibility.Visible;
            }
            if (e.Key == Key.Back && search.Text == "")
            {
                SvSearchRecent.Visibility = Visibility.Hidden;
                SvRecentSession.Visibility = Visibility.Visible;
            }
        }

        private void ImgSearchRecent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!searchend)
            {
                SearchRecent();
            }
        }

        /// <summary>
        /// Fills TvwSearchRecent with a 好友 (friends) header and the contact matches. It then adds a
        /// 聊天记录 (chat history) header and one entry per peer found in messages containing the text.
        /// searchend is set while it runs.
        /// </summary>
        private void SearchRecent()
        {
            searchend = true;
            if (!string.IsNullOrEmpty(search.Text))
            {
                List<string> added = new List<string>();
                TvwSearchRecent.Items.Clear();
                TreeViewItem friendHeader = new TreeViewItem();
                friendHeader.Header = "好友";
                friendHeader.Foreground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
                TvwSearchRecent.Items.Add(friendHeader);
                CommonInfo.Search(search.Text);
                AddContactMatches(TvwSearchRecent, added);

                TreeViewItem historyHeader = new TreeViewItem();
                historyHeader.Header = "聊天记录";
                historyHeader.Foreground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
                TvwSearchRecent.Items.Add(historyHeader);

                List<string> chatUsers = new List<string>();
                DataTable history = SQLiteConnect.GetSeesionByChatMsg(search.Text);
                foreach (DataRow row in history.Rows)
                {
                    string displayName;
                    // Columns as used here: 2 and 4 hold the two user ids, 3 and 5 their names,
                    // and 8 the picture. The peer is whichever id is not the signed-in user, e.g.
                    // row[4] equal to self gives row[2].
                    string peerId = row[4].ToString() == UserLogin.nameid ? row[2].ToString() : row[4].ToString();
                    if (chatUsers.Contains(peerId))
                        continue;
                    // The peer's name is the stored one if present, else a local lookup; unknown
                    // peers are skipped.
                    if (row[2].ToString() != UserLogin.nameid)
                    {
                        if (string.IsNullOrEmpty(row[3].ToString()))
                        {
                            string[] userInfo = CommonInfo.lookUserInfo(row[2].ToString());
                            if (userInfo == null || userInfo[0] == null)
                                continue;
                            displayName = userInfo[0];
                        }
                        else
                        {
                            displayName = row[3].ToString();
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(row[5].ToString()))
                        {
                            string[] userInfo = CommonInfo.lookUserInfo(row[4].ToString());
                            if (userInfo == null || userInfo[0] == null)
                                continue;
                            displayName = userInfo[0];
                        }
                        else
                        {
                            displayName = row[5].ToString();
                        }
                    }
                    ChatList.SearchList(this, TvwSearchRecent, displayName, peerId, row[8].ToString());
                    chatUsers.Add(peerId);
                }
            }
            searchend = false;
        }

        private void HideRecentSearch()
        {
            SvSearchRecent.Visibility = Visibility.Hidden;
            SvRecentSession.Visibility = Visibility.Visible;
            CloseSearchRecent.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens a chat from a search hit. If missing, it adds a recent-session entry reading 赶快联系吧
        /// and a chat tab, which is not selected. item.Tag must hold the user id: a node without a
        /// Tag, such as a header, throws into the catch, which still hides the search.
        /// </summary>
        private void TvwSearchRecent_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                bool inRecent = false;
                bool inChat = false;
                TreeViewItem item = (TreeViewItem)TvwSearchRecent.SelectedItem;
                string userId = item.Tag.ToString();
                foreach (TreeViewItem sessionItem in recentSessionList.Items)
                {
                    if (((CustomControl.ChatItem)sessionItem.Header).UserID == userId)
                    {
                        inRecent = true;
                    }
                }
                foreach (TabItem tab in chat1.Items)
                {
                    if (tab.Header.ToString() == userId)
                    {
                        inChat = true;
                    }
                }
                string[] userInfo = CommonInfo.lookUserInfo(userId);
                if (!inRecent)
                {
                    Chat contact = new Chat();
                    contact.send_userid = userId;
                    contact.info = "赶快联系吧";
                    contact.infotime = DateTimeConvert.ToTimetag(DateTime.Now);
                    contact.send_name = userInfo[0];
                    contact.headimage = userInfo[1];
                    contact.session_type = "kNIMSessionTypeP2P";
                    List<Chat> contacts = new List<Chat>();
                    contacts.Add(contact);
                    RecentSessionList.ContactListInit(this, contacts, "", "");
                }
                if (!inChat)
                {
                    TabItem tab = new TabItem();
                    Frame frame = new Frame { Content = new WeChat(userId, userInfo[0], NIM.Session.NIMSessionType.kNIMSessionTypeP2P, false) };
                    tab.Header = userId;
                    frame.Margin = new Thickness(-4);
                    tab.Content = frame;
                    chat1.Items.Add(tab);
                }
                HideRecentSearch();
            }
            catch (Exception)
            {
                HideRecentSearch();
            }
        }

        private void ContactSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            closeSearch.Visibility = Visibility.Visible;
            tab_contact.Visibility = Visibility.Hidden;
            svSearchSession.Visibility = Visibility.Visible;
            tvwSearchSession.Visibility = Visibility.Visible;
            SearchRession();
        }

        /// <summary>
        /// Forwarding is attached at most once; a second handler would raise each wheel event
        /// twice.
        /// </summary>
        private void SearchRession()
        {
            if (searchWheelAttached)
                return;
            searchWheelAttached = true;
            ForwardMouseWheel(tvwSearchSession);
        }

        private void imgRefreshHistoryAgency_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _tasks.LoadTaskHistoryAgency();
        }

        private void AllTask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(UserLogin.schoolUrl + "/Web/Skin/Six/Tpl/Default/moreTaskList.html?Token=" + UserLogin.accessToken) { UseShellExecute = true });
        }

        private void imgRefreshAgentToday_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _tasks.LoadTaskAgentToday();
        }

        private void schools1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeSchool.IsOpen = true;
        }

        /// <summary>
        /// Saves the size as "width*height", each dimension rounded by Convert.ToInt64 (969.7
        /// becomes 970), updating the existing Setting row or inserting one. The constructor splits
        /// this format on '*'.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            string size = Convert.ToInt64(Width).ToString() + "*" + Convert.ToInt64(Height);
            string now = DateTime.Now.ToString("s");
            if (SQLiteConnect.IsSetting("select * from Setting where [Name] = '10006'"))
            {
                SQLiteConnect.UpdateSetting("UPDATE Setting set [Type]='" + size + "' , [UpdateDate] = '" + now + "' where [Name]='10006'");
            }
            else
            {
                SQLiteConnect.UpdateSetting("INSERT INTO Setting ([Name] ,[Type] ,[Describe] ,[UpdateDate] )  VALUES('10006','" + size + "','窗体大小','" + now + "')");
            }
        }

        /// <summary>
        /// Starts the tray blink and plays the message sound when UserDefinition.msgPlay is on.
        /// </summary>
        private void Notify_NewMessage_Icon()
        {
            UserDefinition.timer_Notify.Start();
            if (UserDefinition.msgPlay)
            {
                msgPlay.Play();
            }
        }

        /// <summary>
        /// Each one-second tick sets MessageNotify and swaps the tray icon between news.ico and
        /// Shortcut.ico, so the icon blinks in one-second steps.
        /// </summary>
        private static void timer_Notify_Elapsed(object sender, EventArgs e)
        {
            UserDefinition.MessageNotify = true;
            string iconFile = iconFlag ? "\\Icon\\news.ico" : "\\Icon\\Shortcut.ico";
            notify_newMsg_Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + iconFile, new System.Drawing.Size(16, 16));
            UserDefinition.notifyIcon.Icon = notify_newMsg_Icon;
            iconFlag = !iconFlag;
        }

        /// <summary>
        /// Spins trans endlessly, one full turn every three seconds.
        /// </summary>
        public void RotateTransferIcon()
        {
            RotateTransform rotate = new RotateTransform();
            trans.RenderTransform = rotate;
            DoubleAnimation animation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(3)));
            animation.RepeatBehavior = RepeatBehavior.Forever;
            rotate.BeginAnimation(RotateTransform.AngleProperty, animation);
        }
    }
}
