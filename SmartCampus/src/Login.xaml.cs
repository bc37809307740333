/*
 * Drives the login window: it restores the last saved account, checks the local connection,
 * fetches the private school list and checks the server version, retrying the fetch on a
 * background worker every 500 ms while it fails. The login button is a state machine keyed on its
 * own caption, moving through password login, reset-code check and new-password confirmation,
 * while sign records which panel is shown. Login results go into UserLogin and App statics.
 * Initializate builds paths from UserLogin.nameid and headerurl, so those must be set first. Work
 * on the worker thread reaches controls only through Dispatcher.Invoke.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using NIM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartCampusBLL;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime.ExceptionServices;
using SmartCampusNimSDK;

namespace SmartCampus
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Last school list response, written by GetSchool and UpdateSchool. InitSchoolPrivateid
        /// and the school picker read it, and the picker's list positions match the indexes of its
        /// data.
        /// </summary>
        private PrivateSchool _privatSchool = null;

        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Frees the GDI bitmap handle that ToBitmapSource gets from GetHbitmap.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Worker that runs UpdateSchool. A new one is created each time a retry starts.
        /// btnLogin_Click reads its CancellationPending whenever networking is false.
        /// </summary>
        private BackgroundWorker thread = null;
        /// <summary>
        /// False while the local connection is down, which makes btnLogin_Click stop early. Only a
        /// successful fetch in UpdateSchool sets it back to true.
        /// </summary>
        bool networking = true;
        /// <summary>
        /// True when upSoftinfo found a newer server version, which suppresses auto-login.
        /// </summary>
        bool isupdate = false; 

        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                bool issuccess = false;
                // The handler is attached before InitLoginAccount runs, so it also fires when the
                // saved name is restored; see InitLoginAccount for why that order is harmless.
                txtUserID.TextChanged += new TextChangedEventHandler(txtUserID_TextChanged);
                     
                InitLoginAccount();

                // Online: fetch on the UI thread, then auto-login only if the box is ticked,
                // App.AutoLogin is set, no newer version was found and the fetch succeeded.
                if (NetworkingStatus.LocalConnectionStatus())
                {
                    issuccess = GetSchool();

                    if (chkAutoLogin.IsChecked == true && App.AutoLogin && !isupdate&&issuccess)
                    {
                        btnLogin_Click(sender, e);
                    }
                }
                else
                {
                    // Offline: login is blocked and UpdateSchool polls in the background until the
                    // list arrives.
                    networking = false;

                    UserCue.Text = "网络异常!";
                    UserCue.Visibility = Visibility.Visible;

                    thread = new BackgroundWorker();           
                    thread.DoWork += (o, ea) =>
                    {
                        UpdateSchool();
                    };
                    thread.WorkerReportsProgress = true;
                    thread.RunWorkerAsync();
                }
            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Returns true only for a non-null response with status 1, after choosing the saved school
        /// and running the version check. A null response, any other status, or an exception starts
        /// a retry worker, shows the network error text and returns false.
        /// </summary>
        private bool GetSchool()
        {
            try
            {
                _privatSchool = AccountManage.GetSchoolPrivate();

                if (_privatSchool != null && _privatSchool.status == 1)
                {
                    InitSchoolPrivateid();
                    // May open a modal update dialog and close this window before returning.
                    isupdate = upSoftinfo();
                    return true;
                }
                else
                {
                    // No list yet: keep asking in the background, as after an error.
                    thread = new BackgroundWorker();
                    thread.DoWork += (o, ea) => UpdateSchool();
                    thread.RunWorkerAsync();
                    UserCue.Text = "网络异常!";
                    UserCue.Visibility = Visibility.Visible;
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                thread = new BackgroundWorker();
                thread.DoWork += (o, ea) => UpdateSchool();
                thread.RunWorkerAsync();
                UserCue.Text = "网络异常!";
                UserCue.Visibility = Visibility.Visible;
                return false;
            }
        }

        private void Bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
     
        /// <summary>
        /// Runs on the worker thread and loops until a school list with status 1 arrives; that
        /// return is the only way out. Each pass either animates the waiting text (offline) or
        /// tries a fetch (online). Exceptions are swallowed and the loop sleeps 500 ms before
        /// trying again.
        /// </summary>
        private void UpdateSchool()
        {           
            while (true)
            {
                try
                {
                    if (!NetworkingStatus.LocalConnectionStatus())
                    {
                        networking = false;
                        // Each offline pass moves the caption one step through a cycle of four
                        // states: no dots, one dot, two dots, three dots, then back to no dots.
                        // Empty text jumps to one dot in the same pass, because the first if sets
                        // the no-dot text and the next if advances it. Any other text, such as the
                        // network error message, falls to the else branch and restarts at no dots.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            UserCue.Visibility = Visibility.Visible;
                            border1.Visibility = Visibility.Visible;

                            if (UserCue.Text == "")
                            {
                                UserCue.Text = "获取学校列表中   ";
                            }
                            if (UserCue.Text == "获取学校列表中   ")
                            {
                                UserCue.Text = "获取学校列表中.  ";

                            }
                            else if (UserCue.Text == "获取学校列表中.  ")
                            {
                                UserCue.Text = "获取学校列表中.. ";
                            }
                            else if (UserCue.Text == "获取学校列表中.. ")
                            {
                                UserCue.Text = "获取学校列表中...";
                            }
                            else
                            {
                                UserCue.Text = "获取学校列表中   ";
                            }
                        }));

                    }
                    else
                    {
                        _privatSchool = AccountManage.GetSchoolPrivate();

                        if (_privatSchool != null && _privatSchool.status == 1)
                        {
                            // InitSchoolPrivateid marshals its own work to the UI thread, so
                            // calling it here from the worker is fine.
                            InitSchoolPrivateid();
                            isupdate = upSoftinfo();
                            

                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                UserCue.Text = "获取学校列表完成";
                            }));
                            // Set only after a good list is in place, so login stays blocked until
                            // then.
                            networking = true;
                            return;
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                UserCue.Text = "网络异常!";
                                UserCue.Visibility = Visibility.Visible;
                            }));
                        }
                    }
                }
                catch (System.Exception ex)
                {
                }
                Thread.Sleep(500);
            }
        }
        #region 页面操作

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void MiniBtn_Click(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// With the forgot-password panel open (sign 1), the close button returns to the password
        /// login layout; otherwise it shuts the application down.
        /// </summary>
        private void CloseBtn_Click(object sender, MouseButtonEventArgs e)
        {
            if (sign == 1)
            {
                sign = 0;
                lblselectCode.Visibility = Visibility.Visible;
                lblselectPwd.Visibility = Visibility.Visible;
                lblselectForgetPwd.Visibility = Visibility.Collapsed;

                txtPWD.Visibility = Visibility.Visible;
                txtCode.Visibility = Visibility.Collapsed;
                btnGetCode.Visibility = Visibility.Collapsed;
                chkAutoLogin.Visibility = Visibility.Visible;
                lblforgetPass.Visibility = Visibility.Visible;

                BerSetPwd.Visibility = Visibility.Collapsed;
                Berpwdlogin.Visibility = Visibility.Visible;

                btnLogin.Content = "登 录";
                btnLogin.IsEnabled = true;
            }
            else
                Application.Current.Shutdown();
        }

        /// <summary>
        /// sign 2 is the password panel. Returning early avoids redoing the layout when that panel
        /// is already shown.
        /// </summary>
        private void selectPwd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sign == 2) return;
            sign = 2;

            lblselectPwd.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
            lblselectCode.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));

            lblforgetPass.Visibility = Visibility.Visible;
            Berpwdlogin.Visibility = Visibility.Visible;
            BerCodePwd.Visibility = Visibility.Collapsed;
            BerSetPwd.Visibility = Visibility.Collapsed;

            CodeShow.Visibility = Visibility.Collapsed;
            btnLogin.Visibility = Visibility.Visible;
            txtUserID.Visibility = Visibility.Visible;
            txtPWD.Visibility = Visibility.Visible;
            chkAutoLogin.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// sign 3 is the QR code panel. The image is regenerated each time the panel is entered.
        /// </summary>
        private void selectCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sign == 3) return;

            sign = 3;

            lblselectCode.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));
            lblselectPwd.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));

            lblforgetPass.Visibility = Visibility.Collapsed;
            Berpwdlogin.Visibility = Visibility.Collapsed;
            BerCodePwd.Visibility = Visibility.Visible;
            BerSetPwd.Visibility = Visibility.Collapsed;

            CodeShow.Visibility = Visibility.Visible;
            btnLogin.Visibility = Visibility.Collapsed;
            txtUserID.Visibility = Visibility.Collapsed;
            txtPWD.Visibility = Visibility.Collapsed;
            chkAutoLogin.Visibility = Visibility.Collapsed;

            QRcode();
        }

        /// <summary>
        /// The caption "下 一 步" set here is what btnLogin_Click checks to run the code-check step.
        /// The button stays disabled until btnGetCode_Click gets a successful code request.
        /// </summary>
        private void forgetPass_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            sign = 1;
            lblselectForgetPwd.Foreground = new SolidColorBrush(Color.FromRgb(70, 130, 230));

            lblselectCode.Visibility = Visibility.Collapsed;
            lblselectPwd.Visibility = Visibility.Collapsed;
            lblselectForgetPwd.Visibility = Visibility.Visible;

            Berpwdlogin.Visibility = Visibility.Collapsed;
            BerCodePwd.Visibility = Visibility.Collapsed;
            BerSetPwd.Visibility = Visibility.Visible;

            txtPWD.Visibility = Visibility.Collapsed;
            txtCode.Visibility = Visibility.Visible;
            btnGetCode.Visibility = Visibility.Visible;
            lblforgetPass.Visibility = Visibility.Collapsed;
            chkAutoLogin.Visibility = Visibility.Collapsed;
            btnLogin.Content = "下 一 步";
            btnLogin.IsEnabled = false;
        }
        #endregion

        /// <summary>
        /// Enter behaves exactly like the button, so it follows whichever caption state is current.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnLogin_Click(sender, e);
            }
        }

        /// <summary>
        /// The button's caption selects the step: "登 录" logs in, "下 一 步" checks the reset code, and
        /// "确 认" sets the new password. Each branch changes the caption to move to the next step.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // thread was created wherever networking became false, both in Login_Loaded and inside
            // the worker itself.
            if (networking == false && thread.CancellationPending == false)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UserCue.Text = "网络异常!";
                    UserCue.Visibility = Visibility.Visible;
                }));
                return;
            }

            App.FirstLogin = this;       
            // A token left over from an earlier attempt is cleared before any new request.
            UserLogin.accessToken = null;
            if (btnLogin.Content.ToString()== "登 录")
            {
                btnLogin.Content = "登录中";
                firshow.Visibility =Visibility.Visible;
                UserLogin.UserName = txtUserID.Text;
                UserLogin.passWord = txtPWD.Password;

                // If ClassInfo.Validate.LandVal rejects the input, the spinner is hidden and the
                // caption is restored with no request sent.
                if (ClassInfo.Validate.LandVal(this))                 
                {
                    this.UserCue.Visibility = Visibility.Visible;
                    // This is already on the UI thread, so Invoke runs the block synchronously and
                    // the window blocks while the request runs.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Builds a form-encoded password grant. EscapeDataString keeps reserved
                        // characters from splitting fields: a password "a&b=c" is sent as
                        // "a%26b%3Dc".
                        string grant_type = "grant_type=" + "password" + "&username=" + Uri.EscapeDataString(txtUserID.Text) + "&password=" + Uri.EscapeDataString(txtPWD.Password);
                        // "1" means success. Any other string is treated as an error message and
                        // shown to the user.
                        string resultmessage = AccountManage.Login(grant_type);

                        if (resultmessage != "1")
                        {
                            btnLogin.Content = "登 录";
                            this.border1.Visibility = Visibility.Visible;
                            this.UserCue.Text = resultmessage;                       
                            firshow.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // On success the caption stays "登录中". The step fetches current user
                            // info, logs into NIM with UserLogin.nameid, loads the school role,
                            // then shows the loading animation.
                            App.currentinfo = AccountManage.GetCurrentInfo();
                            LoginNim.NimLogin(UserLogin.nameid);
                            App.SchoolRole = AccountManage.GetCurrentSchoolRole();

                            GridGif.Visibility = Visibility.Visible;
                        }
                    }));
                }
                else
                {
                    firshow.Visibility =Visibility.Collapsed;
                    btnLogin.Content = "登 录";
                }
            }
            else if (btnLogin.Content.ToString() == "下 一 步")
            {
                // The first reset step sends the code with an empty new password. "0" means the
                // code was rejected. Any other result moves on to the new-password step.
                string resultmessage = AccountManage.SetReSetpass(txtCode.Text, txtUserID.Text, "");
                if (resultmessage == "0")
                {
                    btnLogin.IsEnabled = false;
                    this.UserCue.Visibility = Visibility.Visible;
                    this.UserCue.Text = "验证码不正确";
                }
                else
                {
                    this.UserCue.Text = "请输入两次新密码";
                    this.UserCue.Visibility = Visibility.Visible;
                    txtCode.Visibility = Visibility.Collapsed;
                    // txtPWD is reused as the confirmation box beside newPWD, so it is cleared and
                    // given a new placeholder tag.
                    txtPWD.Visibility = Visibility.Visible;
                    btnGetCode.Visibility = Visibility.Collapsed;
                    newPWD.Visibility = Visibility.Visible;
                    txtUserID.Visibility = Visibility.Collapsed;
                    txtPWD.Password = "";
                    txtPWD.Tag = "请确认新密码";
                    btnLogin.Content = "确 认";
                }
            }
            else if (btnLogin.Content.ToString() == "确 认")//点击确认按钮
            {
                // Both boxes must be non-empty and equal. The values are trimmed only when sent,
                // so "abc " and "abc" count as different here.
                if (!string.IsNullOrEmpty(newPWD.Password) && !string.IsNullOrEmpty(txtPWD.Password) && newPWD.Password == txtPWD.Password)
                {
                    string resultmessage = AccountManage.SetReSetpass(txtCode.Text, txtUserID.Text.Trim(), newPWD.Password.Trim());
                    // "1" means the reset succeeded. The layout returns to password login with
                    // sign 0, as in CloseBtn_Click.
                    if (resultmessage == "1")//修改密码成功
                    {
                        newPWD.Visibility = Visibility.Collapsed;
                        btnLogin.Content = "登 录";
                        txtPWD.Visibility = Visibility.Collapsed;
                        txtUserID.Visibility = Visibility.Visible;
                        sign = 0;
                        lblselectCode.Visibility = Visibility.Visible;
                        lblselectPwd.Visibility = Visibility.Visible;
                        lblselectForgetPwd.Visibility = Visibility.Collapsed;

                        txtPWD.Visibility = Visibility.Visible;
                        txtCode.Visibility = Visibility.Collapsed;
                        btnGetCode.Visibility = Visibility.Collapsed;
                        chkAutoLogin.Visibility = Visibility.Visible;
                        lblforgetPass.Visibility = Visibility.Visible;
                        btnLogin.IsEnabled = true;
                    }
                    else
                    {
                        this.UserCue.Visibility = Visibility.Visible;
                        this.UserCue.Text = "验证码不正确";
                    }
                }
                else
                {
                    // When both boxes are empty they compare equal, so no message is shown.
                    if (newPWD.Password != txtPWD.Password)
                    {
                        this.UserCue.Visibility = Visibility.Visible;
                        this.UserCue.Text = "两次新密码不同";
                    }
                }
            }
        }

        /// <summary>
        /// 保存登陆账号记录
        /// </summary>
        public void SaveLoginAccount()
        {
            try
            {
                // A new Config is built each time, so all four fields are always written together.
                // The index field stores the auto-login box as 1 (checked) or 0. Any failure is
                // shown in a message box rather than thrown.
                _accounts = new SmartCampusModel.Config();
                _accounts.Name = txtUserID.Text;
                _accounts.Password = txtPWD.Password.ToString();
                _accounts.SchoolPrivate = SchoolPrivateid;
                _accounts.index = (chkAutoLogin.IsChecked == true) ? 1 : 0;
                AccounConfig.SaveLoginAccounts(_accounts);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Looks up the school whose id equals SchoolPrivateid and copies its id, name, API URL and
        /// state into UserLogin and the school label. If no id matches, the label and UserLogin
        /// keep their previous values.
        /// </summary>
        private void InitSchoolPrivateid()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (_privatSchool != null && _privatSchool.data.Count != 0)
                {
                    for (int i = 0; i < _privatSchool.data.Count; i++)
                    {
                        if (_privatSchool.data[i].id == SchoolPrivateid)
                        {
                            UserLogin.schoolid = _privatSchool.data[i].id.ToString();
                            UserLogin.schoolName = _privatSchool.data[i].school_name;
                            UserLogin.schoolUrl = _privatSchool.data[i].apiUrl;
                            UserLogin.schoolState = _privatSchool.data[i].state.ToString();
                            txtSchoolName.Text = _privatSchool.data[i].school_name + "▼";
                            SchoolPrivateid = _privatSchool.data[i].id;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Panel state: 0 initial, 1 forgot password, 2 password login, 3 QR code.
        /// </summary>
        int sign = 0;
        /// <summary>
        /// Defaults to 1 until it is restored from the saved account or picked in the school list.
        /// </summary>
        int SchoolPrivateid=1;

        private void InitLoginAccount()
        {
            // If there is no saved account, the controls keep their XAML defaults and
            // SchoolPrivateid stays 1.
            _accounts = AccounConfig.GetAccountList();
            if (_accounts != null)
            {
                SchoolPrivateid = _accounts.SchoolPrivate;
                // The name is set before the password because setting Text fires
                // txtUserID_TextChanged, which clears the password box. Swapping these two lines
                // would wipe the restored password.
                txtUserID.Text = _accounts.Name;
                txtPWD.Password = _accounts.Password;
                // Only an index of 1 ticks the auto-login box.
                chkAutoLogin.IsChecked = _accounts.index == 1 ? true : false;
            }
        }

        /// <summary>
        /// 加载控制显示
        /// </summary>
        public void Initializate()
        {
            try
            {
                // Each user's folder is named by the MD5 of nameid, so it is the same path on
                // every login.
                String savepath = SQLiteConnect.savepath + "\\" + EncrytAnddecryt.MD5Encrypt(UserLogin.nameid);
                string userdatebase = SQLiteConnect.RootPath + SQLiteConnect.SqlLite.userbase + ".yc";
                string sfile = SQLiteConnect.RootPath + SQLiteConnect.SqlLite.sfile + ".yc";
                // The avatar file name is the text after the last "/". For "img/u/7.png" that
                // gives "7.png". With no slash, LastIndexOf returns -1, +1 gives 0, and the whole
                // string is kept.
                string headername = UserLogin.headerurl.Substring(UserLogin.headerurl.LastIndexOf("/") + 1);

                // It counts as a first run when either .yc file is missing. The database is
                // created, flags for a full load are set, the class list comes from the server and
                // self-start is enabled.
                if (!File.Exists(sfile) || !File.Exists(userdatebase))
                {
                    this.line.Text = "首次加载请耐心等候。。。";

                    // File.Exists is false for a directory path, so these checks always pass and
                    // CreateDirectory runs. CreateDirectory leaves an existing folder untouched.
                    if (!File.Exists(SQLiteConnect.savepath))
                    {
                        Directory.CreateDirectory(SQLiteConnect.savepath);
                    }
                    if (!File.Exists(savepath))
                    {
                        Directory.CreateDirectory(savepath);
                        Directory.CreateDirectory(SQLiteConnect.RootPath + "image");
                    }
                    UserDefinition.FirstInstall = true;
                    UserDefinition.UpdataFriend = true;
                    SQLiteConnect.SQLite();

                    if (UserLogin.headerurl != "")
                    {
                        AccountManage.GetHeadImage(UserLogin.headerurl, headername, EncrytAnddecryt.MD5Encrypt(UserLogin.nameid));
                    }

                    UserDefinition.classroomlist = AccountManage.GetClassRoomList();
                    CommonInfo.SetSelfStarting(true);
                }
                else
                {
                    // The database must be opened, and its schema upgraded by updatainfo, before
                    // any of the reads below.
                    SQLiteConnect.SQLite();

                    updatainfo();

                    UserDefinition.classroomlist = SQLiteConnect.GetClassList();
                    // The arguments 0, 1 and 2 fill the student, teacher and parent tables named
                    // on the left.
                    UserDefinition.Alldtstudent = SQLiteConnect.GetAlldata(0);
                    UserDefinition.Allteacher = SQLiteConnect.GetAlldata(1);
                    UserDefinition.Alldtparent = SQLiteConnect.GetAlldata(2);

                    if (UserLogin.headerurl != "")
                    {
                        // The avatar is downloaded only when no file by that name is in the user
                        // folder yet.
                        if (!File.Exists(savepath + "\\" + headername))
                        {                           
                            AccountManage.GetHeadImage(UserLogin.headerurl, headername, EncrytAnddecryt.MD5Encrypt(UserLogin.nameid));
                        }
                    }
                }

                // Each settings row has its key in column 1 and its value in column 2. For the
                // flag keys, only the value "1" means true. Unknown keys are ignored, and if a key
                // appears twice, the later row wins.
                DataTable dts = SQLiteConnect.GetSetting();
                {
                    for (int i = 0; i < dts.Rows.Count; i++)
                    {
                        if (dts.Rows[i][1].ToString() == "10001")
                        {
                            UserDefinition.FilePath = dts.Rows[i][2].ToString();
                        }
                        else if (dts.Rows[i][1].ToString() == "10002")
                        {
                            UserDefinition.msgPlay = dts.Rows[i][2].ToString() == "1" ? true : false;
                        }
                        else if (dts.Rows[i][1].ToString() == "10003")
                        {
                            UserDefinition.AutoUpdata = dts.Rows[i][2].ToString() == "1" ? true : false;
                        }
                        else if (dts.Rows[i][1].ToString() == "10004")
                        {
                            UserDefinition.AutoStart = dts.Rows[i][2].ToString() == "1" ? true : false;
                        }
                        else if (dts.Rows[i][1].ToString() == "10005")
                        {
                            UserDefinition.SendShort = dts.Rows[i][2].ToString() == "1" ? true : false;
                        }
                        else if (dts.Rows[i][1].ToString() == "10006")
                        {
                            UserDefinition.MainWindowSize = dts.Rows[i][2].ToString();
                        }
                    }
                }
                UserDefinition.UpdataFriend = true;
                // A fresh session table is built on every call. Num is Int16, and the other four
                // columns are strings.
                UserDefinition.dtSession = new System.Data.DataTable();
                UserDefinition.dtSession.Columns.Add("NameId", System.Type.GetType("System.String"));
                UserDefinition.dtSession.Columns.Add("Name", System.Type.GetType("System.String"));
                UserDefinition.dtSession.Columns.Add("Num", System.Type.GetType("System.Int16"));
                UserDefinition.dtSession.Columns.Add("Type", System.Type.GetType("System.String"));
                UserDefinition.dtSession.Columns.Add("Face", System.Type.GetType("System.String"));
                CommonInfo.SetBrowser();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Hovering either input hides the error border.
        /// </summary>
        private void UserID_MouseEnter(object sender, MouseEventArgs e)
        {
            this.border1.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void PWD_MouseEnter(object sender, MouseEventArgs e)
        {
            this.border1.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Acts only when the caption is exactly " 验证码", with its leading space. Clicks during the
        /// countdown, when the caption shows seconds, do nothing. An empty user id also does
        /// nothing.
        /// </summary>
        private void btnGetCode_Click(object sender, RoutedEventArgs e)
        {
            if (btnGetCode.Content.ToString() == " 验证码" && !string.IsNullOrEmpty(txtUserID.Text))
            {
                //获取验证码   
                string resultmessage = AccountManage.ChangePhoneCaptcha(txtUserID.Text);
                if (resultmessage == "1")
                {
                    // Success enables the next step and starts a countdown of one tick per second.
                    this.btnLogin.IsEnabled = true;
                    CodeTime.Interval = new TimeSpan(0, 0, 1);
                    // The handler is added here and removed when the countdown ends, so only one
                    // subscription is attached at a time.
                    CodeTime.Tick += new EventHandler(dispatcherTimer_Tick);
                    CodeTime.Start();
                }
                else
                {
                    this.border1.Visibility = System.Windows.Visibility.Visible;
                    btnLogin.IsEnabled = false;
                    this.UserCue.Text = resultmessage;
                }
            }
        }

        DispatcherTimer CodeTime = new DispatcherTimer();
        int _getcodetime = 60;
        /// <summary>
        /// Shows the current count, then decrements it. The first tick shows "60s" and the 61st
        /// tick shows "0s", then stops the timer, restores the caption and resets the count to 60.
        /// The button is locked for about 61 seconds.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            btnGetCode.Content = "   (" + _getcodetime.ToString() + "s)";
            if (_getcodetime == 0)
            {
                CodeTime.Stop();
                CodeTime.Tick -= dispatcherTimer_Tick;
                btnGetCode.Content = " 验证码";
                _getcodetime = 60;
                return;
            }
            _getcodetime--;
        }
        ListBox lstschoolList = null;

        /// <summary>
        /// Each click builds a new overlay grid holding a list of school names. Items are added in
        /// the same order as _privatSchool.data, so SelectedIndex indexes straight into that data.
        /// </summary>
        private void schoolName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ScrollViewer SchoolListScroll = new ScrollViewer();
            SchoolListScroll.Style = (Style)FindResource("melrero_scrollviewer");

            lstschoolList = new ListBox();

            lstschoolList.Margin = new Thickness(0, 150, 0, 0);
            lstschoolList.SelectionChanged += new SelectionChangedEventHandler(lstschoolList_SelectionChanged);
            lstschoolList.Style = (Style)FindResource("PrivateSchool");

            if (_privatSchool != null && _privatSchool.data.Count != 0)
            {
                for (int i = 0; i < _privatSchool.data.Count; i++)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = _privatSchool.data[i].school_name;
                    item.Style = (Style)FindResource("NoticeContainerStyle");
                    lstschoolList.Items.Add(item);
                }
            }

            Grid gridmain = new Grid();
            // A fully transparent brush, unlike no background, still takes hit tests, so clicks
            // anywhere outside the list reach the close handler.
            gridmain.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            gridmain.MouseLeftButtonDown += closeSchoolList_MouseLeftButtonDown;
            // Spans two rows so the overlay covers the window area.
            Grid.SetRowSpan(gridmain, 2);
            grid1.Children.Add(gridmain);
            gridmain.Children.Add(lstschoolList);

            lstschoolList.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the chosen school's name, URL and id, then removes the whole overlay.
        /// UserLogin.schoolid and schoolState keep the values set by InitSchoolPrivateid.
        /// </summary>
        private void lstschoolList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox obj_selectedListBox = sender as ListBox;
            txtSchoolName.Text = _privatSchool.data[obj_selectedListBox.SelectedIndex].school_name + "▼";
            UserLogin.schoolUrl = _privatSchool.data[obj_selectedListBox.SelectedIndex].apiUrl;
            UserLogin.schoolName = _privatSchool.data[obj_selectedListBox.SelectedIndex].school_name;
            SchoolPrivateid = _privatSchool.data[obj_selectedListBox.SelectedIndex].id;
            Grid grid = (obj_selectedListBox.Parent as Grid);
            grid1.Children.Remove(grid);
        }

        /// <summary>
        /// A click on the overlay closes the picker without changing the selected school.
        /// </summary>
        private void closeSchoolList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            grid1.Children.Remove(grid);
        }

        /// <summary>
        /// 更新版本验证
        /// </summary>
        /// <returns></returns>
        public bool upSoftinfo()
        {
            // Compares the server's verNo as an integer with the fixed value "109". For example,
            // "110" is larger and opens the update dialog. A version with dots, such as "1.1.0",
            // fails Convert.ToInt32 and the method returns false.
            try
            {
                AppVersion appVersion = AccountManage.AppVersion();
                SoftVersion obj = new SoftVersion();
                string temValue = "109";
                string Serverversion = appVersion.data.verNo;

                if (Convert.ToInt32(Serverversion )> Convert.ToInt32(temValue))
                {
                    Updata _updata = new Updata(appVersion.data.content);
                    _updata.ShowDialog();
                    // The window is closed unless the dialog was cancelled. Either way the method
                    // returns true, so auto-login is skipped.
                    if (!_updata.Cancel)
                    {
                        this.Close();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the stored config version (row 0, column 1, dots removed) with "109". For
        /// example, stored "1.0.8" becomes 108, and UpSqliteData(109, 109) runs. A stored value
        /// above 109 shows a message and exits. Equal values do nothing.
        /// </summary>
        public void updatainfo()
        {
            try
            {
                SoftVersion obj = new SoftVersion();
                string temValue = "109";
                temValue = temValue.Replace(".", "");
                string servervalue = "";
                DataTable dt = SQLiteConnect.GetConfig();
                // With an empty config table, the table is seeded and the version comparison is
                // skipped.
                if (dt.Rows.Count == 0)
                {
                    SQLiteConnect.InitConfig();
                    return;
                }
                servervalue = dt.Rows[0][1].ToString();
                servervalue = servervalue.Replace(".", "");
                if (Convert.ToInt32(temValue) > Convert.ToInt32(servervalue))
                {
                    SQLiteConnect.UpSqliteData(Convert.ToInt32(servervalue) + 1, Convert.ToInt32(temValue));
                }
                else if (Convert.ToInt32(temValue) < Convert.ToInt32(servervalue))
                {
                    MessageBox.Show("该系统不支持降低版本，请下载最新版本使用，谢谢合作。");
                    System.Environment.Exit(0);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a version string that is not a number, ends the process.
                System.Environment.Exit(0);
            }
        }

        private void txtUserID_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Changing the user id clears the password, so a restored password is never kept for a
            // different account.
            this.txtPWD.Password = "";
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window is clipped to its new size with zero corner radius, so nothing is drawn
            // outside its bounds.
            Rect rect = new Rect(e.NewSize);         
            RectangleGeometry rectGeometry = new RectangleGeometry(rect, 0, 0);
            ((Window)sender).Clip = rectGeometry;
        }

        /// <summary>
        /// Sets up the encoder with alphanumeric mode, scale 4, version 7 and error correction
        /// level M. encodeType is fixed, so only the alphanumeric branch runs. It then draws the
        /// fixed text into PImgCode, and an encoding failure is reported in a message box.
        /// </summary>
        private void QRcode()
        {
            ThoughtWorks.QRCode.Codec.QRCodeEncoder qRCodeEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
            string encodeType =  "AlphaNumeric";
            if (encodeType == "Byte")
            {
                qRCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
            }
            else if (encodeType == "AlphaNumeric")
            {
                qRCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.ALPHA_NUMERIC;
            }
            else if (encodeType == "Numeric")
            {
                qRCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.NUMERIC;
            }

            try
            {
                qRCodeEncoder.QRCodeScale = 4;
            }
            catch (Exception ex)
            {
                MessageBox.Show("请选择");
                return;
            }
            try
            {
                qRCodeEncoder.QRCodeVersion = 7;
            }
            catch (Exception ex)
            {
                MessageBox.Show("选择版本号!");
            }

            qRCodeEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;

            string encodeData = "qyctest552";
            Image image;

            try
            {
                image = PImgCode;
                image.Source = ToBitmapSource(qRCodeEncoder.Encode(encodeData));
            }
            catch (Exception ex)
            {
                MessageBox.Show("输入内容过长，请选择大于当前版本号的版本");
            }
        }

        /// <summary>
        /// GetHbitmap creates a GDI handle. CreateBitmapSourceFromHBitmap copies its pixels into a
        /// WPF bitmap, so the handle can be freed with DeleteObject before the result is returned.
        /// </summary>
        public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr ptr = bitmap.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                ptr,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ptr);
            return bitmapSource;
        }   
    }
}
