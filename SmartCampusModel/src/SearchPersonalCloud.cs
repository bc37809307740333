/*
 * Holds one search result. SearchPersonalCloud carries a status, a message and a SearchData with
 * size totals, a keyword, a pid and lists of files, folders and folderNav entries. Folders nest
 * through childFolders across the fixed types FoldersItem, Childfolder, Childfolder1, Childfolder2
 * and Childfolder3, giving five typed levels. Childfolder3's childFolders is object[], so anything
 * deeper has no typed shape. No constructors create the lists, so each one is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class SearchPersonalCloud
    {
        public int status { get; set; }
        public object message { get; set; }
        public SearchData data { get; set; }
    }

    public class SearchData
    {
        public int id { get; set; }
        public string userId { get; set; }
        /// <summary>
        /// Sizes are doubles here, while MyYunPan and NewYunPan keep them as strings. createTime is
        /// a string, so no date parsing happens at this level.
        /// </summary>
        public double userdSize { get; set; }
        public double totalSize { get; set; }
        public int fileCount { get; set; }
        public string createTime { get; set; }
        public int state { get; set; }
        public int currentClass { get; set; }
        public string keyword { get; set; }
        public string pid { get; set; }
        public List<CloudFile> files { get; set; }
        public List<FoldersItem> folders { get; set; }
        /// <summary>
        /// Each FolderNav entry carries only an id and a folderName.
        /// </summary>
        public List<FolderNav> folderNav { get; set; }
    }

    public class CloudFile
    {
        public int id { get; set; }
        public string guid { get; set; }
        public string fileName { get; set; }
        /// <summary>
        /// fileSize is a double and createTime is a DateTime, but delTime is a plain string.
        /// </summary>
        public double fileSize { get; set; }
        public int fileType { get; set; }
        public DateTime createTime { get; set; }
        public string ossmD5 { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        /// <summary>
        /// ownnerClass is a string here, whereas the MyYunPan and NewYunPan file types use an int.
        /// </summary>
        public string ownnerClass { get; set; }
        public int state { get; set; }
        public string ownnerName { get; set; }
        public int folderID { get; set; }
        public string ossUrl { get; set; }
        public string delTime { get; set; }
        public int days { get; set; }
    }

    public class FoldersItem
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public string createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public string ownnerClass { get; set; }
        public string ownnerSchoolId { get; set; }
        public int state { get; set; }
        /// <summary>
        /// Every folder level repeats the same twelve properties and differs only in the element
        /// type of childFolders, so a field added to one level must be added to each of the others
        /// to keep them alike.
        /// </summary>
        public List<Childfolder> childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class Childfolder
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public string createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public string ownnerClass { get; set; }
        public string ownnerSchoolId { get; set; }
        public int state { get; set; }
        public List<Childfolder1> childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class Childfolder1
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public string createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public string ownnerClass { get; set; }
        public string ownnerSchoolId { get; set; }
        public int state { get; set; }
        public List<Childfolder2> childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class Childfolder2
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public string createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public string ownnerClass { get; set; }
        public string ownnerSchoolId { get; set; }
        public int state { get; set; }
        public List<Childfolder3> childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class Childfolder3
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public string createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public string ownnerClass { get; set; }
        public string ownnerSchoolId { get; set; }
        public int state { get; set; }
        /// <summary>
        /// object[] entries carry no type, so readers must cast them, and this array is null until
        /// assigned.
        /// </summary>
        public object[] childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class FolderNav
    {
        public int id { get; set; }
        public string folderName { get; set; }
    }
}
