/*
 * Per-user local SQLite storage. Every call opens a fresh connection to one of two .yc files in
 * the current user's folder, runs its work, and closes the connection. The folder is recomputed
 * from UserLogin.nameid on each call, so reads and writes follow whoever is logged in at that
 * moment. SQLite() creates the tables and seeds the settings, so it has to run before the other
 * methods. Values bind as positional parameters @p0, @p1, and so on. Results come back as text,
 * and typed getters parse it with defaults of "" or 0. Several public methods execute caller-built
 * SQL exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SmartCampusModel;
using SmartCampusTool;

namespace SmartCampusCommon
{
    /// <summary>
    /// 本地 SQLite 存储：每个用户一个目录（RootPath），userbase 库存放联系人、会话、聊天记录和设置，
    /// sfile 库存放云盘传输记录。调用方拼好的 SQL 原样执行，这里写的 SQL 一律用参数。
    /// </summary>
    public static class SQLiteConnect
    {
        /// <summary>
        /// 数据保存根目录
        /// </summary>
        public static string savepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserData");

        /// <summary>
        /// 当前用户的数据目录（以分隔符结尾）
        /// </summary>
        public static string RootPath
        {
            // Recomputed on every access from EncrytAnddecryt.MD5Encrypt of UserLogin.nameid, so
            // the database files depend on the logged-in user. The trailing separator lets Open
            // append a file name directly.
            get { return Path.Combine(savepath, EncrytAnddecryt.MD5Encrypt(UserLogin.nameid)) + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// 两个数据库文件名（不含扩展名 .yc）
        /// </summary>
        public static class SqlLite
        {
            /// <summary>
            /// These are file-name stems; Open adds the .yc extension.
            /// </summary>
            public static string userbase = "userbase";
            public static string sfile = "sfile";
        }

        /// <summary>
        /// 库编号：0 userbase，1 sfile
        /// </summary>
        private static SqliteConnection Open(int db)
        {
            // The folder is created first because SQLite will create a missing database file but
            // not its directory.
            Directory.CreateDirectory(RootPath);
            // db 0 selects userbase and any other value selects sfile, so Open(1) opens RootPath +
            // "sfile.yc".
            var conn = new SqliteConnection("Data Source=" + RootPath + (db == 0 ? SqlLite.userbase : SqlLite.sfile) + ".yc");
            conn.Open();
            return conn;
        }

        private static int Exec(int db, string sql, params object[] values)
        {
            using (var conn = Open(db))
            using (var cmd = Command(conn, sql, values))
                return cmd.ExecuteNonQuery();
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, object[] values)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// 查询结果，列均为文本
        /// </summary>
        private static DataTable Query(int db, string sql, params object[] values)
        {
            var table = new DataTable();
            using (var conn = Open(db))
            using (var cmd = Command(conn, sql, values))
            using (var reader = cmd.ExecuteReader())
            {
                // Every column is typed string regardless of its storage class, so an infotime of
                // 42 comes back as "42".
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(string));
                while (reader.Read())
                {
                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[i] = reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i));
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// A missing column reads as "" instead of throwing, which lets one mapping serve queries
        /// that select only some columns.
        /// </summary>
        private static string Str(DataRow row, string column) => row.Table.Columns.Contains(column) ? row[column].ToString() : "";
        /// <summary>
        /// Anything unparsable maps to 0, including "" from a NULL cell or a missing column.
        /// </summary>
        private static int Int(DataRow row, string column) => int.TryParse(Str(row, column), out int v) ? v : 0;
        private static long Long(DataRow row, string column) => long.TryParse(Str(row, column), out long v) ? v : 0;

        private const string ChatColumns = "msgid, send_userid, send_name, receive_userid, receive_name, infotime, info, headimage, info_url, isdownload, infotype, session_type, sendorreceive, phone, from_device_id, from_client_type";

        /// <summary>
        /// 建表及初始数据
        /// </summary>
        public static void SQLite()
        {
            // The key argument becomes an integer autoincrement primary key. Student uses Sid as
            // its key, leaving its own id column for the stored value.
            Create(0, "Setting", "Id", "Name UNIQUE, Type, Describe, UpdateDate");
            Create(0, "Config", "Id", "Version");
            Create(0, "ChatMsg", "Id", ChatColumns);
            Create(0, "ChatList", "Id", ChatColumns);
            Create(0, "Teacher", "Id", "face, user_id, school_id, school_name, class_id, teacher_id, name, teacher_mobile, group_id");
            Create(0, "Student", "Sid", "id, name, studentNo, type, classId, className, headImage");
            Create(0, "Parent", "Id", "face, user_id, student_id, parent_id, name, parent_mobile, classId");
            Create(0, "TeacherGroup", "Id", "group_id UNIQUE, group_name, school_id, isClass");
            Create(0, "ClassList", "Id", "classId UNIQUE, className, schoolId, gradeId, gradeName, headTeacher");
            Create(0, "Team", "Id", "group_id UNIQUE, group_name");
            // Only the Cloud table lives in the sfile database.
            Create(1, "Cloud", "Id", "guid, fileName, fileSize, fileType, createTime, folderID, localpath, upordown, type");
            // Sortable local timestamp without a time zone.
            string now = DateTime.Now.ToString("s");
            string[,] settings =
            {
                { "10001", Path.Combine(savepath, "FileRecv"), "文件保存路径" },
                { "10002", "1", "消息提示音" },
                { "10003", "1", "自动更新" },
                { "10004", "1", "开机启动" },
                { "10005", "1", "回车发送" },
                { "10006", "0", "窗体大小" },
            };
            // INSERT OR IGNORE relies on the UNIQUE Name column. Rerunning SQLite() therefore
            // keeps values already changed instead of resetting them.
            for (int i = 0; i < settings.GetLength(0); i++)
                Exec(0, "INSERT OR IGNORE INTO Setting (Name, Type, Describe, UpdateDate) VALUES (@p0, @p1, @p2, @p3)", settings[i, 0], settings[i, 1], settings[i, 2], now);
            // Creates the default receive folder named in the first settings row.
            Directory.CreateDirectory(settings[0, 1]);
        }

        /// <summary>
        /// 建表：列均为文本（调用方的 SQL 按文本比较），infotime 为整数
        /// </summary>
        private static void Create(int db, string table, string key, string columns)
        {
            // Each comma-separated entry is trimmed and typed. "Name UNIQUE" becomes "Name TEXT
            // UNIQUE", "infotime" becomes "infotime INTEGER", and anything else gets TEXT. Column
            // definitions therefore cannot contain commas themselves.
            string cols = string.Join(", ", columns.Split(',').Select(c => c.Trim()).Select(c => c.Replace(" UNIQUE", "") + (c == "infotime" ? " INTEGER" : " TEXT") + (c.EndsWith(" UNIQUE") ? " UNIQUE" : "")));
            // With IF NOT EXISTS, an existing table keeps its current columns; columns added to
            // the list later are not added to it.
            Exec(db, "CREATE TABLE IF NOT EXISTS " + table + " (" + key + " INTEGER PRIMARY KEY AUTOINCREMENT, " + cols + ")");
        }

        #region 设置与版本
        public static DataTable GetSetting()
        {
            // Name is text, so the setting codes sort lexically.
            return Query(0, "SELECT * FROM Setting ORDER BY Name");
        }

        /// <summary>
        /// 执行一组设置更新，全部成功返回 1
        /// </summary>
        public static int UpdateSettings(string[] values)
        {
            try
            {
                using (var conn = Open(0))
                using (var tran = conn.BeginTransaction())
                {
                    // Each string runs as complete SQL without parameters, all in one transaction.
                    // If any statement throws, Commit is never reached and disposing the
                    // transaction rolls back the earlier ones. The error is then logged and 0 is
                    // returned.
                    foreach (string sql in values)
                    {
                        using (var cmd = Command(conn, sql, new object[0]))
                        {
                            cmd.Transaction = tran;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog.WriteError(ex.Message);
                return 0;
            }
        }

        public static bool IsSetting(string sql)
        {
            // Runs against the userbase database.
            return IsInfoExists(0, sql);
        }

        public static void UpdateSetting(string sql)
        {
            // Runs caller-built SQL against userbase, with no parameters.
            Exec(0, sql);
        }

        /// <summary>
        /// 本地库的版本（第 1 列）
        /// </summary>
        public static DataTable GetConfig()
        {
            return Query(0, "SELECT * FROM Config");
        }

        public static void InitConfig()
        {
            // Adds a row on every call, so calling it twice leaves two rows in Config.
            Exec(0, "INSERT INTO Config (Version) VALUES (@p0)", "109");
        }

        /// <summary>
        /// 把本地库从版本 from 升级到 to（目前各版本表结构相同，只记下新版本）
        /// </summary>
        public static void UpSqliteData(int from, int to)
        {
            // Updates every Config row; from is not used. The value is stored as text, so to = 110
            // stores "110".
            Exec(0, "UPDATE Config SET Version = @p0", to.ToString());
        }
        #endregion

        #region 聊天记录与会话
        private static object[] ChatValues(Chat c)
        {
            // The order must match ChatColumns exactly, or values land in the wrong columns.
            return new object[] { c.msgid, c.send_userid, c.send_name, c.receive_userid, c.receive_name, c.infotime, c.info, c.headimage, c.info_url, c.isdownload, c.infotype, c.session_type, c.sendorreceive, c.phone, c.from_device_id, c.from_client_type };
        }

        private static string ChatInsert(string table)
        {
            // Builds the placeholders @p0 through @p15, one for each of the 16 names in
            // ChatColumns.
            return "INSERT INTO " + table + " (" + ChatColumns + ") VALUES (" + string.Join(", ", Enumerable.Range(0, 16).Select(i => "@p" + i)) + ")";
        }

        private static List<Chat> Chats(DataTable table)
        {
            // Maps by column name, so it accepts SELECT * rows. The autoincrement Id lands in ids,
            // and columns missing from the query default to "" or 0.
            return table.Rows.Cast<DataRow>().Select(r => new Chat
            {
                ids = Int(r, "Id"), msgid = Str(r, "msgid"), send_userid = Str(r, "send_userid"), send_name = Str(r, "send_name"),
                receive_userid = Str(r, "receive_userid"), receive_name = Str(r, "receive_name"), infotime = Long(r, "infotime"), info = Str(r, "info"),
                headimage = Str(r, "headimage"), info_url = Str(r, "info_url"), isdownload = Str(r, "isdownload"), infotype = Str(r, "infotype"),
                session_type = Str(r, "session_type"), sendorreceive = Str(r, "sendorreceive"), phone = Int(r, "phone"),
                from_device_id = Str(r, "from_device_id"), from_client_type = Int(r, "from_client_type"),
            }).ToList();
        }

        /// <summary>
        /// 保存一条聊天记录
        /// </summary>
        public static void fillChatMsgList(Chat chat)
        {
            Exec(0, ChatInsert("ChatMsg"), ChatValues(chat));
        }

        /// <summary>
        /// 与 userid 的最近 n 页（每页 20 条）聊天记录，按时间先后
        /// </summary>
        public static List<Chat> GetChatMsg(string userid, int n)
        {
            // The inner query takes the newest n×20 messages exchanged with userid in either
            // direction, and the outer query puts them back in oldest-first order. With n = 2 up
            // to 40 rows come back, and Id breaks ties between equal infotime values. n = 0
            // returns nothing.
            return Chats(Query(0, "SELECT * FROM (SELECT * FROM ChatMsg WHERE send_userid = @p0 OR receive_userid = @p0 ORDER BY infotime DESC, Id DESC LIMIT @p1) ORDER BY infotime, Id", userid, n * 20));
        }

        public static void DeleteMsg(string msgid)
        {
            // Removes every row with this msgid.
            Exec(0, "DELETE FROM ChatMsg WHERE msgid = @p0", msgid);
        }

        /// <summary>
        /// 记下文件已下载到 path，返回改动的行数
        /// </summary>
        public static int UpdataFileDownload(string msgid, string path)
        {
            // Note the parameter order: msgid is @p0 and path is @p1. Returns 0 when no message
            // has that msgid.
            return Exec(0, "UPDATE ChatMsg SET info = @p1, isdownload = '1' WHERE msgid = @p0", msgid, path);
        }

        public static bool IsInfoExists(int db, string sql)
        {
            // Runs the caller's SQL and reports whether it produced at least one row.
            return Query(db, sql).Rows.Count > 0;
        }

        /// <summary>
        /// 内容包含 text 的聊天记录
        /// </summary>
        public static DataTable GetSeesionByChatMsg(string text)
        {
            // text is wrapped in % on both sides, so "hi" matches any info containing "hi". A % or
            // _ inside text still acts as a wildcard, and SQLite LIKE ignores ASCII case.
            return Query(0, "SELECT Id, " + ChatColumns + " FROM ChatMsg WHERE info LIKE @p0 ORDER BY infotime DESC", "%" + text + "%");
        }

        /// <summary>
        /// 添加最近会话（同一联系人只留一条）
        /// </summary>
        public static void fillChatList(Chat chat)
        {
            // Deleting by send_userid before inserting keeps at most one session row per contact.
            Exec(0, "DELETE FROM ChatList WHERE send_userid = @p0", chat.send_userid);
            Exec(0, ChatInsert("ChatList"), ChatValues(chat));
        }

        public static void UpdataChatList(Chat chat)
        {
            // Only these six columns change, and other fields such as receive_userid keep their
            // stored values. Nothing changes if the contact has no session row yet.
            Exec(0, "UPDATE ChatList SET send_name = @p1, infotime = @p2, info = @p3, infotype = @p4, headimage = @p5, msgid = @p6 WHERE send_userid = @p0",
                chat.send_userid, chat.send_name, chat.infotime, chat.info, chat.infotype, chat.headimage, chat.msgid);
        }

        public static bool DeleteSession(string userid)
        {
            // True when at least one session row was removed.
            return Exec(0, "DELETE FROM ChatList WHERE send_userid = @p0", userid) > 0;
        }

        public static List<Chat> ChatContacts()
        {
            return Chats(Query(0, "SELECT * FROM ChatList ORDER BY infotime DESC"));
        }

        /// <summary>
        /// 最近会话表（ContactsUserid, name, infotime, info, infotype, headimage, session_type）
        /// </summary>
        public static DataTable RessionChat()
        {
            // The aliases expose send_userid as ContactsUserid and send_name as name.
            return Query(0, "SELECT send_userid AS ContactsUserid, send_name AS name, infotime, info, infotype, headimage, session_type FROM ChatList ORDER BY infotime DESC");
        }
        #endregion

        #region 通讯录
        /// <summary>
        /// 0 学生，1 教师，2 家长
        /// </summary>
        public static DataTable GetAlldata(int kind)
        {
            // Any kind other than 0 or 1 selects Parent, so 5 reads Parent as well.
            return Query(0, "SELECT * FROM " + (kind == 0 ? "Student" : kind == 1 ? "Teacher" : "Parent"));
        }

        /// <summary>
        /// 清空一张表：0 学生，1 教师，2 家长，3 班级，4 最近会话，5 聊天记录，6 教师分组
        /// </summary>
        public static void deletedata(int table)
        {
            // table must be 0–6. Any other value throws IndexOutOfRangeException before any SQL
            // runs.
            string[] names = { "Student", "Teacher", "Parent", "ClassList", "ChatList", "ChatMsg", "TeacherGroup" };
            // DELETE without WHERE empties the table; the AUTOINCREMENT counter keeps counting
            // from its previous value.
            Exec(0, "DELETE FROM " + names[table]);
        }

        public static void fillTeacherGroupList(TeacherGroupList list)
        {
            // A null list or null data does nothing. A row whose group_id already exists is
            // deleted and reinserted with a new Id.
            if (list == null || list.data == null) return;
            foreach (GroupList g in list.data)
                Exec(0, "INSERT OR REPLACE INTO TeacherGroup (group_id, group_name, school_id, isClass) VALUES (@p0, @p1, @p2, @p3)", g.group_id, g.group_name, g.school_id, g.isClass);
        }

        public static TeacherGroupList GetTeacherGroup()
        {
            // status and message are set here, not read from storage. Because replaced rows get
            // new Ids, ordering by Id moves them to the end.
            return new TeacherGroupList
            {
                status = 1,
                message = "",
                data = Query(0, "SELECT * FROM TeacherGroup ORDER BY Id").Rows.Cast<DataRow>().Select(r => new GroupList
                {
                    group_id = Str(r, "group_id"), group_name = Str(r, "group_name"), school_id = Int(r, "school_id"), isClass = Int(r, "isClass"),
                }).ToList()
            };
        }

        /// <summary>
        /// 保存分组 groupId 的教师（替换该组原有的）
        /// </summary>
        public static void fillTeacherList(TeacherList list, string groupId)
        {
            // The group's old rows are removed even when list or data is null, so a null list
            // simply clears the group.
            Exec(0, "DELETE FROM Teacher WHERE group_id = @p0", groupId);
            if (list == null || list.data == null) return;
            foreach (DatumList t in list.data)
                Exec(0, "INSERT INTO Teacher (face, user_id, school_id, school_name, class_id, teacher_id, name, teacher_mobile, group_id) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    t.face, t.user_id, t.school_id, t.school_name, t.class_id, t.teacher_id, t.name, t.teacher_mobile, groupId);
        }

        public static TeacherList GetTeacher(string sql)
        {
            // sql runs as given, and columns it does not select become "" or 0.
            return new TeacherList
            {
                status = 1,
                message = "",
                data = Query(0, sql).Rows.Cast<DataRow>().Select(r => new DatumList
                {
                    face = Str(r, "face"), user_id = Str(r, "user_id"), school_id = Int(r, "school_id"), school_name = Str(r, "school_name"),
                    class_id = Int(r, "class_id"), teacher_id = Int(r, "teacher_id"), name = Str(r, "name"), teacher_mobile = Str(r, "teacher_mobile"),
                }).ToList()
            };
        }

        /// <summary>
        /// 保存班级 groupId 的成员（替换原有的）
        /// </summary>
        public static void fillStudentList(StudentList list, string groupId)
        {
            // The class is cleared first, so a null list leaves it empty. Every inserted row gets
            // classId = groupId.
            Exec(0, "DELETE FROM Student WHERE classId = @p0", groupId);
            if (list == null || list.data == null) return;
            foreach (StudentListItem s in list.data)
                Exec(0, "INSERT INTO Student (id, name, studentNo, type, classId, headImage) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", s.id, s.name, s.studentNo, s.type, groupId, s.headImage);
        }

        public static StudentList GetStudent(string sql)
        {
            return new StudentList
            {
                status = 1,
                message = "",
                data = Query(0, sql).Rows.Cast<DataRow>().Select(r => new StudentListItem
                {
                    id = Str(r, "id"), name = Str(r, "name"), studentNo = Str(r, "studentNo"), type = Int(r, "type"), headImage = Str(r, "headImage"),
                }).ToList()
            };
        }

        /// <summary>
        /// 保存班级 classId 的家长（替换原有的）
        /// </summary>
        public static void fillParentList(ParentList list, string classId)
        {
            // The class's parents are cleared even when no new list follows.
            Exec(0, "DELETE FROM Parent WHERE classId = @p0", classId);
            if (list == null || list.data == null) return;
            foreach (ParentLists p in list.data)
                Exec(0, "INSERT INTO Parent (face, user_id, student_id, parent_id, name, parent_mobile, classId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    p.face, p.user_id, p.student_id, p.parent_id, p.name, p.parent_mobile, classId);
        }

        public static ParentList GetParent(string sql)
        {
            var list = new ParentList { status = 1, message = "" };
            // Adds straight to list.data, so ParentList must start with a non-null data list. The
            // last two constructor arguments are always "" and 0.
            foreach (DataRow r in Query(0, sql).Rows)
                list.data.Add(new ParentLists(Str(r, "face"), Str(r, "user_id"), Int(r, "student_id"), Int(r, "parent_id"), Str(r, "name"), Str(r, "parent_mobile"), "", 0));
            return list;
        }

        /// <summary>
        /// 保存班级列表中第 index 个班级
        /// </summary>
        public static void fillClassList(ClassRoomList list, int index)
        {
            // index must lie within list.data. An existing row with the same classId is replaced.
            classlist c = list.data[index];
            Exec(0, "INSERT OR REPLACE INTO ClassList (classId, className, schoolId, gradeId, gradeName, headTeacher) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                c.classId, c.className, c.schoolId, c.gradeId, c.gradeName, c.headTeacher);
        }

        /// <summary>
        /// 保存教师分组接口中的一个班级
        /// </summary>
        public static void fillClassLists(GroupList group)
        {
            // Only three columns are written. Under INSERT OR REPLACE, an existing row with this
            // classId is replaced whole, so its grade and head-teacher fields become NULL and read
            // back as "" or 0.
            Exec(0, "INSERT OR REPLACE INTO ClassList (classId, className, schoolId) VALUES (@p0, @p1, @p2)", group.group_id, group.group_name, group.school_id);
        }

        public static ClassRoomList GetClassList()
        {
            var list = new ClassRoomList { status = 1, message = "" };
            // Fields the table does not hold are filled with the fixed values "", 0 and 1.
            foreach (DataRow r in Query(0, "SELECT * FROM ClassList ORDER BY Id").Rows)
                list.data.Add(new classlist(Int(r, "classId"), Str(r, "className"), "", "", 0, Int(r, "schoolId"), Int(r, "gradeId"), Str(r, "gradeName"), 1, Str(r, "headTeacher")));
            return list;
        }

        /// <summary>
        /// 模糊查找：mode "0" 按编号（用户号、手机号），"1" 按姓名。列：用户号, 姓名, 手机号, …, 头像（第 5 列）
        /// </summary>
        public static DataTable SearchTeacher(string mode, string text)
        {
            // Mode "0" matches user_id exactly or any mobile containing text; any other mode
            // matches names containing text. GROUP BY keeps one row per user. The comparison
            // user_id = @p0 is 1 for an exact match and 0 otherwise, so sorting it DESC puts the
            // exact match first.
            return Query(0, "SELECT user_id, name, teacher_mobile, school_id, teacher_id, face FROM Teacher WHERE " + (mode == "0" ? "(user_id = @p0 OR teacher_mobile LIKE @p1)" : "name LIKE @p1") + " GROUP BY user_id ORDER BY user_id = @p0 DESC", text, "%" + text + "%");
        }

        /// <summary>
        /// 列：用户号, 姓名, 手机号, 学生号, 家长号, 头像（第 5 列）
        /// </summary>
        public static DataTable SearchParent(string mode, string text)
        {
            // Same matching and ordering rules as SearchTeacher, applied to the parent columns.
            return Query(0, "SELECT user_id, name, parent_mobile, student_id, parent_id, face FROM Parent WHERE " + (mode == "0" ? "(user_id = @p0 OR parent_mobile LIKE @p1)" : "name LIKE @p1") + " GROUP BY user_id ORDER BY user_id = @p0 DESC", text, "%" + text + "%");
        }

        /// <summary>
        /// 列：用户号, 姓名, 学号, 类型, 头像（第 4 列）
        /// </summary>
        public static DataTable SearchStudent(string mode, string text)
        {
            // Same rules, with id and studentNo in place of user_id and mobile.
            return Query(0, "SELECT id, name, studentNo, type, headImage FROM Student WHERE " + (mode == "0" ? "(id = @p0 OR studentNo LIKE @p1)" : "name LIKE @p1") + " GROUP BY id ORDER BY id = @p0 DESC", text, "%" + text + "%");
        }

        /// <summary>
        /// 保存群（已有的不重复）
        /// </summary>
        public static void fillTeamList(List<TeamModel> list)
        {
            // A null list throws. Existing group_ids are replaced, so a changed name overwrites
            // the stored one.
            foreach (TeamModel t in list)
                Exec(0, "INSERT OR REPLACE INTO Team (group_id, group_name) VALUES (@p0, @p1)", t.group_id, t.group_name);
        }

        public static DataTable GetLocalTeam()
        {
            return Query(0, "SELECT group_id, group_name FROM Team");
        }
        #endregion

        #region 云盘传输记录
        /// <summary>
        /// 保存一条上传/下载记录，返回插入的行数
        /// </summary>
        public static int fillCloud(CloudYun cloud)
        {
            // createTime is stored in the sortable "s" format, which GetCloudyun parses back.
            return Exec(1, "INSERT INTO Cloud (guid, fileName, fileSize, fileType, createTime, folderID, localpath, upordown, type) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                cloud.guid, cloud.fileName, cloud.fileSize, cloud.fileType, cloud.createTime.ToString("s"), cloud.folderID, cloud.localpath, cloud.upordown, cloud.type);
        }

        public static List<CloudYun> GetCloudyun()
        {
            // An empty or unparsable createTime becomes DateTime.MinValue, and ids keeps Id as
            // text.
            return Query(1, "SELECT * FROM Cloud ORDER BY Id").Rows.Cast<DataRow>().Select(r => new CloudYun
            {
                ids = Str(r, "Id"), guid = Str(r, "guid"), fileName = Str(r, "fileName"), fileSize = Str(r, "fileSize"), fileType = Int(r, "fileType"),
                createTime = DateTime.TryParse(Str(r, "createTime"), out DateTime t) ? t : DateTime.MinValue, folderID = Int(r, "folderID"),
                localpath = Str(r, "localpath"), upordown = Int(r, "upordown"), type = Int(r, "type"),
            }).ToList();
        }
        #endregion
    }
}
