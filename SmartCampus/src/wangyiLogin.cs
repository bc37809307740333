/*
 * Logs the user in to the messaging SDK. NimLogin initialises the SDK from its config, applies an
 * optional proxy read from proxy.json, derives a token from the user name and calls
 * ClientAPI.Login. The result arrives in HandleLoginResult, which runs on the UI thread and either
 * opens the main window or shows the failure on the login form. Other helpers register kick-out
 * and disconnect callbacks and log out before cleanup on exit. _appKey is set only by a successful
 * InitSdk.
 */
using NIM;
using NimUtility;
using SmartCampusModel;
using SmartCampusNimSDK;
using System.IO;
using Newtonsoft.Json;

using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System;


namespace SmartCampus
{
    /// <summary>
    /// Matches the JSON in proxy.json; each property maps one lower-case key of the file.
    /// </summary>
    public class Proxy
    {
        [JsonProperty("valid")]
        public bool IsValid { get; set; }

        [JsonProperty("type")]
        public NIM.NIMProxyType Type { get; set; }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("port")]
        public UInt16 Port { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    public static class LoginNim
    {
        /// <summary>
        /// On failure it logs the config and shows a message box. On success the app key is stored
        /// here and in UserLogin.appkey for later use.
        /// </summary>
        static bool InitSdk()
        {
            var sdkConfig = ConfigReader.GetSdkConfig();
            if (!ClientAPI.Init(sdkConfig.AppKey, "SmartCampus", null, sdkConfig))
            {
                Log.Error(string.Format("Nim init failed,config:{0}", sdkConfig.Serialize()));
                MessageBox.Show("NIM init failed!");
                return false;
            }

            _appKey = sdkConfig.AppKey;
            UserLogin.appkey = _appKey;
            return true;
        }

        static string _appKey = null;

        public static void NimLogin(string _userName)
        {
            if (!InitSdk())
                return;

            var proxy = GetProxySetting();
            // The proxy is applied before Login only if the file exists and its valid flag is
            // true.
            if (proxy != null && proxy.IsValid)
            {
                GlobalAPI.SetProxy(proxy.Type, proxy.Host, (int)proxy.Port, proxy.UserName, proxy.Password);
            }
            // The token is the upper-case MD5 hex of the user name and is computed before the
            // empty-name check.
            string tokens = ToolsAPI.GetMd5(_userName).ToUpper();
            if (!string.IsNullOrEmpty(_userName) && !string.IsNullOrEmpty(tokens))
            { 
                if (string.IsNullOrEmpty(_appKey))
                {
                    MessageBox.Show("请设置app key");;
                }
                else
                    ClientAPI.Login(_appKey, _userName, tokens, HandleLoginResult);
            }
        }
        
        /// <summary>
        /// 获取代理设置
        /// </summary>
        /// <returns>代理设置对象</returns>
        public static Proxy GetProxySetting()
        {
            // The path is relative, so it resolves against the process's current directory. A
            // missing file means no proxy; malformed JSON makes DeserializeObject throw.
            if (!File.Exists(SavedPath))
                return null;

            var settingJson = File.ReadAllText(SavedPath);
            var proxy = JsonConvert.DeserializeObject<Proxy>(settingJson);
            return proxy;
        }

        static readonly string SavedPath = "proxy.json";

        static void HandleLoginResult(NIMLoginResult result)
        {
            // Dispatcher.Invoke runs the block on the UI thread, which is needed before touching
            // the controls of App.FirstLogin. Only results of the login step are handled.
            Application.Current.Dispatcher.Invoke(
               new Action(
                   () =>
                   {
                       if (result.LoginStep == NIMLoginStep.kNIMLoginStepLogin)
                       {
                           if (result.Code == ResponseCode.kNIMResSuccess)  //连接成功
                           {
                               // The account is saved and the app initialised before MainWin is
                               // constructed.
                               App.FirstLogin.SaveLoginAccount();

                               App.FirstLogin.Initializate();
                               MainWin main = new MainWin();
                           }

                           else//连接失败
                           {
                               SmartCampusTool.WriteLog.WriteError("testlogin16");
                               SmartCampusModel.UserLogin.expersion = "3";
                               if (SmartCampusModel.UserLogin.expersion == "3")//连接失败
                               {
                                   // Shows the failure text and resets the button caption so the
                                   // user can try again.
                                   App.FirstLogin.UserCue.Visibility = Visibility.Visible;
                                   App.FirstLogin.btnLogin.Content = "登 录";
                                   App.FirstLogin.UserCue.Text = "云信登录失败";
                                   SmartCampusModel.UserLogin.expersion = "";
                               }
                           }
                       }
                   }
                   ));
        }

        /// <summary>
        /// Registers a kick-out callback that warns the user the account is logged in elsewhere and
        /// sets the flag when it runs.
        /// </summary>
        static bool DuplicateLogin()
        {
            bool duplicatelogin = false;
            Application.Current.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        ClientAPI.RegKickoutCb((NIMKickoutResult r) =>
                            {
                                System.Windows.Forms.MessageBox.Show(SmartCampusModel.UserLogin.nameid + "已登录，请注意账号安全");
                                duplicatelogin = true;
                            });
                    }
                    ));
            return duplicatelogin;
        }

        static void OnineOut()
        {
            ClientAPI.RegDisconnectedCb(() =>
            {
                MessageBox.Show("网络连接断开，网络恢复后后会自动重连");
            });
        }

        static void OnMultiSpotLogin(NIMMultiSpotLoginNotifyResult result)
        {
        }

        static void NimExit()
        {
            // The semaphore starts at zero, so WaitOne blocks until the logout callback releases
            // it or ten seconds pass. Cleanup runs in either case.
            Semaphore sema = new Semaphore(0, 1);
            ClientAPI.Logout(NIMLogoutType.kNIMLogoutAppExit, (r) =>
            {
                sema.Release();
            });
            sema.WaitOne(TimeSpan.FromSeconds(10));

            ClientAPI.Cleanup();
        }
    }
}
