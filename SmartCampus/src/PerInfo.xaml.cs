/*
 * Shows a modal profile window whose mode is chosen by the settype string. "perinfo" edits the
 * logged-in user's name, sex and photo, and "repwds" changes their password. Any other value is
 * treated as a user id: that teacher's record is read from the local SQLite store and shown with
 * the name box read-only. The constructor fills the fields from UserLogin or the teacher record,
 * and save_Click sends edits through AccountManage and writes accepted values back to UserLogin
 * and the main window. ShowDialog dims the owner by wrapping its content with an overlay grid, and
 * CloseInfoSet restores that content when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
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
    /// PerInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PerInfo : System.Windows.Window
    {
        DispatcherTimer timer_Notify1 = new DispatcherTimer();
        public PerInfo()
        {
            InitializeComponent();
        }
         /// <summary>
         /// Photo brush for the viewed teacher; both branches of the constructor's photo check fill
         /// this one instance.
         /// </summary>
         ImageBrush imageBrush=new ImageBrush();
        /// <summary>
        /// Set only in teacher-view mode; the own-account modes leave it null.
        /// </summary>
        TeacherList teainfo = null;
        string settype = null;
        string imagename = null;
        /// <summary>
        /// Per-user image folder under the Windows profile's Documents, keyed by the MD5 of the
        /// login id. It is built when the window is created, so UserLogin.nameid must already be
        /// set.
        /// </summary>
        string directPath = @"C:\Users\" + System.Environment.UserName + @"\Documents\SmartCampus\NIM\" + EncrytAnddecryt.MD5Encrypt(UserLogin.nameid);
        /// <summary>
        /// Full path of the photo picked in UpLoadFace_MouseLeftButtonDown; stays null until a
        /// photo is picked.
        /// </summary>
        string facepath = null;
        public PerInfo(string settype)
        {
            InitializeComponent();
            this.settype = settype;
            // Both own-account modes show the current head and login id; repwds then swaps the
            // profile panel for the password panel.
            if (settype == "repwds" || settype == "perinfo")
            {
                this.UpLoadFace.Visibility = System.Windows.Visibility.Visible;
                this.perhead.Background = UserDefinition.MainWindow.head.Background;
                this.peruseid.Text = UserLogin.nameid;
                string   str=UserLogin.name;
                // Appends 老师 only when the name does not already contain it, so a name that
                // already has it is shown unchanged.
                int c = str.IndexOf("老师");
                if (c > -1)
                {
                    this.pername1.Text = UserLogin.name;
                }
                else
                {
                    this.pername1.Text = UserLogin.name+"老师";
                }
                
                if (settype == "repwds")
                {
                    this.TitleImfo.Content = "修改密码";
                    this.pweinfo.Visibility = System.Windows.Visibility.Hidden;
                    this.revisepwd.Visibility = System.Windows.Visibility.Visible;
                    this.perhead.Visibility = System.Windows.Visibility.Hidden;
                    this.pername1.Visibility = System.Windows.Visibility.Visible;
                    this.UpLoadFace.Visibility = System.Windows.Visibility.Hidden;
                    this.peruseid.Visibility = System.Windows.Visibility.Visible;
                    // In this mode the login id set above is replaced with the mobile number.
                    this.peruseid.Text = "当前账号     " + UserLogin.mobile;
                }
                
            }
            else
            {
                this.pername.IsReadOnly = true;
                List<string> accIds = new List<string>(){settype};
                    UserAPI.QueryUserNameCardOnline(accIds, delegate(UserNameCard[] ret)
                    {
                        if (ret == null || !ret.Any())
                            return; 
                      
                });
                // The id is placed in the SQL text with each single quote doubled, so O'x becomes
                // O''x inside the literal; a null settype becomes an empty string.
                string querystr = @"select * from Teacher where user_id ='" + (settype ?? "").Replace("'", "''") + "'";
                teainfo = SQLiteConnect.GetTeacher(querystr);
                if (teainfo.data.Count > 0)
                {
                    // Only a non-empty face string longer than 20 characters is loaded as a URI;
                    // otherwise the bundled default header icon is shown.
                    if (teainfo.data[0].face != "" && teainfo.data[0].face.Length > 20)
                    {
                        imageBrush.ImageSource = new BitmapImage(new Uri(teainfo.data[0].face));
                        this.perhead.Background = imageBrush;
                    }
                    else
                    {
                        imageBrush.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/uiresources/SysImage/header.ico"));
                        this.perhead.Background = imageBrush;
                    }
                   
                    this.peruseid.Text = settype;
                    this.perphone.Text = teainfo.data[0].teacher_mobile != "" ? teainfo.data[0].teacher_mobile : "";
                    string str=teainfo.data[0].name ;
                    int c = str.IndexOf("老师");
                    if (c > -1)
                    {
                        this.pername1.Text = teainfo.data[0].name;
                    }
                    else
                    {
                        this.pername1.Text = teainfo.data[0].name+"老师";
                    }
                }
                
            }
            // Holds for every settype except repwds. Here perinfo mode fills the profile from
            // UserLogin: sex 2 and sex 1 check their matching boxes, and any other value checks
            // the third. Teacher view fills the name from the record, or leaves it empty when no
            // row was found.
            if (settype == "perinfo" || settype != "repwds")
            {
                this.pweinfo.Visibility = System.Windows.Visibility.Visible;
                this.revisepwd.Visibility = System.Windows.Visibility.Hidden;
                if (settype == "perinfo" && settype != "repwds")
                {
                    this.pername.Text = UserLogin.name;
                    this.perphone.Text = UserLogin.mobile;
                    if (UserLogin.sex == 2)
                    {
                        this.persexw.IsChecked = true;
                    }
                    else if (UserLogin.sex == 1)
                    {
                        this.persexm.IsChecked = true;
                    }
                    else
                    {
                        this.persexs.IsChecked = true;
                    }
                }
                else
                {
                    this.pername.Text = teainfo.data.Count > 0 ? teainfo.data[0].name : "";
                }
            }
        }

        /// <summary>
        /// Uses the same overlay wrapping as FolderList.ShowDialog, with a darker overlay (alpha
        /// 50). The message argument becomes settype, so it selects the window's mode.
        /// </summary>
        public static void ShowDialog(string message, Window owner)
        {
            var grid = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(50, 0, 0, 0))
            };
            var content = owner.Content as UIElement;
            owner.Content = null;
            var container = new Grid();
            container.Children.Add(content);
            container.Children.Add(grid);
            owner.Content = container;
            var dialog = new PerInfo(message)
            {
                Owner = owner
            };
            dialog.ShowDialog();
           
        }

        private void ClosePerInfo_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            this.CloseInfoSet();
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure: the old password must equal
            // UserLogin.passWord, the new one must be non-empty, and both new entries must match.
            if (settype == "repwds")
            {
                if (this.oldpwd.Password != UserLogin.passWord)
                {
                    MessageBox.Show("原密码错误!");
                }
                else if (this.newpwd.Password == "" || this.newpwd.Password == null)
                {
                    MessageBox.Show("新密码错误!");
                }
                else if (this.newpwd.Password != this.newpwd1.Password)
                {
                    MessageBox.Show("新密码和确认密码不一致,请重新输入!");
                }
                else
                {
                    Dictionary<String, String> para = new Dictionary<String, String>();
                    para.Add("oldPassword", this.oldpwd.Password);
                    para.Add("newPassword", this.newpwd.Password);
                    // confirmPassword takes newpwd, which by this point equals newpwd1.
                    para.Add("confirmPassword", this.newpwd.Password);
                    string date = PackReflectionEntity.DictionaryJson(para);
                    // Only the reply "1" counts as success; any other reply shows nothing. On
                    // success, the main window's exit type is set to Logout.
                    if (AccountManage.ChangePassword(date) == "1")
                    {
                        MessageBox.Show("修改成功!");
                        UserDefinition.MainWindow._exitType = MainFormExitType.Logout;
                    }
                }

            }
            else if (settype == "perinfo")
            {
 
                Dictionary<String, String> para = new Dictionary<String, String>();
                // If neither of the two boxes below is checked, sex stays "0"; if both are
                // checked, the later check wins and gives "2".
                string sex="0";
                if (persexm.IsChecked == true)
                {
                    sex = "1";
                }
                if (persexw.IsChecked == true)
                {
                    sex = "2";
                }
                // A picked photo is uploaded first, and the "face" field is sent only in that
                // case. facepath keeps the picked file, so a later save uploads it again.
                string face = null;
                if (facepath != null)
                {
                    face = AccountManage.UploadFace(facepath);
                    // An empty reply parses as an empty object; having no data field, it takes the
                    // failure branch.
                    JObject jt1 = face == "" ? new JObject() : JObject.Parse(face);
                    if (jt1["data"] != null)
                    {
                        face = jt1["data"].ToString();
                        // The data text loses 6 characters at the front and 4 at the end; a
                        // 30-character value leaves the 20 characters at positions 6 to 25.
                        face = face.Substring(6);
                        face = face.Substring(0,face.Length-4);
                    }
                    else
                    {
                        MessageBox.Show("头像上传失败!");
                        return;
                    }
                    para.Add("face", face);
                }
                // The remaining fields are always sent; address and homephone go as empty strings.
                para.Add("user_id", UserLogin.nameid);
                para.Add("name", this.pername.Text);
                para.Add("sex", sex);
                para.Add("address", "");
                para.Add("homephone", "");
                para.Add("schoolId", UserLogin.schoolid);
                string date = PackReflectionEntity.DictionaryJson(para);
                if (AccountManage.ChangeInfo(date) == "1")
                {
                    // On reply "1", the new head brush, name and sex are copied into the main
                    // window and UserLogin.
                    UserDefinition.MainWindow.head.Background = this.perhead.Background;
                    UserLogin.name = this.pername.Text;
                    
                    UserLogin.sex = Convert.ToInt32(sex);
                    if (face != null)
                    {
                        UserLogin.headerurl = face;
                        // The image file name is the URL part after the last slash; it is
                        // downloaded into directPath only when that file is not already there.
                        imagename = UserLogin.headerurl.Substring(UserLogin.headerurl.LastIndexOf("/") + 1);
                        if (!File.Exists(directPath + "\\" + imagename))
                        {
                            AccountManage.GetHeadImage(UserLogin.headerurl, imagename, EncrytAnddecryt.MD5Encrypt(UserLogin.nameid));
                        }
                        UserLogin.headerurl = face;
                    }
                    MessageBox.Show("修改成功!");
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Acts only in perinfo mode. The picked file always becomes facepath, whatever its size.
        /// </summary>
        private void UpLoadFace_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (settype == "perinfo")
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Title = "请选择要发送的图片";
               
                dlg.Filter = "图片文件(*.*;)|*.*;";
                dlg.Multiselect = false;
                Nullable<bool> result = dlg.ShowDialog();
                if (result.Value)
                {
                    Int64 f = 0;
                    string file = dlg.SafeFileName;
                    if (file != null)
                    {
                        // The extension is the text after the last dot of the bare file name,
                        // lower-cased.
                        string[] arr = file.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        string type = arr[arr.Length - 1].ToLower();
                        string filename = dlg.FileName;//获取文件路径

                        // If the path contains a CR LF pair, its first two characters are dropped
                        // before use.
                        int i = filename.IndexOf("\r\n");
                        if (i > -1)
                        {
                            filename = filename.Substring(2);
                            FileVersionInfo v = FileVersionInfo.GetVersionInfo(filename);
                        }
                        facepath = filename;
                        f = new System.IO.FileInfo(filename).Length / 1024;
                        // The length is divided by 1024 twice with integer division, so only files
                        // under 2 MB get a preview. A 2,097,151-byte file gives 2047, then 1, and
                        // is previewed; 2,097,152 bytes gives 2 and is not.
                        if (f / 1024 < 2)
                        {
                            perhead.Background = new ImageBrush(new BitmapImage(new Uri(filename)));
                        }
                    }
                }
            }

        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            this.CloseInfoSet();
        }
        /// <summary>
        /// Moves child 0 of the owner's wrapper grid, the original content, back to be the owner's
        /// content, undoing ShowDialog.
        /// </summary>
        private void CloseInfoSet()
        {
            Grid content = Owner.Content as Grid;
            UIElement content2 = VisualTreeHelper.GetChild(content, 0) as System.Windows.UIElement;
            // Removing it from the wrapper first frees its parent, so it can be assigned to
            // Owner.Content.
            content.Children.Remove(content2);
            Owner.Content = content2;
        }
    
    }
}
