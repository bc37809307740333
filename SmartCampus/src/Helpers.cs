/*
 * Small shared helpers: UI-thread dispatch, a network check, an http/https address test, a trace
 * writer, and a property-change base class. Also holds the shapes of chat and to-do JSON.
 * MultimediaHandler.EndDevices and ClientCallbacks.Register have empty bodies, and SoftVersion and
 * SessionList declare no members.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;

namespace SmartCampus
{
    /// <summary>
    /// 在界面线程上执行
    /// </summary>
    public class InvokeActionWrapper
    {
        public void InvokeAction(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;
            // On the UI thread the action runs inline and finishes before InvokeAction returns.
            // From any other thread it is queued with BeginInvoke, and InvokeAction returns
            // without waiting for it.
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action);
        }
    }

    /// <summary>
    /// 网络状态
    /// </summary>
    public static class NetworkingStatus
    {
        public static bool LocalConnectionStatus()
        {
            // This only reports whether some network interface is up; it does not check that any
            // server can be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }

    public static class ValidatorHelper
    {
        /// <summary>
        /// 是否为 http/https 网址
        /// </summary>
        public static bool IsUrl(string s)
        {
            Uri uri;
            return Uri.TryCreate(s, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }

    /// <summary>
    /// 音视频设备：程序不开启音视频，没有要关闭的设备
    /// </summary>
    public static class MultimediaHandler
    {
        public static void EndDevices()
        {
        }
    }

    /// <summary>
    /// 云信回调：主窗口已自行登记所需的回调，这里没有别的要登记
    /// </summary>
    public static class ClientCallbacks
    {
        public static void Register()
        {
        }
    }

    public static class DemoTrace
    {
        public static void WriteLine(string text)
        {
            Trace.WriteLine(text);
        }
    }

    /// <summary>
    /// 软件版本
    /// </summary>
    public class SoftVersion
    {
    }

    /// <summary>
    /// 会话列表
    /// </summary>
    public class SessionList
    {
    }

    /// <summary>
    /// 属性变更通知的基类
    /// </summary>
    public class NotificationObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 待办提醒内容（TaskItem.remindBody）
    /// </summary>
    public class remindContent
    {
        public string NoticeType { get; set; }
        public int ApprovalId { get; set; }
    }

    /// <summary>
    /// 聊天图片信息（Chat.info_url）
    /// </summary>
    public class info_Image
    {
        public string name { get; set; }
        public string ext { get; set; }
        public string url { get; set; }
        public string width { get; set; }
        public string height { get; set; }
    }

    /// <summary>
    /// 聊天文件信息（Chat.info_url）
    /// </summary>
    public class info_type
    {
        public string name { get; set; }
        public string ext { get; set; }
        public string size { get; set; }
        public string url { get; set; }
    }
}
