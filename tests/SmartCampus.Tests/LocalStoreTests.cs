/*
 * Exercises SQLiteConnect's local SQLite store through its settings, stored version, chat
 * messages, recent sessions, teachers and cloud transfers. Each test object points the static
 * savepath at a new temp folder before SQLite() builds the database. Every test therefore starts
 * from fresh tables holding only the default setting rows. Tests call the store's methods and
 * check what reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SmartCampusCommon;
using SmartCampusModel;
using Xunit;

namespace SmartCampus.Tests
{
    /// <summary>The local store, called as the login, main, settings and disk windows call it.</summary>
    public class LocalStoreTests
    {
        /// <summary>
        /// The store path is static and must be set before SQLite() runs, and a new GUID folder
        /// keeps one test's rows out of the next.
        /// </summary>
        public LocalStoreTests()
        {
            SQLiteConnect.savepath = Path.Combine(Path.GetTempPath(), "sc-store-" + Guid.NewGuid().ToString("N"));
            UserLogin.nameid = "1001";
            SQLiteConnect.SQLite();
        }

        /// <summary>
        /// Finds the single Setting row whose second column equals name and returns its third
        /// column; Single throws if the name is missing or repeated.
        /// </summary>
        static string Setting(string name) => SQLiteConnect.GetSetting().Rows.Cast<DataRow>().Single(r => r[1].ToString() == name)[2].ToString();

        [Fact]
        public void SavedSettingsComeBack()
        {
            // A new database starts with setting 10002 as "1" and setting 10001 naming a folder
            // that already exists.
            Assert.Equal("1", Setting("10002"));
            Assert.True(Directory.Exists(Setting("10001")));
            // The doubled quote in it''s is SQL escaping, so the stored value reads back as it's.
            string[] commslist =
            {
                string.Format("UPDATE Setting SET Type='{0}',UpdateDate='{1}' WHERE Name='{2}'", "D:\\下载\\it''s", DateTime.Now.ToString("s"), "10001"),
                string.Format("UPDATE Setting SET Type='{0}',UpdateDate='{1}' WHERE Name='{2}'", 0, DateTime.Now.ToString("s"), "10002"),
            };
            // UpdateSettings returns 1 when every command in the batch succeeded.
            Assert.Equal(1, SQLiteConnect.UpdateSettings(commslist));
            Assert.Equal("D:\\下载\\it's", Setting("10001"));
            Assert.Equal("0", Setting("10002"));
            // A batch whose second statement fails on an unknown table returns 0, and the next
            // check shows the valid first update was not kept either, so the batch applies all or
            // nothing.
            Assert.Equal(0, SQLiteConnect.UpdateSettings(new[] { "UPDATE Setting SET Type='1' WHERE Name='10002'", "UPDATE Nothing SET x=1" }));
            Assert.Equal("0", Setting("10002"));
        }

        [Fact]
        public void WindowSizeRowIsAddedOrUpdatedAsMainWinDoes()
        {
            // Row 10006 exists in a new database, so the update branch applies and the size is
            // written over it.
            Assert.True(SQLiteConnect.IsSetting("select * from Setting where [Name] = '10006'"));
            SQLiteConnect.UpdateSetting("UPDATE Setting set [Type]='800*600' , [UpdateDate] = 'now' where [Name]='10006'");
            Assert.Equal("800*600", Setting("10006"));
        }

        [Fact]
        public void LocalVersionIsKeptAndRaised()
        {
            // The Config table starts empty. InitConfig stores version 109 in the second column,
            // and UpSqliteData(110, 112) leaves 112 stored.
            Assert.Equal(0, SQLiteConnect.GetConfig().Rows.Count);
            SQLiteConnect.InitConfig();
            Assert.Equal("109", SQLiteConnect.GetConfig().Rows[0][1].ToString());
            SQLiteConnect.UpSqliteData(110, 112);
            Assert.Equal("112", SQLiteConnect.GetConfig().Rows[0][1].ToString());
        }

        /// <summary>
        /// Builds a plain text person-to-person message from 1001 to 1002 where only the id, text
        /// and time change.
        /// </summary>
        static Chat Message(string msgid, string text, long time) => new Chat { msgid = msgid, send_userid = "1001", send_name = "王老师", receive_userid = "1002", receive_name = "李老师", infotime = time, info = text, infotype = "kNIMMessageTypeText", session_type = "kNIMSessionTypeP2P", isdownload = "0", sendorreceive = "1" };

        [Fact]
        public void ChatMessagesAreStoredFoundAndDeleted()
        {
            SQLiteConnect.fillChatMsgList(Message("m1", "明天开会", 1000));
            SQLiteConnect.fillChatMsgList(Message("m2", "好的", 2000));
            // Both messages come back for contact 1002 in time order: 1000, then 2000.
            Assert.Equal(new[] { "明天开会", "好的" }, SQLiteConnect.GetChatMsg("1002", 1).Select(c => c.info));
            Assert.True(SQLiteConnect.IsInfoExists(0, "select * from ChatMsg where msgid='m1' "));
            // The text search matches only m1. Column 2 holds the sender id and column 5 the
            // receiver name.
            DataRow found = SQLiteConnect.GetSeesionByChatMsg("开会").Rows.Cast<DataRow>().Single();
            Assert.Equal("1001", found[2].ToString());
            Assert.Equal("李老师", found[5].ToString());
            // Returns 1 for the one updated row and marks the message as downloaded.
            Assert.Equal(1, SQLiteConnect.UpdataFileDownload("m2", "D:\\a.txt"));
            Assert.Equal("1", SQLiteConnect.GetChatMsg("1002", 1).Last().isdownload);
            SQLiteConnect.DeleteMsg("m1");
            Assert.Equal(new[] { "m2" }, SQLiteConnect.GetChatMsg("1002", 1).Select(c => c.msgid));
        }

        [Fact]
        public void RecentSessionsAreKeptOncePerContact()
        {
            var chat = Message("m1", "你好", 1000);
            chat.send_userid = "1002";
            SQLiteConnect.fillChatList(chat);
            chat.info = "再见";
            // Saving the same contact twice keeps one session row, and that row holds the later
            // text.
            SQLiteConnect.fillChatList(chat);
            Assert.Equal("再见", SQLiteConnect.ChatContacts().Single().info);
            DataRow row = SQLiteConnect.RessionChat().Rows.Cast<DataRow>().Single();
            Assert.Equal("1002", row["ContactsUserid"]);
            // Returns true when a session row was removed. It returns false on the repeat because
            // none is left.
            Assert.True(SQLiteConnect.DeleteSession("1002"));
            Assert.Empty(SQLiteConnect.ChatContacts());
            Assert.False(SQLiteConnect.DeleteSession("1002"));
        }

        [Fact]
        public void StoredTeachersAreFoundAndLookedUp()
        {
            var teachers = new TeacherList { data = new List<DatumList> { new DatumList { user_id = "1001", name = "王老师", teacher_mobile = "13800000001", face = "", school_id = 1 } } };
            SQLiteConnect.fillTeacherList(teachers, "10");
            // Filling the same list twice still leaves a single name match, so repeated fills add
            // no duplicate teacher.
            SQLiteConnect.fillTeacherList(teachers, "10");
            Assert.Equal("王老师", SQLiteConnect.SearchTeacher("1", "王").Rows.Cast<DataRow>().Single()[1]);
            // With "0", the search matches the mobile number prefix and returns the user id in
            // column 0.
            Assert.Equal("1001", SQLiteConnect.SearchTeacher("0", "138000").Rows[0][0]);
            Assert.Empty(SQLiteConnect.SearchTeacher("1", "李").Rows.Cast<DataRow>());
            Assert.Equal("王老师", SQLiteConnect.GetAlldata(1).Rows[0].ItemArray[7]);
            Assert.Equal("13800000001", SQLiteConnect.GetTeacher("select * from Teacher where group_id ='10' and school_id='1'").data.Single().teacher_mobile);
        }

        [Fact]
        public void CloudTransfersComeBack()
        {
            // fillCloud returns 1 for the stored row, and createTime reads back exact to the
            // second.
            Assert.Equal(1, SQLiteConnect.fillCloud(new CloudYun { guid = "g1", fileName = "教案.docx", fileSize = "12KB", createTime = new DateTime(2026, 12, 1, 8, 0, 0), localpath = "D:\\教案.docx", upordown = 1 }));
            SQLiteConnect.fillCloud(new CloudYun { guid = "g2", fileName = "b.txt", createTime = DateTime.Now, upordown = 0 });
            // in stored order: NetDisk walks the list from its end so that the last shows first
            CloudYun back = SQLiteConnect.GetCloudyun().First();
            Assert.Equal(new[] { "教案.docx", "b.txt" }, SQLiteConnect.GetCloudyun().Select(c => c.fileName));
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), back.createTime);
            Assert.Equal(1, back.upordown);
        }
    }
}
