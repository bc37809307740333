/*
 * Shows the user's function modules as buttons. On each page load the panel is rebuilt from
 * AccountManage.GetUserMenuList: top-level modules at size 16, their children indented at size 14.
 * A click opens the module's address, with the user's token, through the shell.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using SmartCampusBLL;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 管理：用户可用的功能模块，点击在浏览器中打开
    /// </summary>
    public partial class FunHomePage : Page
    {
        public FunHomePage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared first because Loaded can fire again when the page is shown again; without
            // this the buttons would be added twice.
            modules.Children.Clear();
            AppCenter center = AccountManage.GetUserMenuList(UserLogin.schoolid, "2");
            if (center == null || center.data == null)
                return;
            foreach (AppData module in center.data)
            {
                modules.Children.Add(ModuleButton(module.moduleName, module.moduleUrl, 16));
                if (module.children == null)
                    continue;
                foreach (Child_app child in module.children)
                    modules.Children.Add(ModuleButton(child.moduleName, child.moduleUrl, 14));
            }
        }

        private Button ModuleButton(string name, string url, double size)
        {
            // The font size doubles as the level marker: 16 gets no left indent, and any other
            // size gets 20. A button whose URL is null or empty is disabled, so its click never
            // reaches Open.
            Button button = new Button { Content = name, FontSize = size, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(size == 16 ? 0 : 20, 5, 0, 5), Padding = new Thickness(10, 4, 10, 4), IsEnabled = !string.IsNullOrEmpty(url) };
            button.Click += (s, e) => Open(url);
            return button;
        }

        /// <summary>
        /// 与待办相同：学校地址 + 模块地址，带上令牌
        /// </summary>
        private static void Open(string moduleUrl)
        {
            // For example, moduleUrl "/a?b=1" becomes schoolUrl + "/a?b=1&Token=…", while "/a"
            // becomes schoolUrl + "/a?Token=…".
            string url = UserLogin.schoolUrl + moduleUrl + (moduleUrl.Contains("?") ? "&" : "?") + "Token=" + UserLogin.accessToken;
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
