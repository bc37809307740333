using System.Collections.Generic;
using Newtonsoft.Json;

namespace SmartCampusTool
{
    /// <summary>
    /// JSON 与实体之间的转换
    /// </summary>
    public static class PackReflectionEntity
    {
        /// <summary>
        /// JSON 文本转为实体，空文本返回 null
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default(T);
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// 字典转为紧凑的 JSON 对象，值均为字符串
        /// </summary>
        public static string DictionaryJson(Dictionary<string, string> map)
        {
            return JsonConvert.SerializeObject(map, Formatting.None);
        }
    }
}
