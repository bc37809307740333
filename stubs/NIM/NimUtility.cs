// Stand-in for the NetEase IM (NIM) C# SDK, namespaces NimUtility and NimUtility.Json.
// No package registry here serves that SDK; this in-process replacement holds only the
// members SmartCampus calls, written from its callers. JSON hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace NimUtility
{
    public enum SdkLogLevel
    {
        Pro = 5,
    }

    public class SdkCommonSetting
    {
        [JsonProperty("db_encrypt_key")]
        public string DataBaseEncryptKey { get; set; }

        [JsonProperty("sdk_log_level")]
        public SdkLogLevel LogLevel { get; set; }
    }

    public class NimConfig
    {
        [JsonProperty("app_key")]
        public string AppKey { get; set; }

        [JsonProperty("global_config")]
        public SdkCommonSetting CommonSetting { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class Log
    {
        public static void Error(string logTxt)
        {
            System.Console.Error.WriteLine(logTxt);
        }
    }
}

namespace NimUtility.Json
{
    public class JsonParser
    {
        public static string SerializeWithIndented(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
