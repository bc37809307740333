/*
 * Synchronous HTTP access to the campus server through one shared HttpClient with a 60-second
 * timeout. Every public method passes through Send. Send resolves a relative URL against
 * UserLogin.schoolUrl, attaches UserLogin.accessToken as a Bearer header when one is set, and
 * returns the response body as text. Failures of any kind come back as an empty string rather than
 * an exception, so callers must treat "" as failure. Downloads use the same path but pass a reader
 * that writes the bytes to disk and returns the saved path.
 */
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
        /// <summary>
        /// One instance serves every request. A request running past the timeout throws inside Send
        /// and is turned into "".
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// 发送请求，成功时用 read 读出应答（默认读为文本）
        /// </summary>
        private static string Send(HttpMethod method, string url, HttpContent content, Func<HttpContent, string> read = null)
        {
            try
            {
                // A URL without a scheme separator counts as relative. A schoolUrl ending in "/"
                // plus "/api" yields a single slash between them. When schoolUrl is null the URL
                // stays relative, the send throws, and the catch returns "".
                if (!url.Contains("://"))
                    url = (UserLogin.schoolUrl ?? "").TrimEnd('/') + url;
                using (var request = new HttpRequestMessage(method, url) { Content = content })
                {
                    // The token is read on every call, so requests made before login go out
                    // without an Authorization header.
                    if (!string.IsNullOrEmpty(UserLogin.accessToken))
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", UserLogin.accessToken);
                    using (var response = client.Send(request))
                    {
                        // Error bodies are discarded, so a 4xx or 5xx reply looks the same to
                        // callers as a network failure.
                        if (!response.IsSuccessStatusCode)
                            return "";
                        // The custom reader runs while the response is still open, which
                        // DownloadFile needs in order to read the bytes.
                        return read == null ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : read(response.Content);
                    }
                }
            }
            catch
            {
                // Exceptions thrown by read are caught here too, so a failed disk write in
                // DownloadFile also yields "".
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
            // A null body is sent as an empty form. The string is sent as given, so it must
            // already be URL-encoded.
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
                // The whole file is loaded into memory first. A missing or unreadable file throws
                // here and becomes "" in the catch below.
                var file = new ByteArrayContent(File.ReadAllBytes(localPath));
                file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The part is named "file" and carries only the file name, without its directory.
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
            return Send(HttpMethod.Get, url, null, body =>
            {
                // An absolute address is used as is. A relative one such as "Head" becomes
                // savepath/Head.
                string dir = Path.IsPathRooted(address) ? address : Path.Combine(SQLiteConnect.savepath, address);
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, name);
                // Any existing file with the same name is overwritten, and the saved path is
                // returned in place of the body.
                File.WriteAllBytes(path, body.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                return path;
            });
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
