/*
 * Supplies client settings: a fixed IM SDK configuration built once, and an HTTP base address that
 * config.json may override. config.json is looked up relative to the current directory and parsed
 * again on every call. When the file or the key is missing, the built-in values are used.
 */
using Newtonsoft.Json.Linq;
using NimUtility;
using SmartCampusTool;
using System.IO;

namespace SmartCampusNimSDK
{
    public class ConfigReader
    {
        private const string SettingFile = "config.json";

        /// <summary>
        /// 测试链接域名（云直播用到，打包客户端项目时需要修改）
        /// </summary>
        private static string HttpUrl = "http://campus.example";

        /// <summary>
        /// Created on the first read of DefaultConfig and returned as the same instance afterwards,
        /// so any change a caller makes to it is seen by later callers.
        /// </summary>
        private static NimConfig _defaultConfig;
        /// <summary>
        /// 默认IM配置
        /// </summary>
        public static NimConfig DefaultConfig
        {
            get
            {
                if (_defaultConfig == null)
                {
                    _defaultConfig = new NimConfig();
                    _defaultConfig.AppKey = "YOUR_APP_KEY"; //示例appkey 
                    _defaultConfig.CommonSetting = new SdkCommonSetting() { DataBaseEncryptKey = "YOUR_DB_KEY", LogLevel = SdkLogLevel.Pro };
                }
                return _defaultConfig;
            }
        }

        /// <summary>
        /// 获取根
        /// </summary>
        /// <returns></returns>
        private static JObject GetConfigRoot()
        {
            if (!File.Exists(SettingFile))
                return null;

            // The whole file is parsed as a single JSON object, and malformed content makes
            // JObject.Parse throw to the caller.
            using (FileStream fs = File.OpenRead(SettingFile))
            {
                StreamReader sr = new StreamReader(fs);

                string info = sr.ReadToEnd();
                sr.Close();
                return JObject.Parse(info);
            }
        }

        /// <summary>
        /// 读取json
        /// </summary>
        /// <returns></returns>
        private static SmartCampusModel.Config GetConfigToken()
        {
            JObject root = GetConfigRoot();
            if (root == null)
                return null;

            JToken indexNode = root.SelectToken("index");
            int index = indexNode == null ? 0 : indexNode.ToObject<int>();

            // Returns null when the file is missing or has no list node; otherwise the entire
            // root, not only the list, is deserialized into the config.
            JToken node = root.SelectToken("list");
            if (node == null)
            {
                SmartCampusTool.WriteLog.WriteError("连接设置为空");
                return null;
            }
            return PackReflectionEntity.Deserialize<SmartCampusModel.Config>(root.ToString());
        }

        /// <summary>
        /// 返回URL
        /// </summary>
        /// <returns></returns>
        public static string GetHttpUrl()
        {
            // A missing file and a missing HttpUrl key both fall back to the built-in address.
            JToken node = GetConfigRoot()?.SelectToken("HttpUrl");
            return node == null ? HttpUrl : node.ToString();
        }


        /// <summary>
        /// 返回网易IM配置（写死）
        /// </summary>
        /// <returns></returns>
        public static NimConfig GetSdkConfig()
        {
            return DefaultConfig;
        }
    }
}
