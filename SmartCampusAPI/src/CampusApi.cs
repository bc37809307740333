/*
 * Holds the relative endpoint paths of the campus web service as public static string fields,
 * grouped by feature region. Account builds each request URL by prepending a base address, then
 * appending any query string itself, and hands it to HttpHelper for a GET, a form POST, a JSON
 * POST or a file upload. The fields are static but neither const nor readonly, so any code can
 * reassign one at run time, and every later request built from that field goes to the new path.
 */
namespace SmartCampusAPI
{
    public class CampusApi
    {
        #region 登陆与完善个人资料

        /// <summary>
        /// 登陆
        /// </summary>
        public static string Login = "/Token";
        /// <summary>
        /// 获取当前的角色
        /// </summary>
        public static string CurrentSchoolRole = "/api/Account/CurrentSchoolRole";
        /// <summary>
        /// 获取当前用户信息
        /// </summary>
        public static string CurrentInfo = "/api/Account/CurrentInfo";
        /// <summary>
        /// 修改个人资料
        /// </summary>
        public static string ChangeInfo = "/api/Account/ZXEditUserInfo";
        /// <summary>
        /// 密码修改
        /// </summary>
        public static string ChangePassword = "/api/Account/ZXChangePassword";
        /// <summary>
        /// 上传头像
        /// </summary>
        public static string UploadFace = "/api/Common/UploadFile";
        /// <summary>
        /// 发送验证码
        /// </summary>
        public static string ChangePhoneCaptcha = "/api/Account/ChangePhoneCaptcha";
        /// <summary>
        /// 忘记密码
        /// </summary>
        public static string ReSetpass = "/api/Account/ReSetpass";
        /// <summary>
        /// 二维码登录
        /// </summary>
        public static string ScanLoginCode = "/api/Account/ScanLoginCode";
        /// <summary>
        /// 登陆
        /// </summary>
        public static string ScanLogin = "/api/Account/ScanLogin";

        #endregion

        #region 云盘相关
        public static string PersonalInfo = "/api/CloudPan/PersonalInfo";

        /// <summary>
        /// 获得个人的资料根目录的id和名称
        /// </summary>
        public static string GetYunPan = "/api/YunPan/GetMyYunPan";

        /// <summary>
        /// 下载文件
        /// </summary>
        public static string DownloadYun = "/Filedown/YunFileDown";

        /// <summary>
        /// Account.GetYunpanList sends a GET to this path with no query string, so the folder to
        /// list is not chosen by any parameter.
        /// </summary>
        public static string GetYunpanList = "/api/YunPan/GetMyPanDir";

        public static string FileMoveTo = "/api/YunPan/FileMoveTo";

        /// <summary>
        /// One endpoint serves both copy and move; Account.PostJsonMoveOrCopy passes the caller's
        /// JSON body through unchanged, so the body has to say which operation to do.
        /// </summary>
        public static string MoveOrCopy = "/api/CloudPan/MoveOrCopy";

        public static string DeleteFile = "/api/YunPan/DeleteFile";
        /// <summary>
        /// Account.GetProDelete appends "?" and then the caller's string as is, so the caller
        /// supplies the whole query string, already encoded.
        /// </summary>
        public static string ProDelete = "/api/CloudPan/ProDelete";

        /// <summary>
        /// This and UploadFileText are sent with SendPost rather than SendPostJson, so their bodies
        /// go out in the plain POST format, not as JSON.
        /// </summary>
        public static string PostFileTo = "/api/YunPan/PostFileTo";

        public static string UploadFileText = "/api/Common/UploadFileText";
        /// <summary>
        /// Account.GetUploadFileText appends fileGuid and then schoolid straight after this path
        /// with no separator. Any "?", "/" or "&amp;" must therefore already be part of the strings
        /// the caller passes.
        /// </summary>
        public static string Change2Swf = "/api/CloudPan/Change2Swf";
        public static string ProEditFolder = "/api/CloudPan/ProEditFolder";
        public static string ProAddFolder = "/api/CloudPan/ProAddFolder";
        /// <summary>
        /// Upload, then confirm: PanUploadFiles takes the file with userid and schoolid in the
        /// query string, and ProUploadFiles then confirms it with a JSON body. Class files follow
        /// the same pattern with ClassPanUploadFiles and UploadFiles, and school files with
        /// SchoolPanUploadFiles and SchoolUploadFiles.
        /// </summary>
        public static string PanUploadFiles = "/api/CloudPan/PanUploadFiles";
        public static string ProUploadFiles = "/api/CloudPan/ProUploadFiles";
        /// <summary>
        /// The field name and the path differ; Account.GetDeleteFolder sends the ids as "?ids=".
        /// </summary>
        public static string DeleteFolder = "/api/CloudPan/ProDeleteFolder";
        public static string ClassAddFolder = "/api/CloudPan/AddFolder";
        public static string ClassEditFolder = "/api/CloudPan/EditFolder";
        public static string ClassPanUploadFiles = "/api/CloudPan/ClassPanUploadFiles";
        public static string UploadFiles = "/api/CloudPan/UploadFiles";

        /// <summary>
        /// Personal and PublicInfo are queried by appending "?" and a query string built by the
        /// caller.
        /// </summary>
        public static string Personals = "/api/CloudPan/Personal";

        public static string PublicInfo = "/api/CloudPan/PublicInfo";
        /// <summary>
        /// Used two ways: with a query string built by the caller, or by the overload that builds
        /// folderId, search=0 and schoolid. For example, folderid 5 gives
        /// "?folderId=5&amp;search=0&amp;schoolid=…".
        /// </summary>
        public static string SchoolCloudPan = "/api/CloudPan/SchoolCloudPan";
        public static string GetSchoolYunPanNew = "/api/YunPan/GetMyYunPanNew";
        public static string AddSchoolFolder = "/api/CloudPan/AddSchoolFolder";
        public static string SchoolPanUploadFiles = "/api/CloudPan/SchoolPanUploadFiles";
        public static string SchoolUploadFiles = "/api/CloudPan/SchoolUploadFiles";
        /// <summary>
        /// Both delete endpoints read only "?ids="; the fileGuid argument of the two Account
        /// wrappers is not put into the URL.
        /// </summary>
        public static string SchoolFileDelete = "/api/CloudPan/SchoolFileDelete";
        public static string DeleteSchoolFolder = "/api/CloudPan/DeleteSchoolFolder";
        public static string EditSchoolFolder = "/api/CloudPan/EditSchoolFolder";
        /// <summary>
        /// Takes folderId and search in the query string, while EmptyRecycleBin is a GET with no
        /// parameters.
        /// </summary>
        public static string PersonalRecycleBin = "/api/CloudPan/PersonalRecycleBin";
        public static string EmptyRecycleBin = "/api/CloudPan/EmptyRecycleBin";
        /// <summary>
        /// These group paths sit under /api/School even though they are declared in the cloud
        /// region. They take usertype and schoolid, and GroupId, respectively.
        /// </summary>
        public static string GetCusGroupLevel = "/api/School/GetCusGroupLevelJson";
        public static string GetCusGroupMember = "/api/School/GetCusGroupMember";
       



        #endregion
        #region 课程辅导
        /// <summary>
        /// 学员辅导
        /// </summary>
        public static string GetWalkingStudyLst = "/api/OpenCourse/GetMyElectiveStudent";

        /// <summary>
        /// 学员辅导二级菜单
        /// </summary>
        public static string GetWalkingStudyStu = "/api/OpenCourse/GetMyStudentCourseResult";

        /// <summary>
        /// 编辑学员
        /// </summary>
        public static string GetAStudent = "/api/Student/GetAStudent";
        #endregion
        #region 班级相关
        /// <summary>
        /// 班级列表
        /// </summary>
        public static string ClassRoomList = "/api/School/ClassRoomList";
        /// <summary>
        /// 班级里面的人数
        /// </summary>
        public static string ClassRoomMembers = "/api/School/ClassRoomMembers";

        /// <summary>
        /// 班级中学生名单地址
        /// </summary>
        public static string ClassStudentList = "/api/School/ClassStudentList";

            /// <summary>
        /// 班级家长成员地址
        /// </summary>
        public static string ClassParentList = "/api/School/ClassParentList";

        /// <summary>
        /// 班级教师成员地址
        /// </summary>
        public static string ShoolGroupClass = "/api/School/ShoolGroupClass";

        /// <summary>
        /// Account.GetTeacher queries this path with "?GroupId=".
        /// </summary>
        public static string GroupTeacherList = "/api/School/GroupTeacherList";


        #endregion

        #region 沟通
        /// <summary>
        /// 获取最新私信
        /// </summary>
        public static string GetListSchoolPrivate = "/api/Common/GetListSchoolPrivate";
        #endregion
        #region 老师布置任务
        /// <summary>
        /// 获得老师布置任务
        /// </summary>
        public static string GetListPageTask = "/api/Task/GetListPageTask";
        #endregion
        #region 内容维护
        /// <summary>
        /// 公文
        /// </summary>
        public static string GetModel = "/api/Offic/GetModel";
        /// <summary>
        /// 得到问题设置
        /// </summary>
        public static string SettingShow = "/api/CloudForm/SettingShow";

        /// <summary>
        /// 公文同意
        /// </summary>
        public static string AgreeOfficial = "/api/Offic/AgreeOfficial";

        /// <summary>
        /// 公文拒绝
        /// </summary>
        public static string RefuseOfficial = "/api/Offic/RefuseOfficial";


        /// <summary>
        /// 公文阅读
        /// </summary>
        public static string ReadOfficial = "/api/Offic/ReadOfficial";
        #endregion

        #region 考试相关

        /// <summary>
        /// 考试相关
        /// </summary>
        public static string GetExamine = "/api/Examine/GetExamine";
        #endregion

        /// <summary>
        /// 调用系统菜单
        /// </summary>
        public static string GetUserMenuList = "/api/Common/GetUserMenuList";
        /// <summary>
        /// 更新
        /// </summary>
        public static string AppVersion = "/api/Common/AppVersion";

        public static string GetFolderList = "/api/CloudPan/GetFolderList";

        public static string GetTeacherList = "/api/GetTeacherList";

        public static string GradeList = "/api/School/GradeList";



    }
}
