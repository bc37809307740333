/*
 * Modal dialog for quitting and for update checks, opened through the static ShowDialog. With
 * "Updata", ShowDialog asks the server for the latest version number. It then opens the Updata
 * window or shows an up-to-date notice. With any other name it asks whether to switch account or
 * exit. While the dialog is open, the owner's content sits under a translucent dark layer and is
 * restored afterwards. The user's choice is reported through the static isLogout flag, which is
 * reset on entry and read after the call returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SmartCampusBLL;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 退出（切换账号或退出程序）与检查更新
    /// </summary>
    public partial class About : Window
    {
        /// <summary>
        /// 选择了切换账号
        /// </summary>
        public static bool isLogout;

        /// <summary>
        /// 本程序的版本号（与登录时比较的相同）
        /// </summary>
        private const int SoftVersionNo = 109;

        private About(string name)
        {
            InitializeComponent();
            // Any name other than "Updata" gives the quit layout.
            if (name != "Updata")
            {
                title.Content = "退出";
                message.Text = "切换账号，还是退出程序？";
            }
            else
            {
                title.Content = "检查更新";
                message.Text = "当前已是最新版本。";
                btnLogout.Visibility = Visibility.Collapsed;
                btnExit.Visibility = Visibility.Collapsed;
                btnCancel.Content = "确定";
            }
        }

        /// <summary>
        /// name 为 "Updata" 时向服务器查询版本，有新版本就打开更新窗口；其他时询问切换账号或退出
        /// </summary>
        public static void ShowDialog(string name, Window owner)
        {
            // Reset first so that a logout choice from an earlier call does not carry over.
            isLogout = false;
            if (name == "Updata")
            {
                AppVersion appVersion = null;
                try
                {
                    appVersion = AccountManage.AppVersion();
                }
                catch (Exception)
                {
                }
                // Both a thrown call and a reply without data end up here.
                if (appVersion == null || appVersion.data == null)
                {
                    MessageBox.Show("网络异常!");
                    return;
                }
                // Only a strictly greater server number opens Updata. A verNo of 109 falls through
                // to the up-to-date dialog, while 110 opens Updata.
                if (Convert.ToInt32(appVersion.data.verNo) > SoftVersionNo)
                {
                    new Updata(appVersion.data.content) { Owner = owner }.ShowDialog();
                    return;
                }
            }
            var content = owner.Content as UIElement;
            // The content is detached from the owner first, because a WPF element can have only
            // one logical parent and could not otherwise be added to the Grid.
            owner.Content = null;
            var container = new Grid();
            container.Children.Add(content);
            container.Children.Add(new Grid { Background = new SolidColorBrush(Color.FromArgb(50, 0, 0, 0)) });
            owner.Content = container;
            // ShowDialog blocks until the dialog closes, so the overlay comes off only after that.
            new About(name) { Owner = owner }.ShowDialog();
            container.Children.Remove(content);
            owner.Content = content;
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            isLogout = true;
            Close();
        }

        /// <summary>
        /// 退出程序：主窗口关闭时注销云信
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The exit type is set before Shutdown starts closing windows.
            UserDefinition.MainWindow._exitType = MainFormExitType.Exit;
            Application.Current.Shutdown();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
