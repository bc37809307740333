using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using SmartCampusBLL;
using SmartCampusModel;

namespace SmartCampus.Tests
{
    /// <summary>
    /// Starts the campus server stand-in on a free loopback port, points config.json's HttpUrl at it
    /// and picks the school as the login window does (UserLogin.schoolUrl = apiUrl).
    /// </summary>
    public abstract class ServerTestBase : IDisposable
    {
        protected readonly WebApplication server;

        protected ServerTestBase()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            server = Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            File.WriteAllText("config.json", "{\"HttpUrl\":\"" + server.Urls.First() + "\"}");
            UserLogin.accessToken = null;
            UserLogin.schoolUrl = null;
            Schoollst school = AccountManage.GetSchoolPrivate().data.First(s => s.id == 1);
            UserLogin.schoolUrl = school.apiUrl;
            UserLogin.schoolid = school.id.ToString();
        }

        /// <summary>Logs in as the login window does: token cleared, then /Token, CurrentInfo, school role.</summary>
        protected string LogIn(string phone = "13800000001", string password = "123456")
        {
            UserLogin.accessToken = null;
            string result = AccountManage.Login("grant_type=password&username=" + Uri.EscapeDataString(phone) + "&password=" + Uri.EscapeDataString(password));
            if (result == "1")
            {
                AccountManage.GetCurrentInfo();
                AccountManage.GetCurrentSchoolRole();
            }
            return result;
        }

        public void Dispose()
        {
            File.Delete("config.json");
            UserLogin.accessToken = null;
            server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
