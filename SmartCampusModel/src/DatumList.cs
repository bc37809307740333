/*
 * Holds one user's personal profile data together with a list of Teacherext extension entries. A
 * DatumList can be built in two ways. The parameterless constructor leaves every field at its
 * default and gives it an empty teacherExt list. The full constructor copies each argument into
 * the matching property. Teacherext is a plain name/value pair with an isCall flag and a school
 * id.
 */
namespace SmartCampusModel
{
    #region 个人信息
    public class DatumList
    {
        /// <summary>
        /// Starts teacherExt as an empty list so callers can add entries without a null check.
        /// </summary>
        public DatumList()
        {
            teacherExt = new System.Collections.Generic.List<Teacherext>();
        }

        /// <summary>
        /// pinyin has no parameter here and stays null; data is stored as given, so passing null
        /// leaves teacherExt null.
        /// </summary>
        public DatumList(string face, string userid, int schoolid, string schoolname, int classid, int teacherid, string name, int usertype, 
            string subjectname, string teachermobile, string virtualnum, int logincount, string rolename, string orderid, System.Collections.Generic.List<Teacherext> data)
        {
            this.face = face;
            this.user_id = userid;
            this.school_id = schoolid;
            this.school_name = schoolname;
            this.class_id = classid;
            this.teacher_id = teacherid;
            this.name = name;
            this.userType = usertype;
            this.subject_name = subjectname;
            this.teacher_mobile = teachermobile;
            this.virtual_num = virtualnum;
            this.loginCount = logincount;
            this.roleName = rolename;
            this.orderId = orderid;
            this.teacherExt = data;
        }

        public string face { get; set; }
        public string user_id { get; set; }
        public int school_id { get; set; }
        public string school_name { get; set; }
        public int class_id { get; set; }
        public int teacher_id { get; set; }
        public string name { get; set; }
        public string pinyin { get; set; }
        public int userType { get; set; }
        public string subject_name { get; set; }
        public string teacher_mobile { get; set; }
        public string virtual_num { get; set; }
        public int loginCount { get; set; }
        public string roleName { get; set; }
        public string orderId { get; set; }
        public System.Collections.Generic.List<Teacherext> teacherExt { get; set; }
    }

    public class Teacherext
    {
        public Teacherext() { }

        /// <summary>
        /// The extvalueint argument is stored as the string extValue, and iscallint goes to isCall.
        /// </summary>
        public Teacherext(string extname, string extvalueint, int iscallint, int schoolid)
        {
            extName = extname;
            extValue = extvalueint;
            isCall = iscallint;
            school_id = schoolid;
        }

        public string extName { get; set; }
        public string extValue { get; set; }
        public int isCall { get; set; }
        public int school_id { get; set; }
    }
    #endregion
}
