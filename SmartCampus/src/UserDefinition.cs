/*
 * Process-wide static state shared by the windows: the main window and the open chat page, cached
 * contact, team and session tables, settings flags, to-do results, and the tray icon and timers.
 * Most fields start null or false and are filled by other code. Some readers, such as
 * CreateAdvancedTeam, load a table only while it is still null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Threading;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 全局状态
    /// </summary>
    public static class UserDefinition
    {
        public static MainWin MainWindow;
        /// <summary>
        /// Nothing is stored here; each read returns App.FirstLogin.
        /// </summary>
        public static Login FirstLogins { get { return App.FirstLogin; } }
        public static ContactsInfo contactsinfo;
        public static NetDisk DiskFile;
        public static SendFileList sendFileList;
        /// <summary>
        /// 当前打开的聊天页
        /// </summary>
        public static WeChat WinTalk;

        /// <summary>
        /// Starts as an empty list, whereas the DataTable fields start null.
        /// </summary>
        public static List<Chat> chatcontact = new List<Chat>();
        public static DataTable ressioner;
        public static DataTable AllTeam;
        public static DataTable dtSession;
        public static DataTable Alldtstudent;
        public static DataTable Allteacher;
        public static DataTable Alldtparent;
        public static DataTable dtteacher;
        public static DataTable dtparent;
        public static DataTable dtstudent;
        public static DataTable dtUpLoad;
        public static ClassRoomList classroomlist;

        public static bool FirstInstall;
        public static bool UpdataFriend;
        public static bool Logout;
        public static bool MessageNotify;
        public static bool MainWindowState;
        public static string CurrentNumber;
        /// <summary>
        /// Set once from the application base directory when the class is first used.
        /// </summary>
        public static string AppDirectory = AppDomain.CurrentDomain.BaseDirectory;

        #region 设置
        public static string FilePath;
        public static bool msgPlay;
        public static bool AutoUpdata;
        public static bool AutoStart;
        public static bool SendShort;
        public static string MainWindowSize;
        #endregion

        /// <summary>
        /// 自定义消息类型：文件已接收
        /// </summary>
        public const int TYPE_DownLoad = 1000000005;

        public static TaskModel AgentToday;
        public static TaskModel HistoryAgency;
        public static int TodayAgency = -1;

        #region 托盘与定时器（Application_Init.Initial 创建）
        public static DispatcherTimer timer_Notify;
        public static DispatcherTimer timer_First;
        public static System.Windows.Forms.NotifyIcon notifyIcon;
        public static System.Drawing.Icon Icon_Login;
        #endregion
    }
}
