using System;
using SmartCampusCommon;
using SmartCampusNimSDK;

namespace SmartCampusAPI
{
    public class Account
    {
        /// <summary>
        /// Never assigned anywhere in this class, so it stays empty and every method that prefixes
        /// it sends only the relative path from CampusApi. Only GetListSchoolPrivate and AppVersion
        /// use the configured base address through the http property.
        /// </summary>
        static string httpurl = "";
        /// <summary>
        /// Read from ConfigReader on every access rather than cached, so a change to the configured
        /// address applies to the next request that uses this property.
        /// </summary>
        public static string http
        {
            get { return ConfigReader.GetHttpUrl(); }
          
        }
        

        /// <summary>
        /// 手机号登录
        /// </summary>
        /// <param name="userpwd"></param>
        /// <returns></returns>
        public static string PostLogin(string userpwd)
        {
            // The body is passed to SendPost as given. The caller builds the full credential
            // payload, and the raw response string is returned for the caller to parse.
            return HttpHelper.SendPost(httpurl + CampusApi.Login, userpwd);
        }
        /// <summary>
        /// ScanLoginCode二维码扫描登录
        /// </summary>
        /// <param name="userpwd"></param>
        /// <returns></returns>
        public static string LoginCode(string userpwd)
        {
            // Uses SendPost like phone login, not the JSON variant, so the payload keeps the same
            // form as PostLogin.
            return HttpHelper.SendPost(httpurl + CampusApi.ScanLoginCode, userpwd);
        }


        /// <summary>
        /// 获取当前的角色
        /// </summary>
        /// <returns></returns>
        public static string PostCurrentSchoolRole()
        {
            // The empty body means the server works out the role from the session or token that
            // HttpHelper sends, not from anything passed here.
            return HttpHelper.SendPost(httpurl + CampusApi.CurrentSchoolRole, "");
        }


        /// <summary>
        /// 获取当前用户信息
        /// </summary>
        /// <returns></returns>
        public static string PostCurrentInfo()
        {
            return HttpHelper.SendPost(httpurl + CampusApi.CurrentInfo, "");
        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        /// <param name="adres"></param>
        /// <returns></returns>
        public static string GetDownloadImage(string url,string name,string adres)
        {
            // No base address is prefixed, so url must already be absolute. name and adres are
            // passed straight through as the file name and local target.
            return HttpHelper.downloadImage(url,name,adres);
        }


        /// <summary>
        /// 修改用户资料
        /// </summary>
        /// <param name="useridInfo"></param>
        /// <returns></returns>
        public static string PostChangeInfo(string useridInfo)
        {
            // The caller supplies the serialized JSON. SendPostJson is used here, unlike the plain
            // SendPost used by login.
            return HttpHelper.SendPostJson(httpurl + CampusApi.ChangeInfo, useridInfo);
        }

        /// <summary>
        /// 密码修改
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public static string PostChangePassword(string pwd)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.ChangePassword, pwd);
        }

        /// <summary>
        /// 获得验证码
        /// </summary>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public static string GetPhoneCaptcha(string mobile)
        {
            // mobile is appended to the query as given. With mobile "13800000000" the path becomes
            // "/api/Account/ChangePhoneCaptcha?mobile=13800000000".
            return HttpHelper.SendGet(httpurl + CampusApi.ChangePhoneCaptcha + "?mobile=" + mobile);
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="captcha"></param>
        /// <param name="mobile"></param>
        /// <param name="pass"></param>
        /// <returns></returns>
        public static string SetReSetpass(string captcha, string mobile, string pass)
        {
            // All three values go URL-encoded into the query string in the order captcha, mobile, pass.
            // The captcha must come from an earlier GetPhoneCaptcha call for the same mobile.
            return HttpHelper.SendGet(httpurl + CampusApi.ReSetpass + "?captcha=" + Uri.EscapeDataString(captcha) + "&mobile=" + Uri.EscapeDataString(mobile) + "&pass=" + Uri.EscapeDataString(pass));
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static string PostUploadFace(string face)
        {
            // face is handed to UploadFile unchanged as the file argument. It goes to the shared
            // UploadFile endpoint in CampusApi.
            return HttpHelper.UploadFile(httpurl + CampusApi.UploadFace, face);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public static string DownloadFile(string url, string name, string address)
        {
            // Like GetDownloadImage, url is used as given with no base address.
            return HttpHelper.DownloadFile(url, name, address);
        }

        #region 云盘
        /// <summary>
        /// 获的个人的资料根目录的id和名称
        /// </summary>
        /// <returns></returns>
        public static string GetPerYunPan()
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GetYunPan);
        }

        /// <summary>
        /// 进入个人云盘，获得制定文件夹里面的文件夹和文件
        /// </summary>
        /// <returns></returns>
        public static string GetYunpanList()
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GetYunpanList);
        }
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="strdata"></param>
        /// <returns></returns>
        public static string PostFileMoveTo(string strdata)
        {

            return HttpHelper.SendPostJson(httpurl + CampusApi.FileMoveTo, strdata);
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileGuid"></param>
        /// <returns></returns>
        public static string PostDeleteFile(string fileGuid)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.DeleteFile, fileGuid);
        }

        /// <summary>
        /// 班级云盘删除文件夹
        /// </summary>
        /// <param name="fileids"></param>
        /// <returns></returns>
        public static string GetProDelete(string fileids)
        {
            // fileids must already be a complete query fragment, such as "ids=1,2", because only
            // "?" is inserted before it.
            return HttpHelper.SendGet(httpurl + CampusApi.ProDelete + "?" + fileids);
        }
        /// <summary>
        /// 资料提交接口
        /// </summary>
        /// <param name="fileGuid"></param>
        /// <returns></returns>
        public static string PostPostFileTo(string fileGuid)
        {
            return HttpHelper.SendPost(httpurl + CampusApi.PostFileTo, fileGuid);
        }
        /// <summary>
        /// 文件
        /// </summary>
        /// <param name="fileGuid"></param>
        /// <returns></returns>
        public static string PostUploadFileText(string fileGuid)
        {
            return HttpHelper.SendPost(httpurl + CampusApi.UploadFileText, fileGuid);
        }
        /// <summary>
        /// 预览
        /// </summary>
        /// <param name="fileGuid"></param>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string GetUploadFileText(string fileGuid,string schoolid)
        {
            // fileGuid and schoolid are appended directly after the path, with no "?" or separator
            // added, so the caller's values must carry any needed delimiters.
            return HttpHelper.SendGet(httpurl + CampusApi.Change2Swf +fileGuid + schoolid);
        }


        /// <summary>
        /// 班级云盘文件夹修改
        /// </summary>
        /// <param name="newname"></param>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string PostProEditFolder(string newname, string schoolid)
        {
            // Only newname is sent. Its JSON must carry every field the endpoint needs.
            return HttpHelper.SendPostJson(httpurl + CampusApi.ProEditFolder, newname);
        }

        /// <summary>
        /// 班级云盘文件夹创建
        /// </summary>
        /// <param name="newname"></param>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string PostProAddFolder(string newname, string schoolid)
        {
            // As with PostProEditFolder, only the JSON in newname is posted.
            return HttpHelper.SendPostJson(httpurl + CampusApi.ProAddFolder, newname);
        }


        /// <summary>
        /// 根据文件id删除
        /// </summary>
        /// <param name="nameid"></param>
        /// <returns></returns>
        public static string GetDeleteFolder(string nameid)
        {
            // nameid fills the ids query value as given.
            return HttpHelper.SendGet(httpurl + CampusApi.DeleteFolder + "?ids=" + nameid);
        }


        /// <summary>
        /// 当前班级云盘上传文件
        /// </summary>
        public static string PostPanUploadFiles(string userid, string schoolid,string address)
        {
            // The identifiers travel in the query string, while address is the local path of the
            // file to upload. The returned string is what PostProUploadFiles then confirms.
            return HttpHelper.UploadFile(httpurl + CampusApi.PanUploadFiles + "?userid=" + userid + "&schoolid=" + schoolid, address);

        }

        /// <summary>
        /// 班级云盘文件确认接口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PostProUploadFiles(string data)
        {
            // This confirms files uploaded through PostPanUploadFiles. data is the whole JSON body.
            return HttpHelper.SendPostJson(httpurl + CampusApi.ProUploadFiles, data);
        }

        /// <summary>
        /// 班级云盘创建文件夹
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PostClassAddFolder(string data)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.ClassAddFolder, data);
        }

        /// <summary>
        /// 班级云盘修改文件夹
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PostClassEditFolder(string data)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.ClassEditFolder, data);
        }

        /// <summary>
        /// 创建班级云盘中上传文件
        /// </summary>
        public static string PostClassPanUploadFiles(string userid, string classid, string schoolid, string address)
        {
            // Same pattern as PostPanUploadFiles with classid added. For example, ("u1","c2","s3")
            // gives "?userid=u1&classid=c2&schoolid=s3".
            return HttpHelper.UploadFile(httpurl + CampusApi.ClassPanUploadFiles + "?userid=" + userid + "&classid=" + classid + "&schoolid=" + schoolid, address);

        }

        /// <summary>
        /// 班级云盘文件确认接口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PostClassUploadFiles(string data)
        {
            // This confirms uploads from PostClassPanUploadFiles, posting to
            // CampusApi.UploadFiles.
            return HttpHelper.SendPostJson(httpurl + CampusApi.UploadFiles, data);
        }

        /// <summary>
        /// 根据ID查找本地个人云盘
        /// </summary>
        /// <param name="PersonalYun"></param>
        /// <returns></returns>
        public static string GetSearchPersonalYun(string PersonalYun)
        {
            // PersonalYun must be a prebuilt query fragment, since only "?" is inserted.
            return HttpHelper.SendGet(httpurl + CampusApi.Personals + "?" + PersonalYun);
        }

        /// <summary>
        /// 获得公共资源
        /// </summary>
        /// <param name="PublicYunInfo"></param>
        /// <returns></returns>
        public static string GetPublicInfo(string PublicYunInfo)
        {
            // PublicYunInfo must be a prebuilt query fragment, since only "?" is inserted.
            return HttpHelper.SendGet(httpurl + CampusApi.PublicInfo + "?" + PublicYunInfo);
        }
        /// <summary>
        /// 获得校本资源
        /// </summary>
        /// <param name="SchoolCloud"></param>
        /// <returns></returns>
        public static string GetSchoolCloudPan(string SchoolCloud)
        {
            // This overload takes a prebuilt query. The int overload below builds one with search
            // fixed at 0.
            return HttpHelper.SendGet(httpurl + CampusApi.SchoolCloudPan + "?" + SchoolCloud);
        }
        /// <summary>
        /// 获得列表
        /// </summary>
        /// <param name="folderid"></param>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string GetSchoolCloudPan(int folderid, string schoolid)
        {
            // Example: (5, "abc") requests
            // "/api/CloudPan/SchoolCloudPan?folderId=5&search=0&schoolid=abc".
            return HttpHelper.SendGet(httpurl + CampusApi.SchoolCloudPan + "?folderId=" + folderid + "&search=0" + "&schoolid=" + schoolid);
        }

        /// <summary>
        /// 获得的学员云盘的资料根目录的id和名称
        /// </summary>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string GetSchoolYunPanNew(string schoolid)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GetSchoolYunPanNew + "?schoolid=" + schoolid);
        }

        /// <summary>
        /// 添加校本文件夹
        /// </summary>
        /// <param name="newschoolfile"></param>
        /// <returns></returns>
        public static string PostAddSchoolFolder(string newschoolfile)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.AddSchoolFolder, newschoolfile);
        }


        /// <summary>
        /// 创建校本资源中上传文件
        /// </summary>
        public static string GetSchoolPanUploadFiles(string userid, string schoolid, string address)
        {
            // Upload step for school files. The result is confirmed through PostSchoolUploadFiles.
            return HttpHelper.UploadFile(httpurl + CampusApi.SchoolPanUploadFiles + "?userid=" + userid + "&schoolid=" + schoolid, address);

        }


        /// <summary>
        /// 校本云盘文件确认接口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PostSchoolUploadFiles(string data)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.SchoolUploadFiles, data);
        }


        /// <summary>
        /// 删除文件接口
        /// </summary>
        /// <param name="fileGuid"></param>
        /// <param name="ids"></param>
        /// <returns></returns>

        public static string GetSchoolFileDelete(string fileGuid, string ids)
        {
            // Only ids reaches the request.
            return HttpHelper.SendGet(httpurl + CampusApi.SchoolFileDelete + "?ids=" + ids);
        }

        /// <summary>
        /// 删除文件夹接口
        /// </summary>
        /// <param name="fileGuid"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static string GetDeleteSchoolFolder(string fileGuid, string ids)
        {
            // Only ids reaches the request.
            return HttpHelper.SendGet(httpurl + CampusApi.DeleteSchoolFolder + "?ids=" + ids);
        }

        /// <summary>
        /// 编辑文件夹接口
        /// </summary>
        /// <param name="editfolder"></param>
        /// <returns></returns>
        public static string PostEditSchoolFolder(string editfolder)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.EditSchoolFolder, editfolder);
        }

        /// <summary>
        /// 复制移动文件
        /// </summary>
        /// <param name="copyormove"></param>
        /// <returns></returns>
        public static string PostJsonMoveOrCopy(string copyormove)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.MoveOrCopy, copyormove);
        }

        /// <summary>
        /// 回收站
        /// </summary>
        /// <param name="folderid"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public static string GetPersonalRecycleBin(string folderid, string search)
        {
            // Both values go into the query as given, in the order folderId then search.
            return HttpHelper.SendGet(httpurl + CampusApi.PersonalRecycleBin + "?folderId=" + folderid + "&search=" + search);
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <returns></returns>
        public static string GetEmptyRecycleBin()
        {
            return HttpHelper.SendGet(httpurl + CampusApi.EmptyRecycleBin);
        }
        #endregion

        /// <summary>
        /// 获取自定义群组数
        /// </summary>
        /// <param name="usertype"></param>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string GetDefinedGroup(string usertype, string schoolid)
        {
            // usertype and schoolid go into the query in that order.
            return HttpHelper.SendGet(httpurl + CampusApi.GetCusGroupLevel + "?usertype=" + usertype + "&schoolid=" + schoolid);
        }
        /// <summary>
        /// 自定义群组ID对应的成员
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public static string GetDefinedGroupNum(string groupid)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GetCusGroupMember + "?GroupId=" + groupid);
        }
        /// <summary>
        /// 学员辅导
        /// </summary>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string GetWalkingStudyLst(string schoolid)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GetWalkingStudyLst + "?schoolid=" + schoolid);
        }

        /// <summary>
        /// 学员辅导二级菜单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PostWalkingStudyLst(string data)
        {
            // Unlike GetWalkingStudyLst, this posts a JSON body rather than a query string.
            return HttpHelper.SendPostJson(httpurl + CampusApi.GetWalkingStudyStu, data);
        }

        /// <summary>
        /// 编辑学员
        /// </summary>
        /// <param name="stuid"></param>
        /// <returns></returns>
        public static string GetAStudent(string stuid)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GetAStudent + "?studentid=" + stuid);
        }
        /// <summary>
        /// 班级信息列表
        /// </summary>
        /// <returns></returns>
        public static string PostClassRoomList()
        {
            return HttpHelper.SendPost(httpurl + CampusApi.ClassRoomList, "");
        }

        /// <summary>
        /// 获得学生的数目
        /// </summary>
        /// <returns></returns>
        public static string PostJsonStudentList(string data)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.ClassRoomMembers, data);
        }

        /// <summary>
        /// 获得家长数量
        /// </summary>
        /// <returns></returns>
        public static string GetParentList(string classid)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.ClassParentList + "?ClassId=" + classid);
        }
        /// <summary>
        /// 获得教师
        /// </summary>
        /// <returns></returns>
        public static string PostTeacherList()
        {
            // The body is sent as null rather than an empty string.
            return HttpHelper.SendPost(httpurl + CampusApi.ShoolGroupClass, null);
        }
        /// <summary>
        /// 获得这个班级的教师
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public static string GetTeacher(string groupid)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.GroupTeacherList + "?GroupId=" + groupid);
        }
        /// <summary>
        /// 获取最新私信
        /// </summary>
        /// <returns></returns>
        public static string GetListSchoolPrivate()
        {
            // Uses the http property, so this request carries the configured base address from
            // ConfigReader.
            return HttpHelper.SendGet(http + CampusApi.GetListSchoolPrivate);
        }

        /// <summary>
        /// 老师布置任务列表
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public static string PostGetListPageTask(string task)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.GetListPageTask, task);
        }
        /// <summary>
        /// 获取公文详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="schoolid"></param>
        /// <returns></returns>
        public static string GetModel(string id, string schoolid)
        {
            // Note the query key casing "schoolId" here compared with "schoolid" elsewhere. The
            // server's expected key is kept exactly.
            return HttpHelper.SendGet(httpurl + CampusApi.GetModel + "?id=" + id + "&schoolId=" + schoolid);
        }

        /// <summary>
        /// 得到设置前问
        /// </summary>
        /// <param name="id"></param>
        /// <param name="formmanage"></param>
        /// <returns></returns>
        public static string SettingShow(string id, string formmanage)
        {
            // id and formmanage are appended in that order.
            return HttpHelper.SendGet(httpurl + CampusApi.SettingShow + "?id=" + id + "&formmanage=" + formmanage);
        }

        /// <summary>
        /// 公文同意
        /// </summary>
        /// <param name="official"></param>
        /// <returns></returns>
        public static string PostAgreeOfficial(string official)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.AgreeOfficial, official);
        }

        /// <summary>
        /// 公文不同意
        /// </summary>
        /// <param name="official"></param>
        /// <returns></returns>
        public static string PostRefuseOfficial(string official)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.RefuseOfficial, official);
        }

        /// <summary>
        /// 公文已读
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetReadOfficial(string id)
        {
            return HttpHelper.SendGet(httpurl + CampusApi.ReadOfficial + "?id=" + id);
        }


        #region 考试相关

        /// <summary>
        /// The id is posted as the JSON body, not as a query value.
        /// </summary>
        public static string GetExamine(string id)
        {
            return HttpHelper.SendPostJson(httpurl + CampusApi.GetExamine, id);
        }
        #endregion

        /// <summary>
        /// 调用系统菜单
        /// </summary>
        /// <param name="schoolid"></param>
        /// <param name="logintype"></param>
        /// <returns></returns>
        public static string PostUserMenuList(string schoolid, string logintype)
        {
            // The parameters travel in the query string while the JSON body is empty. For example,
            // ("s1","2") gives "?schoolId=s1&loginType=2".
            return HttpHelper.SendPostJson(httpurl + CampusApi.GetUserMenuList + "?schoolId=" + schoolid + "&loginType=" + logintype, "");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <returns></returns>
        public static string AppVersion()
        {
            // The appType value is fixed at 2, and the configured base address is used through the
            // http property.
            return HttpHelper.SendGet(http + CampusApi.AppVersion + "?appType=2");
        }

    }
}
