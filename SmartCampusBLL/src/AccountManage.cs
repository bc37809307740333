/*
 * Wraps the SmartCampusAPI Account calls for login, profile, personal, class and school cloud
 * drives, contacts, student lists, work forms and app version. Nearly every method forwards its
 * arguments to one Account call. It then either returns the reply string untouched, or turns it
 * into a SmartCampusModel type with PackReflectionEntity.Deserialize. The class keeps no state of
 * its own. Login, GetCurrentInfo and GetCurrentSchoolRole are the only methods that write shared
 * state, storing the token, the profile fields and the school id in the static UserLogin fields.
 * Methods that answer with a ReturnState reduce it to its status converted to a string.
 */
using System;
using System.Collections.Generic;
using SmartCampusModel;
using SmartCampusTool;
using SmartCampusAPI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SmartCampusBLL
{
    /// <summary>
    /// 账户管理
    /// </summary>
    public class AccountManage
    {
        //用户登录
        public static string Login(string userpwd)
        {
            // ss starts empty so the catch block has a value to return: "" when PostLogin itself
            // throws, or the raw reply when parsing or reading it fails.
            string ss = "";
            try
            {
                ss = Account.PostLogin(userpwd);
                // An empty reply is reported as a failure message here instead of being handed to
                // JObject.Parse.
                if (ss == "")
                {
                    return "登录失败";
                }
                JObject jo1 = JObject.Parse(ss);

                // The checks run in a fixed order and the first property found wins. A reply
                // holding both "error" and "access_token" returns the error text, and no token is
                // stored.
                if (jo1.Property("error") != null)//返回状态信息
                {
                    return jo1["error"].ToString();//错误信息
                }
                else if (jo1.Property("status") != null)
                {
                    // The "status" value is returned as text, so the caller gets the server's
                    // status rather than "1".
                    return jo1["status"].ToString();//错误信息
                }
                else if (jo1.Property("message") != null)//返回状态信息
                {
                    return jo1["message"].ToString();//错误信息
                }
                else if (jo1.Property("access_token") != null)//token
                {
                    // The token is stored only when none is held yet. A later successful login
                    // still returns "1", but the earlier non-empty token is kept.
                    if (UserLogin.accessToken == null || UserLogin.accessToken == "")//保存token
                    {
                        UserLogin.accessToken = jo1["access_token"].ToString();
                    }
                    // "1" is the success marker. Every other return value from Login is message
                    // text or a raw reply.
                    return "1";
                }

                // Reached when the reply is a JSON object that carries none of the four expected
                // properties.
                return "登录失败";
            }
            catch (Exception)
            {
                // The caught exception is discarded. The caller sees either "" or the unparsed
                // reply, and cannot tell this path apart from a server message.
                return ss;//默认错误
            }
        }
        //发送短信
        public static string LoginCode(string userpwd)
        {
            return "";
        }
        
        //获取用户信息
        public static CurrentInfo GetCurrentInfo()
        {
            //获取数据
            string postdata = Account.PostCurrentInfo();
            //反序列化
            CurrentInfo curr = PackReflectionEntity.Deserialize<CurrentInfo>(postdata);
            //存储数据
            UserLogin.nameid = curr.data.id;
            // Together with the id assignment above, this copies the profile into the static
            // UserLogin fields. There is no try/catch here, so if the deserialized object or its
            // data is null, the dereference throws to the caller.
            UserLogin.name = curr.data.name;//姓名
            UserLogin.sex = curr.data.sex;//性别
            UserLogin.mobile = curr.data.mobile;//手机号
            UserLogin.birthday = curr.data.birthday;//出生时间
            UserLogin.address = curr.data.address;//地址
            // The profile's image field is stored under the name headerurl.
            UserLogin.headerurl = curr.data.image;//头像路径
            //返回值
            return curr;
        }
        //获取学校信息
        public static CurrentSchoolRole GetCurrentSchoolRole()
        {
            //获取数据
            string sd = Account.PostCurrentSchoolRole();
            //反序列化
            CurrentSchoolRole curr = PackReflectionEntity.Deserialize<CurrentSchoolRole>(sd);
            //保存数据
            UserLogin.schoolid = curr.data[0].school_id.ToString();//学校首页
            //返回值
            return curr;
        }
        //获取头像
        public static void GetHeadImage(string url,string names,string adres)
        {
             // The three arguments go through in the same order. Nothing is returned, so no
             // outcome is reported from here.
             Account.GetDownloadImage(url, names, adres);
        }
        //完善、修改个人信息
        public static string ChangeInfo(string useridInfo)
        {
            // The reply is always deserialized as a ReturnState, and only its status is passed
            // back, converted to a string.
            string ss = Account.PostChangeInfo(useridInfo);
            ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(ss);     
            return returnInfo.status.ToString();
        }
        //修改密码
        public static string ChangePassword(string pwd)
        {
            // Same pattern as ChangeInfo: the reply is reduced to ReturnState.status as a string.
            string ss = Account.PostChangePassword(pwd);
            ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(ss);
            return returnInfo.status.ToString();
        }
        //验证修改密码、找回密码验证码
        public static string ChangePhoneCaptcha(string mobile)
        {
            // The reply to the captcha request for the given mobile is reduced to its status
            // string, like ChangeInfo.
            string ss = Account.GetPhoneCaptcha(mobile);
            ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(ss);
            return returnInfo.status.ToString();

        }
        //修改密码
        public static string SetReSetpass(string captcha,string mobile,string pass)
        {
            // An empty password is replaced with the literal "Empty" before sending. For example,
            // "" becomes "Empty", while "abc" is sent unchanged.
            string ss = Account.SetReSetpass(captcha, mobile, pass=="" ? "Empty": pass);

            // The reply is parsed as a JObject first to see which shape arrived. It is
            // deserialized into ReturnState only when a "status" property is present.
            JObject jo1 = JObject.Parse(ss);

            // "error" is checked before "status", so a reply carrying both returns "0".
            if (jo1.Property("error") != null)//返回状态信息
            {
                return "0"; 
            }
            else if (jo1.Property("status") != null)//返回状态信息
            {
                ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(ss);
                return returnInfo.status.ToString();
            }
            else
            {
                // A reply with neither property also yields "0", the same value as the error case.
                return "0";
            }
        }

        /// <summary>
        /// 上传头像
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static string UploadFace(string face)
        {
            // The server reply is returned unparsed, so interpreting it is left to the caller.
            return Account.PostUploadFace(face);
        }
        /// <summary>
        /// 下载头像
        /// </summary>
        /// <param name="url">文件在服务器上的文件夹路径</param>
        /// <param name="name">要下载到本地的文件名</param>
        /// <param name="address">本地的完整路径</param>
        /// <returns></returns>
        public static string DownloadFile(string url, string name, string address)
        {
            // The arguments keep the order the method documents: server folder path, local file
            // name, then local full path.
            return Account.DownloadFile(url, name, address);
        }
        //删除项目
        public static string ProDelete(string data)
        {
            // The raw reply string is returned without any parsing.
            return Account.GetProDelete(data);
        }
        #region 个人网盘
        //获取个人网盘文件信息
        public static MyYunPan GetPerYunpan()
        {
            string oper_Lst = Account.GetPerYunPan();//资料库存储类型列表操作
            // The list reply is deserialized into MyYunPan; nothing is stored.
            return PackReflectionEntity.Deserialize<MyYunPan>(oper_Lst);
        }
        //新建和编辑文件夹
        public static ReturnState GetEditFolder(string newname,string schoolid)
        {
            string add = Account.PostProEditFolder(newname, schoolid);
            // Takes the same arguments as GetAddFolder below, but returns a deserialized
            // ReturnState, where GetAddFolder returns the raw string.
            return PackReflectionEntity.Deserialize<ReturnState>(add);
        }
        //新建文件夹
        public static string GetAddFolder(string newname,string schoolid)
        {
            // The raw reply goes back to the caller.
            return Account.PostProAddFolder(newname, schoolid);
        }
        //删除文件
        public static string ProDeleteFolder(string nameid)
        {
            // Single-argument pass-through; the reply string is not inspected.
            return Account.GetDeleteFolder(nameid);
        }
        //文件移动复制到文件夹内             
        public static string FileMoveTo(string data)
        {
            // data is forwarded as given and the reply returned unparsed.
            return Account.PostFileMoveTo(data);
        }
        /// <summary>
        /// 删除个人文件
        /// </summary>
        /// <param name="fileguid"></param>
        /// <returns></returns>
        public static string DeleteFile(string fileguid)
        {
            // The file guid is forwarded and the raw reply returned.
            return Account.PostDeleteFile(fileguid);
        }
        //文件重命名
        public static string PostFileTo(string fileguid)
        {
            // The argument is forwarded whole to PostPostFileTo and the raw reply returned.
            return Account.PostPostFileTo(fileguid);
        }

        //班级文件夹添加
        public static string ClassAddFolder(string data)
        {
            // Class folder create and edit each take one prepared data string and return the raw
            // reply.
            return Account.PostClassAddFolder(data);
        }
        //班级文件夹编辑
        public static string ClassEditFolder(string data)
        {
            return Account.PostClassEditFolder(data);
        }
        //班级云盘文件上传
        public static UploadBackInfo ClassPanUploadFiles(string userid, string classid, string schoolid, string address)
        {
            // The upload reply is deserialized into UploadBackInfo. This pairs with
            // ClassUploadFiles below, which is marked as the save step for class drive files.
            return PackReflectionEntity.Deserialize<UploadBackInfo>(Account.PostClassPanUploadFiles(userid, classid, schoolid, address));
        }
        //班级云盘保存文件
        public static string ClassUploadFiles(string fileguid)
        {
            // The raw save reply is returned.
            return Account.PostClassUploadFiles(fileguid);
        }
        /// <summary>
        /// 个人网盘文件上传
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="schoolid"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public static UploadBackInfo PostPanUploadFiles(string userid,string schoolid,string address)
        {
            // The personal-drive counterpart of ClassPanUploadFiles without a class id. It
            // deserializes into the same UploadBackInfo model.
            return PackReflectionEntity.Deserialize<UploadBackInfo>(Account.PostPanUploadFiles(userid,schoolid,address));
        }
        /// <summary>
        /// 上传文件到对应目录中
        /// </summary>
        /// <param name="datainfo"></param>
        /// <returns></returns>
        public static string PostProUploadFiles(string datainfo)
        {
            // datainfo is forwarded as-is and the raw reply returned.
            return Account.PostProUploadFiles(datainfo);
        }

        /// <summary>
        /// 个人网盘文件搜索
        /// 搜索文件,id=>如果传入值不是-1,仅在对应文件夹中检索
        /// </summary>
        /// <param name="datainfo"></param>
        /// <returns></returns>
        public static SearchPersonalCloud GetSearchPerYun(string datainfo)
        {

          
            // The search reply is deserialized into SearchPersonalCloud, the same model
            // GetSchoolCloud uses.
            string search_lst = Account.GetSearchPersonalYun(datainfo);//获取搜索列表
            return PackReflectionEntity.Deserialize<SearchPersonalCloud>(search_lst);
          
           
           
        }

        /// <summary>
        /// 直接搜索
        /// </summary>
        /// <returns></returns>
        public static SearchPublicYun GetPublicYun(string datainfo)
        {
            string search_lst = Account.GetPublicInfo(datainfo);
            // The reply is deserialized into SearchPublicYun.
            return PackReflectionEntity.Deserialize<SearchPublicYun>(search_lst);
        }

        /// <summary>
        /// 学校网盘文件检索
        /// id=-1
        /// type=我的文件，我的收藏，我的回收站，
        /// 文件夹检索
        /// </summary>
        /// <param name="datainfo"></param>
        public static SearchPersonalCloud GetSchoolCloud(string datainfo)
        {
            // This uses the string overload of Account.GetSchoolCloudPan. SchoolCloudPan below
            // calls the int folder id plus school id overload instead.
            string schoolfolder = Account.GetSchoolCloudPan(datainfo);
            return PackReflectionEntity.Deserialize<SearchPersonalCloud>(schoolfolder);
        }

        #endregion

        #region 修改学校云盘接口
        //获取学校网盘文件列表
            public static SchoolYunPan SchoolCloudPan(int folderid,string schoolid)
            {
                // The folder id is passed as an int together with the school id, and the reply is
                // deserialized into SchoolYunPan.
                string lstSchool = Account.GetSchoolCloudPan(folderid,schoolid);
                return PackReflectionEntity.Deserialize<SchoolYunPan>(lstSchool);
            }

            /******************学校网盘接口新***********************/
            //学校网盘文件列表  搜索功能请传folderId为-1
            public static NewYunPan GetSchoolYunNew(string schoolid)
            {
                // Only the school id is sent; the reply becomes a NewYunPan.
                string post = Account.GetSchoolYunPanNew(schoolid);
                return PackReflectionEntity.Deserialize<NewYunPan> (post);
                
            }
            //新建和编辑文件夹
            public static string AddSchoolFolder(string newschoolfile)
            {
                // A single prepared string covers both new and edited school folders; the reply is
                // returned raw.
                return Account.PostAddSchoolFolder(newschoolfile);
            }
            //学校云盘文件上传
            public static UploadBackInfo SchoolPanUploadFiles(string userid, string schoolid, string address)
            {
                // The upload reply is deserialized into UploadBackInfo. SchoolUploadFiles below is
                // the matching save call.
                return PackReflectionEntity.Deserialize<UploadBackInfo>(Account.GetSchoolPanUploadFiles(userid, schoolid, address));
            }

            //学校上传文件保存接口           
            public static string SchoolUploadFiles(string data)
            {
                // The raw save reply is returned.
                return Account.PostSchoolUploadFiles(data);
            }
         
            /// <summary>
            /// 学校文件删除，根据id值进行删除，可支持多文件删除      传参为 12,13,14
            /// </summary>
            /// <param name="fileguid"></param>
            /// <param name="ids">多文件的情况，请用英文逗号分隔文件</param>
            /// <returns></returns>
            public static ReturnState SchoolFileDelete(string fileguid,string ids)
            { 
                // ids may list several files separated by commas, for example "12,13,14". The
                // reply is deserialized into ReturnState and returned whole.
                string file = Account.GetSchoolFileDelete(fileguid, ids);
                return PackReflectionEntity.Deserialize<ReturnState>(file);
            }
            //删除学校文件夹          
            public static string DeleteSchoolFolder(string fileguid,string ids)
            {
                // Same arguments as SchoolFileDelete, but the raw reply string is returned.
                return Account.GetDeleteSchoolFolder(fileguid, ids);
            }
            //学校文件夹编辑
            public static string SchoolEditSchoolFolder(string editfolder)
            {
                // The edit data goes through unchanged.
                return Account.PostEditSchoolFolder(editfolder);
            }   
            //移动文件/文件夹
            public static string PostJsonMoveOrCopy(string datainfo)
            {
                // Move and copy share this one call; the data string decides which happens, and
                // the reply is returned raw.
                return Account.PostJsonMoveOrCopy(datainfo);
            }
            //回收站列表(搜索、fid)
            public static string PersonalRecycleBin(string folderid,string search)
            {
                // Both the folder id and the search text are forwarded, in that order.
                return Account.GetPersonalRecycleBin(folderid,search);
            }
            //清空回收站
            public static string EmptyRecycleBin()
            {
                // Takes no arguments and returns the raw reply.
                return Account.GetEmptyRecycleBin();
            }

            #endregion

        #region 学生接口

            //自编分组列表
            public static DefinedGroup GetDefinedGroup(string usertype,string schoolid)
            {
                // Any exception from the call or from deserializing becomes null. Callers must
                // check for null before use.
                try
                {
                    string groupsNumList = Account.GetDefinedGroup(usertype, schoolid);
                    return PackReflectionEntity.Deserialize<DefinedGroup>(groupsNumList);
                }
                catch (Exception)
                {

                    return null;
                }
               
            }
            //根据分组ID获取人数
            public static DefinedGroupNum GetDefinedGroupNum(string groupid)
            {
                // Same rule as GetDefinedGroup: any failure returns null.
                try
                {
                    string numList = Account.GetDefinedGroupNum(groupid);
                    return PackReflectionEntity.Deserialize<DefinedGroupNum>(numList);
                }
                catch (Exception)
                {

                    return null;
                }
            }
            //获取走班教室列表
            public static GoClassTeach GetWalkingStudyLst(string schoolid)
            {
                // Failures return null rather than throwing.
                try
                {
                    string dataList = Account.GetWalkingStudyLst(schoolid);
                  return PackReflectionEntity.Deserialize<GoClassTeach>(dataList);
                }
                catch (Exception)
                {

                    return null;
                }
            }
             //获得教室学生列表
            public static GoClassStudent PostWalkingStudyLst(string data)
            {
                // Failures return null rather than throwing.
                try
                {
                    string dataList = Account.PostWalkingStudyLst(data);
                    return PackReflectionEntity.Deserialize<GoClassStudent>(dataList);
                }
                catch (Exception)
                {

                    return null;
                }
            }
            
            //学生详情接口
            public static string GetAStudent(string stuid)
            {
                // Returns the raw student detail reply; it is not deserialized.
                return Account.GetAStudent(stuid);
            }
            #endregion 


        #region 通讯录新加接口
            //获取行政班下所有班级
            public static ClassRoomList GetClassRoomList()
            {
                // Takes no arguments; the reply is deserialized into ClassRoomList.
                string classRoomList = Account.PostClassRoomList();
                return PackReflectionEntity.Deserialize<ClassRoomList>(classRoomList);
            }

            //获取行政班下所有学生的列表
            public static StudentList GetStudentList(string data)
            {
                // The request data goes through unchanged, and the reply becomes a StudentList.
                string studentList= Account.PostJsonStudentList(data);
                return PackReflectionEntity.Deserialize<StudentList>(studentList);
            }

            //获取行政班下所有学生家长列表
            public static ParentList GetParentList(string classid)
            {
                // The class id selects the parents, and the reply becomes a ParentList.
                string parentList = Account.GetParentList(classid);
                return PackReflectionEntity.Deserialize<ParentList>(parentList);
            }

            //获取所有组
            public static TeacherGroupList GetTeacherGroupList()
            {
                // The group list reply is deserialized into TeacherGroupList.
                string groupList= Account.PostTeacherList();
                return PackReflectionEntity.Deserialize<TeacherGroupList>(groupList);
            }

            //获取组下所有老师
            public static TeacherList GetTeacherList(string group)
            {
                // The group argument selects the teachers, and the reply becomes a TeacherList.
                string teacherList= Account.GetTeacher(group);
                return PackReflectionEntity.Deserialize<TeacherList>(teacherList);
            }


            //获取所有学校
            public static PrivateSchool GetSchoolPrivate()
            {
                // The reply is deserialized into PrivateSchool.
                string privateList = Account.GetListSchoolPrivate();
                return PackReflectionEntity.Deserialize<PrivateSchool>(privateList);
            }
            #endregion 


            #region 工作
            //应用中心列表
            public static AppCenter GetUserMenuList(string schoolid,string logintype)
            {
                
                        // The school id and login type are forwarded in that order, and the menu
                        // reply becomes an AppCenter.
                        string centerlist = Account.PostUserMenuList(schoolid, logintype);//用户菜单列表
                        return PackReflectionEntity.Deserialize<AppCenter>(centerlist);
            }
             

            //获取表单列表(7个功能模块)
            public static TaskModel GetListPageTask(string task)
            {
                        // This overload takes one task string and returns TaskModel. The
                        // two-argument overload below returns GetModel instead.
                        string model = Account.PostGetListPageTask(task);//获取表单模板
                        return PackReflectionEntity.Deserialize<TaskModel>(model);
            }
             
            //根据学校和功能获取表单
            public static GetModel GetListPageTask(string id, string schoolid)
            {                
                        // The form id comes first, then the school id.
                        string model = Account.GetModel(id, schoolid);//获取表单模板
                        return PackReflectionEntity.Deserialize<GetModel>(model);
             }

            //模块表单详情
            public static FormInfo GetSettingShow(string id,string formmanage)
            {               
                        // The id and formmanage strings are forwarded, and the detail reply
                        // becomes FormInfo.
                        string setting = Account.SettingShow(id, formmanage);//模块表单详情
                        return PackReflectionEntity.Deserialize<FormInfo>(setting);
             }

            //通知公告同意
            public static string AgreeOfficial(string official)
            {
                // Agree, refuse and mark-as-read all reduce their ReturnState reply to the status
                // string.
                string getAgree = Account.PostAgreeOfficial(official);//通知公告同意
                ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(getAgree);
                return returnInfo.status.ToString();
            }
            //通知公告拒绝
            public static string RefuseOfficial(string official)
            {
                // Same status-string pattern as AgreeOfficial.
                string getRefuse = Account.PostRefuseOfficial(official);//通知公告拒绝
                ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(getRefuse);
                return returnInfo.status.ToString();
            }

            //通知公告标为已读接口
            public static string ReadOfficial(string id)
            {
                // The id is forwarded, and only the status of the reply is returned.
                string read = Account.GetReadOfficial(id);//通知公告标为已读接口
                ReturnState returnInfo = PackReflectionEntity.Deserialize<ReturnState>(read);
                return returnInfo.status.ToString();
            }
            #endregion
            //入学申请状态查询
            public static ExamineModel GetExamine(string id)
            {
                // The JSON body is built by string concatenation with id inserted unquoted, so id
                // "15" produces {"ExamId": 15}.
                string post = @"{
  ""ExamId"": " + id + @" 
}";
                // The built JSON text, not the bare id, is what gets sent.
                string read = Account.GetExamine(post);
                return PackReflectionEntity.Deserialize<ExamineModel>(read);
            }
            //app版本信息
            public static AppVersion AppVersion()
            {
                
                // Takes no arguments; the version reply is deserialized into AppVersion.
                string read = Account.AppVersion();//app版本信息
                return PackReflectionEntity.Deserialize<AppVersion>(read);
            }
    }


}
