using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SmartCampusBLL;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;
using Xunit;

namespace SmartCampus.Tests
{
    /// <summary>Login, account and contacts jobs through AccountManage, as the login and main windows call it.</summary>
    public class AccountTests : ServerTestBase
    {
        [Fact]
        public void LogInStoresTheToken()
        {
            Assert.Equal("1", LogIn());
            Assert.False(string.IsNullOrEmpty(UserLogin.accessToken));
            Assert.Equal("1001", UserLogin.nameid);
            Assert.Equal("王老师", UserLogin.name);
            Assert.Equal("1", UserLogin.schoolid);
        }

        [Fact]
        public void WrongPasswordShowsTheServersError()
        {
            Assert.Equal("用户名或密码错误", LogIn(password: "wrong"));
            Assert.Null(UserLogin.accessToken);
        }

        [Fact]
        public void CallsWithoutTokenAreRefused()
        {
            Assert.Equal(0, AccountManage.GetClassRoomList().status);
        }

        [Fact]
        public void ForgotPasswordResetsItWithTheCaptcha()
        {
            Assert.Equal("1", AccountManage.ChangePhoneCaptcha("13800000002"));
            string captcha = Store.SentCaptchas["13800000002"];
            Assert.Equal("0", AccountManage.SetReSetpass("000000" == captcha ? "111111" : "000000", "13800000002", ""));
            Assert.Equal("1", AccountManage.SetReSetpass(captcha, "13800000002", ""));
            Assert.Equal("1", AccountManage.SetReSetpass(captcha, "13800000002", "new&pass+1"));
            Assert.Equal("用户名或密码错误", LogIn("13800000002", "654321"));
            Assert.Equal("1", LogIn("13800000002", "new&pass+1"));
        }

        [Fact]
        public void EditedProfileIsReadBack()
        {
            LogIn();
            var info = new Dictionary<string, string> { { "user_id", UserLogin.nameid }, { "name", "王明" }, { "sex", "2" }, { "address", "北京路1号" }, { "homephone", "" }, { "schoolId", UserLogin.schoolid } };
            Assert.Equal("1", AccountManage.ChangeInfo(PackReflectionEntity.DictionaryJson(info)));
            CurrentInfo current = AccountManage.GetCurrentInfo();
            Assert.Equal("王明", current.data.name);
            Assert.Equal(2, UserLogin.sex);
            Assert.Equal("北京路1号", UserLogin.address);
        }

        [Fact]
        public void ChangePasswordNeedsTheOldOne()
        {
            LogIn();
            string Change(string old) => AccountManage.ChangePassword(PackReflectionEntity.DictionaryJson(new Dictionary<string, string> { { "oldPassword", old }, { "newPassword", "abc999" }, { "confirmPassword", "abc999" } }));
            Assert.Equal("0", Change("nope"));
            Assert.Equal("1", Change("123456"));
            Assert.Equal("1", LogIn(password: "abc999"));
        }

        [Fact]
        public void UploadedAvatarIsDownloaded()
        {
            LogIn();
            SQLiteConnect.savepath = Path.Combine(Path.GetTempPath(), "sc-avatar-" + System.Guid.NewGuid().ToString("N"));
            string local = Path.Combine(Path.GetTempPath(), "我的 face.png");
            File.WriteAllBytes(local, new byte[] { 137, 80, 78, 71, 1, 2, 3 });
            string url = JObject.Parse(AccountManage.UploadFace(local))["data"][0].ToString();
            string dir = EncrytAnddecryt.MD5Encrypt(UserLogin.nameid);
            // saved and reopened, as PerInfo does, under the part of the URL after the last '/'
            string name = url.Substring(url.LastIndexOf("/") + 1);
            Assert.Equal(name, System.Uri.UnescapeDataString(name));
            AccountManage.GetHeadImage(url, name, dir);
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(SQLiteConnect.savepath, dir, name)));
        }

        [Fact]
        public void TeacherGroupsListTheirTeachers()
        {
            LogIn();
            TeacherGroupList groups = AccountManage.GetTeacherGroupList();
            GroupList chinese = groups.data.Single(g => g.isClass == 0 && g.group_name == "语文组");
            Assert.Equal(UserLogin.schoolid, chinese.school_id.ToString());
            TeacherList teachers = AccountManage.GetTeacherList(chinese.group_id);
            Assert.Equal("王老师", teachers.data.Single().name);
            Assert.Equal("13800000001", teachers.data.Single().teacher_mobile);
        }

        [Fact]
        public void ClassMembersAndParentsOfOwnClassOnly()
        {
            LogIn();
            StudentList members = AccountManage.GetStudentList(PackReflectionEntity.DictionaryJson(new Dictionary<string, string> { { "classId", "1" }, { "showStudent", "true" } }));
            Assert.Equal(new[] { "张小明", "赵小红" }, members.data.Where(s => s.type == 2).Select(s => s.name));
            Assert.Equal("没有权限获取该班级信息", AccountManage.GetStudentList("{\"classId\":\"2\",\"showStudent\":\"true\"}").message.ToString());
            ParentList parents = AccountManage.GetParentList(App_CurrentClass());
            Assert.Equal(new[] { "张爸爸", "赵妈妈" }, parents.data.Select(p => p.name));
        }

        string App_CurrentClass() => AccountManage.GetCurrentInfo().data.teachClass[0].classId.ToString();

        [Fact]
        public void CustomGroupsListTheirMembers()
        {
            LogIn();
            DefinedGroup groups = AccountManage.GetDefinedGroup("1", UserLogin.schoolid);
            CustomGroup group = groups.data.Single();
            Assert.Equal("家委会", group.groupName);
            DefinedGroupNum members = AccountManage.GetDefinedGroupNum(group.groupId.ToString());
            Assert.Equal(new[] { "张爸爸", "赵妈妈" }, members.data.Select(m => m.name));
        }

        [Fact]
        public void WalkingClassesListTheirStudents()
        {
            LogIn();
            GoClassList course = AccountManage.GetWalkingStudyLst(UserLogin.schoolid).data.Single();
            Assert.Equal(2, course.studentCount);
            GoClassStudent students = AccountManage.PostWalkingStudyLst(PackReflectionEntity.DictionaryJson(new Dictionary<string, string> { { "pageIndex", "1" }, { "courseid", course.id.ToString() }, { "schoolId", UserLogin.schoolid } }));
            Assert.Equal(new[] { "张小明", "陈小刚" }, students.data.studentList.Select(s => s.studentName));
            Assert.Equal("13900000003", students.data.studentList[1].parentMobile);
        }

        [Fact]
        public void TodaysAndPastTasks()
        {
            LogIn();
            string Query(string status, string size) => PackReflectionEntity.DictionaryJson(new Dictionary<string, string> { { "pageIndex", "1" }, { "pageSize", size }, { "status", status }, { "today", "2026-12-13T00:00:00" }, { "schoolId", UserLogin.schoolid } });
            TaskModel today = AccountManage.GetListPageTask(Query("2", "1"));
            Assert.Equal(2, today.data.pageCount);
            Assert.Equal(2, today.data.recordCount);
            today = AccountManage.GetListPageTask(Query("2", today.data.recordCount.ToString()));
            Assert.Equal(new[] { "期中考试安排", "请假审批" }, today.data.dataList.Select(t => t.taskName));
            Assert.Equal("officread", JObject.Parse(today.data.dataList[0].remindBody)["NoticeType"].ToString());
            Assert.Equal("开学通知", AccountManage.GetListPageTask(Query("1", "10")).data.dataList.Single().taskName);
        }

        [Fact]
        public void AppVersionIsReported()
        {
            Assert.Equal("109", AccountManage.AppVersion().data.verNo);
        }

        [Fact]
        public void EmptyReplyIsAFailedLogin()
        {
            UserLogin.schoolUrl = "http://127.0.0.1:9";
            Assert.Equal("登录失败", LogIn());
        }

        [Fact]
        public void TokenNotFirstIsStored()
        {
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using var other = new System.Net.HttpListener();
            other.Prefixes.Add(url);
            other.Start();
            var answer = System.Threading.Tasks.Task.Run(() =>
            {
                var ctx = other.GetContext();
                byte[] body = System.Text.Encoding.UTF8.GetBytes("{\"token_type\":\"bearer\",\"access_token\":\"abc\"}");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            UserLogin.schoolUrl = url.TrimEnd('/');
            UserLogin.accessToken = null;
            Assert.Equal("1", AccountManage.Login("grant_type=password&username=13800000001&password=123456"));
            Assert.Equal("abc", UserLogin.accessToken);
            answer.Wait();
        }
    }
}
