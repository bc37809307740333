using System.Windows;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 程序入口，从登录窗口开始
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 启动时为 true；切换账号后为 false，不再自动登录
        /// </summary>
        public static bool AutoLogin = true;

        /// <summary>
        /// 登录窗口
        /// </summary>
        public static Login FirstLogin;

        /// <summary>
        /// 当前用户信息
        /// </summary>
        public static CurrentInfo currentinfo;

        /// <summary>
        /// 当前用户所在学校及角色
        /// </summary>
        public static CurrentSchoolRole SchoolRole;
    }
}
