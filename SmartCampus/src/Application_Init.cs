/*
 * Sets up the tray icon and creates two dispatcher timers on UserDefinition when the main window
 * starts; the timers are only constructed here. Clicking the tray icon brings
 * UserDefinition.MainWindow back to the front and records it as visible.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Threading;

namespace SmartCampus
{
    /// <summary>
    /// 主窗口启动时的初始化：托盘图标和定时器
    /// </summary>
    public static class Application_Init
    {
        public static void Initial()
        {
            // The path is built from the startup folder, so Icon\Shortcut.ico must exist there or
            // the Icon constructor throws.
            string dir = System.Windows.Forms.Application.StartupPath + "\\Icon\\";
            UserDefinition.Icon_Login = new Icon(dir + "Shortcut.ico", new System.Drawing.Size(16, 16));
            UserDefinition.timer_Notify = new DispatcherTimer();
            UserDefinition.timer_First = new DispatcherTimer();
            UserDefinition.notifyIcon = new System.Windows.Forms.NotifyIcon();
            UserDefinition.notifyIcon.Icon = UserDefinition.Icon_Login;
            UserDefinition.notifyIcon.Text = "慧校园";
            UserDefinition.notifyIcon.Visible = true;
            // 单击托盘图标恢复主窗口
            UserDefinition.notifyIcon.MouseClick += (sender, e) =>
            {
                MainWin main = UserDefinition.MainWindow;
                // Does nothing until a main window has been registered.
                if (main == null)
                    return;
                main.Show();
                // Show alone does not undo minimizing, so the state is restored explicitly.
                if (main.WindowState == WindowState.Minimized)
                    main.WindowState = WindowState.Normal;
                main.Activate();
                UserDefinition.MainWindowState = true;
            };
        }
    }
}
