/*
 * Shows a modal dialog that asks for a folder name, either for a new folder or for a rename, and
 * shows the old name only when renaming. The static ShowDialog clears the static results, lays a
 * translucent layer over the owner window's content and opens the dialog. Saving a non-empty name
 * stores it in backnewfilename and sets ThisDialogResult to true, so the caller can read both once
 * ShowDialog returns. Both ways of closing call CloseInfoSet, which removes the layer and puts the
 * owner's original content back.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;

namespace SmartCampus
{
    /// <summary>
    /// NewFile.xaml 的交互逻辑
    /// </summary>
    public partial class NewFile : Window
    {
        /// <summary>
        /// Set by the constructor and read by RenameOrNewFiles.
        /// </summary>
        private string usertype = null;

        /// <summary>
        /// Static so the caller can read it after the dialog closes; it stays null unless Save
        /// succeeds.
        /// </summary>
        public static string backnewfilename
        {
            get;
            set;
        }

        public static bool ThisDialogResult
        {
            get;
            set;
        }

        public NewFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="yunpan">1、个人云盘,2、班级云盘,3、校级云盘</param>
        /// <param name="type">用户操作类型</param>
        public NewFile(int yunpan, string type, string oldname)
        {
            InitializeComponent();

            txtoldname.Text = oldname;

            // This must be set before RenameOrNewFiles runs, because that method switches on this
            // field.
            usertype = type;
            RenameOrNewFiles();
            // Any value other than "newfile" gets the rename title.
            if (type == "newfile")
            {
                type = "新建文件夹";
            }
            else
            {
                type = "重命名";
            }
            // A yunpan outside 1 to 3 leaves the title unchanged.
            if (yunpan == 1)
            {
                showtitle.Content = "个人云盘-" + type;
            }
            else if (yunpan == 2)
            {
                showtitle.Content = "班级云盘-" + type;
            }
            else if (yunpan == 3)
            {
                showtitle.Content = "校级云盘-" + type;
            }
        }

        public static void ShowDialog(int yunpan, string type, string oldname, Window owner)
        {
            backnewfilename = null;
            ThisDialogResult = false;

            Grid grd = new Grid();
            grd.Background = new SolidColorBrush(Color.FromArgb(20, 0, 0, 0));  //这三行加了半透明的递色层
            UIElement old = owner.Content as UIElement;
            // Content is cleared first because a WPF element can have only one parent, so old must
            // be detached before grdtop takes it.
            owner.Content = null;
            Grid grdtop = new Grid();
            grdtop.Children.Add(old);
            // The layer is added after old so that it draws on top, and CloseInfoSet relies on old
            // being child 0.
            grdtop.Children.Add(grd);
            owner.Content = grdtop;

            NewFile inp = new NewFile(yunpan, type, oldname);
            inp.Owner = owner;
            inp.ShowDialog();
        }

        /// <summary>
        /// 判断用户点击的是重命名还是新建文件夹
        /// </summary>
        private void RenameOrNewFiles()
        {
            switch (usertype)
            {
                case "newfile":
                    txtoldname.Visibility = Visibility.Hidden;
                    oldtitle.Visibility = Visibility.Hidden;
                    break;
                case "rename":
                    txtoldname.Visibility = Visibility.Visible;
                    oldtitle.Visibility = Visibility.Visible;
                    break;
            }

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty name returns without closing, so the dialog stays open.
            if (txtnewname.Text == "" || txtnewname.Text == null)
            {
                return;
            }
            backnewfilename = txtnewname.Text;
            ThisDialogResult = true;
            Close();
            CloseInfoSet();
        }

        private void FileClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
            CloseInfoSet();
        }

        private void CloseInfoSet()
        {
            Grid grd = Owner.Content as Grid;
            UIElement old = VisualTreeHelper.GetChild(grd, 0) as UIElement;
            // Old is removed from the grid before it becomes Owner.Content again, since it cannot
            // have two parents.
            grd.Children.Remove(old);
            Owner.Content = old;
        }
    }
}
