/*
 * Models a personal cloud-drive listing. CloudPerson wraps a status, a message and one PersonYun,
 * which holds quota figures, the files and folders at the current level, and a folder trail.
 * Folders nest through a chain of near-identical classes, PersonFold, PChildfolder, then
 * PChildfolder1, 2 and 3, where each level's childFolders is typed as the next class. The typed
 * tree therefore stops after five levels, and anything below PChildfolder3 is kept only as untyped
 * objects. Only PersonYun and PersonFold create their collections; the deeper arrays stay null
 * unless filled. CloudYun is a separate flat file record.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class CloudPerson
    {
        public int status { get; set; }
        public object message { get; set; }
        /// <summary>
        /// No constructor creates this, so data is null until it is assigned.
        /// </summary>
        public PersonYun data { get; set; }
    }
    public class PersonYun
    {
        public int id { get; set; }
        public string userId { get; set; }
        /// <summary>
        /// Used size is a float while totalSize is an int, so dividing them gives a float fraction,
        /// for example 2.5 / 10 = 0.25.
        /// </summary>
        public float userdSize { get; set; }
        public int totalSize { get; set; }
        public int fileCount { get; set; }
        public DateTime createTime { get; set; }
        public int state { get; set; }
        public int currentClass { get; set; }
        public string keyword { get; set; }
        public string pid { get; set; }
        public List<PersonFile> files { get; set; }
        public List<PersonFold> folders { get; set; }
        /// <summary>
        /// An untyped array that, unlike files and folders, the constructor does not create, so it
        /// can be null.
        /// </summary>
        public object[] folderNav { get; set; }

        /// <summary>
        /// Creates empty files and folders lists so that an empty folder can be enumerated without
        /// null checks.
        /// </summary>
        public PersonYun()
        {
            files = new List<PersonFile>();
            folders = new List<PersonFold>();
        }
    }

    public class PersonFile
    {
        public int id { get; set; }
        public string guid { get; set; }
        public string fileName { get; set; }
        public float fileSize { get; set; }
        public int fileType { get; set; }
        public DateTime createTime { get; set; }
        public string ossmD5 { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public int state { get; set; }
        public string ownnerName { get; set; }
        public int folderID { get; set; }
        public string ossUrl { get; set; }
        /// <summary>
        /// As a non-nullable DateTime, delTime reads as DateTime.MinValue when no value is
        /// supplied.
        /// </summary>
        public DateTime delTime { get; set; }
        public int days { get; set; }
    }

    public class PersonFold
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public object ownnerSchoolId { get; set; }
        public int state { get; set; }
        /// <summary>
        /// First typed level below a top folder; the constructor below makes it an empty list.
        /// </summary>
        public List<PChildfolder> childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }

        public PersonFold()
        {
            childFolders = new List<PChildfolder>();
        }

    }
    public class PChildfolder
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public object ownnerSchoolId { get; set; }
        public int state { get; set; }
        /// <summary>
        /// An array rather than a list, and never initialised, so it is null when absent; its
        /// elements are the next level, PChildfolder1.
        /// </summary>
        public PChildfolder1[] childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class PChildfolder1
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public object ownnerSchoolId { get; set; }
        public int state { get; set; }
        public PChildfolder2[] childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class PChildfolder2
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public object ownnerSchoolId { get; set; }
        public int state { get; set; }
        public PChildfolder3[] childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }

    public class PChildfolder3
    {
        public int id { get; set; }
        public string folderName { get; set; }
        public int pid { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerId { get; set; }
        public int ownnerType { get; set; }
        public object ownnerClass { get; set; }
        public object ownnerSchoolId { get; set; }
        public int state { get; set; }
        /// <summary>
        /// Deepest typed level; the children of this folder are held only as untyped objects.
        /// </summary>
        public object[] childFolders { get; set; }
        public int deep { get; set; }
        public int days { get; set; }
    }
    /// <summary>
    /// A flat record separate from the drive tree. ids and fileSize are strings here, while
    /// PersonFile uses an int id and a float fileSize, so copying values between the two needs
    /// conversion.
    /// </summary>
    public class CloudYun
    {
        public string ids { get; set; }
        public string guid { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public int fileType { get; set; }
        public DateTime createTime { get; set; }
        public int folderID { get; set; }
        public string localpath { get; set; }
        public int upordown { get; set; }
        public int type { get; set; }
    }

}
