using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using SmartCampusModel;

namespace SmartCampusCommon
{
    /// <summary>
    /// 与校园服务器通讯。相对路径发往登录时选择的学校地址（UserLogin.schoolUrl），
    /// 登录后每个请求带上 Authorization: Bearer 令牌；返回应答正文，失败时返回 ""。
    /// </summary>
    public static class HttpHelper
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private static string Send(HttpMethod method, string url, HttpContent content)
        {
            try
            {
                if (!url.Contains("://"))
                    url = (UserLogin.schoolUrl ?? "").TrimEnd('/') + url;
                using (var request = new HttpRequestMessage(method, url) { Content = content })
                {
                    if (!string.IsNullOrEmpty(UserLogin.accessToken))
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", UserLogin.accessToken);
                    using (var response = client.Send(request))
                    {
                        if (!response.IsSuccessStatusCode)
                            return "";
                        return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    }
                }
            }
            catch
            {
                return "";
            }
        }

        public static string SendGet(string url)
        {
            return Send(HttpMethod.Get, url, null);
        }

        /// <summary>
        /// 表单方式提交
        /// </summary>
        public static string SendPost(string url, string body)
        {
            return Send(HttpMethod.Post, url, new StringContent(body ?? "", Encoding.UTF8, "application/x-www-form-urlencoded"));
        }

        /// <summary>
        /// JSON 方式提交
        /// </summary>
        public static string SendPostJson(string url, string json)
        {
            return Send(HttpMethod.Post, url, new StringContent(json ?? "", Encoding.UTF8, "application/json"));
        }

        /// <summary>
        /// 上传本地文件（multipart，字段 file）
        /// </summary>
        public static string UploadFile(string url, string localPath)
        {
            try
            {
                var content = new MultipartFormDataContent();
                var file = new ByteArrayContent(File.ReadAllBytes(localPath));
                file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(file, "file", Path.GetFileName(localPath));
                return Send(HttpMethod.Post, url, content);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 下载文件保存到 address 目录下的 name；相对目录放在 SQLiteConnect.savepath 下
        /// </summary>
        public static string DownloadFile(string url, string name, string address)
        {
            try
            {
                string dir = Path.IsPathRooted(address) ? address : Path.Combine(SQLiteConnect.savepath, address);
                Directory.CreateDirectory(dir);
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (!string.IsNullOrEmpty(UserLogin.accessToken))
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", UserLogin.accessToken);
                    using (var response = client.Send(request))
                    {
                        if (!response.IsSuccessStatusCode)
                            return "";
                        string path = Path.Combine(dir, name);
                        File.WriteAllBytes(path, response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                        return path;
                    }
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 下载头像
        /// </summary>
        public static string downloadImage(string url, string name, string address)
        {
            return DownloadFile(url, name, address);
        }
    }
}
