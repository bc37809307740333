using System.Collections.Generic;
using System.IO;
using System.Linq;
using SmartCampusBLL;
using SmartCampusCommon;
using SmartCampusModel;
using SmartCampusTool;
using Xunit;

namespace SmartCampus.Tests
{
    /// <summary>Cloud disk jobs through AccountManage, as NetDisk, FolderList and MainWin call it.</summary>
    public class CloudDiskTests : ServerTestBase
    {
        public CloudDiskTests()
        {
            LogIn();
        }

        static string Json(params string[] pairs)
        {
            var map = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
                map.Add(pairs[i], pairs[i + 1]);
            return PackReflectionEntity.DictionaryJson(map);
        }

        static SearchData Personal() => AccountManage.GetSearchPerYun("folderId=0&search=0&school=" + UserLogin.schoolid).data;

        /// <summary>Uploads a file to the personal disk and confirms it into folder 0, as NetDisk does.</summary>
        static CloudFile Upload(string name, byte[] bytes)
        {
            string local = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllBytes(local, bytes);
            UploadBackInfo back = AccountManage.PostPanUploadFiles(UserLogin.nameid, UserLogin.schoolid, local);
            Assert.Equal(name, back.data.fileName);
            AccountManage.PostProUploadFiles(Json("fileSize", "1", "folderId", "0", "oSSUrl", back.data.oSSUrl, "fileName", back.data.fileName, "schoolId", UserLogin.schoolid, "guid", back.data.guid));
            return Personal().files.Single(f => f.guid == back.data.guid);
        }

        [Fact]
        public void PersonalDiskIsListed()
        {
            SearchData data = Personal();
            Assert.Equal("课程表.txt", data.files.Single().fileName);
            Assert.Equal("教案", data.folders.Single().folderName);
            Personpan pan = AccountManage.GetPerYunpan().data.personalPanTab.personPan;
            Assert.Equal(1, pan.fileCount);
            Assert.Equal("课程表.txt", pan.fileList.Single().fileName);
        }

        [Fact]
        public void FolderIsMadeRenamedAndDeleted()
        {
            AccountManage.GetAddFolder(Json("folderName", "作业", "pid", "0", "ownnerType", "1"), UserLogin.schoolid);
            FoldersItem folder = Personal().folders.Single(f => f.folderName == "作业");
            Assert.Equal(1, AccountManage.GetEditFolder(Json("id", folder.id.ToString(), "folderName", "周末作业", "schoolId", UserLogin.schoolid), UserLogin.schoolid).status);
            Assert.Contains(Personal().folders, f => f.id == folder.id && f.folderName == "周末作业");
            Assert.Equal(0, AccountManage.GetEditFolder(Json("id", "99999", "folderName", "x"), UserLogin.schoolid).status);
            AccountManage.ProDeleteFolder(folder.id.ToString());
            Assert.DoesNotContain(Personal().folders, f => f.id == folder.id);
        }

        [Fact]
        public void UploadedFileIsListedFoundAndDownloaded()
        {
            byte[] bytes = { 1, 2, 3, 4, 5, 250 };
            CloudFile file = Upload("成绩单.xlsx", bytes);
            Assert.Equal(0, file.folderID);
            Assert.Equal("成绩单.xlsx", AccountManage.GetSearchPerYun("folderId=0&search=99&keyword=成绩").data.files.Single().fileName);
            // NetDisk shows "未搜索到相关文件" only for status 1 with no files
            SearchPersonalCloud none = AccountManage.GetSearchPerYun("folderId=0&search=99&keyword=没有");
            Assert.Equal(1, none.status);
            Assert.Empty(none.data.files);
            string dir = Path.Combine(Path.GetTempPath(), "sc-down-" + System.Guid.NewGuid().ToString("N"));
            AccountManage.DownloadFile(UserLogin.schoolUrl + "/Filedown/YunFileDown?guid=" + file.guid, "成绩单.xlsx", dir);
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(dir, "成绩单.xlsx")));
        }

        [Fact]
        public void UploadIsConfirmedOnce()
        {
            string local = Path.Combine(Path.GetTempPath(), "a.txt");
            File.WriteAllText(local, "a");
            UploadBackInfo back = AccountManage.PostPanUploadFiles(UserLogin.nameid, UserLogin.schoolid, local);
            string confirm = Json("folderId", "0", "fileName", "a.txt", "guid", back.data.guid);
            Assert.Contains("\"status\":1", AccountManage.PostProUploadFiles(confirm));
            Assert.Contains("\"status\":0", AccountManage.PostProUploadFiles(confirm));
        }

        [Fact]
        public void FileIsMovedToAnotherFolder()
        {
            CloudFile file = Upload("m.txt", new byte[] { 7 });
            AccountManage.PostJsonMoveOrCopy(Json("IsCopy", "false", "FileIds", file.id.ToString(), "ClassIds", "0,1", "ToPersonal", "true", "schoolId", UserLogin.schoolid));
            Assert.Equal(1, Personal().files.Single(f => f.fileName == "m.txt").folderID);
        }

        [Fact]
        public void FileIsCopied()
        {
            CloudFile file = Upload("c.txt", new byte[] { 9, 9 });
            AccountManage.PostJsonMoveOrCopy(Json("IsCopy", "true", "FileIds", file.id.ToString(), "ClassIds", "0,1", "ToPersonal", "true", "schoolId", UserLogin.schoolid));
            var copies = Personal().files.Where(f => f.fileName == "c.txt").OrderBy(f => f.folderID).ToList();
            Assert.Equal(new[] { 0, 1 }, copies.Select(f => f.folderID));
            Assert.NotEqual(copies[0].guid, copies[1].guid);
        }

        [Fact]
        public void DeletedFileLeavesTheListing()
        {
            CloudFile file = Upload("d.txt", new byte[] { 1 });
            AccountManage.ProDelete("ids=" + file.id + "&schoolId=" + UserLogin.schoolid);
            Assert.DoesNotContain(Personal().files, f => f.id == file.id);
        }

        [Fact]
        public void ClassDiskOfOwnClassIsListed()
        {
            SearchPublicYun cloud = AccountManage.GetPublicYun("folderId=0&classId=0&search=0&usertype=teacher&schoolId=" + UserLogin.schoolid);
            Assert.Equal("一年级1班", cloud.data.classes.Single().className);
            Assert.Equal("班级相册", cloud.data.classPan.folders.Single().folderName);
            Assert.Equal(0, AccountManage.GetPublicYun("folderId=0&classId=2&search=0&usertype=teacher&schoolId=1").status);
        }

        [Fact]
        public void SchoolDiskListsANewFolder()
        {
            AccountManage.AddSchoolFolder(Json("FolderName", "校历", "Pid", "0", "OwnnerType", "3", "ownnerSchoolId", UserLogin.schoolid, "schoolId", UserLogin.schoolid));
            SearchPersonalCloud school = AccountManage.GetSchoolCloud("folderId=0&search=0&schoolId=" + UserLogin.schoolid);
            Assert.Equal(new[] { "学校文件", "校历" }, school.data.folders.Select(f => f.folderName));
            Assert.Contains(AccountManage.SchoolCloudPan(0, UserLogin.schoolid).data.folders, f => f.folderName == "校历" && f.childFolders != null);
        }
    }
}
