/*
 * Models a nested result: MyYunPan carries a status, a message and a Data object with a personal
 * tab and a public tab. The personal tab holds one Personpan with its own Filelist and Folderlist
 * lists. The public tab holds a list of Classpanlist, each with Filelist1 and Folderlist1 lists.
 * In each tab the unused branch is typed object. Constructors in Personpan, Publicpantab and
 * Classpanlist start their lists empty, so callers can Add to them straight away.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class MyYunPan
    {
        public int status { get; set; }
        public object message { get; set; }
        /// <summary>
        /// data has no initializer, so it is null until assigned.
        /// </summary>
        public Data data { get; set; }
    }

    public class Data
    {
        public Personalpantab personalPanTab { get; set; }
        public Publicpantab publicPanTab { get; set; }
    }

    public class Personalpantab
    {
        public string name { get; set; }
        public int panType { get; set; }
        public Personpan personPan { get; set; }
        /// <summary>
        /// Typed object, so nothing checks what is stored here, and any reader must cast it.
        /// </summary>
        public object classPanList { get; set; }
    }

    public class Personpan
    {
        /// <summary>
        /// usedSize and totalSize are strings, so any arithmetic on them needs parsing first.
        /// </summary>
        public string usedSize { get; set; }
        public string totalSize { get; set; }
        public int fileCount { get; set; }
        public List<Filelist> fileList { get; set; }
        public List<Folderlist> folderList { get; set; }
        public string userId { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int schoolId { get; set; }
        public string schoolName { get; set; }

        /// <summary>
        /// Both lists start empty so Add works right after construction, but a later assignment of
        /// null to either property removes that guarantee.
        /// </summary>
        public Personpan()
        {
            folderList = new List<Folderlist>();
            fileList = new List<Filelist>();
        }

    }

    public class Filelist
    {
        public Filelist()
        { }

        /// <summary>
        /// Copies all ten arguments into the matching properties, while the parameterless
        /// constructor above leaves strings null, ints zero and createTime at DateTime.MinValue.
        /// </summary>
        public Filelist(string guid, string filename, string filesize, int filetype, int folderid, string fileurl, DateTime createtime, string ownnerid, int ownnerclass, int ownnertype)
        {
            this.guid = guid;
            fileName = filename;
            fileSize = filesize;
            fileType = filetype;
            folderID = folderid;
            fileUrl = fileurl;
            createTime = createtime;
            ownnerID = ownnerid;
            ownnerClass = ownnerclass;
            ownnerType = ownnertype;
        }
        public string guid { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public int fileType { get; set; }
        public int folderID { get; set; }
        public string fileUrl { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerID { get; set; }
        public int ownnerClass { get; set; }
        public int ownnerType { get; set; }
    }

    public class Folderlist
    {
        public Folderlist()
        {

        }

        /// <summary>
        /// Sets all seven properties. The owner arguments come in the order ownnerid, ownnertype,
        /// ownnerclass, which reverses Filelist's ownnerclass, ownnertype. For example,
        /// Filelist(..., "u1", 3, 1) sets class 3, but Folderlist(..., "u1", 3, 1, ...) sets type
        /// 3.
        /// </summary>
        public Folderlist(int id, int pid, string foldername, string ownnerid, int ownnertype, int ownnerclass, DateTime createtime)
        {
            this.id = id;
            this.pid = pid;
            folderName = foldername;
            ownnerID = ownnerid;
            ownnerType = ownnertype;
            ownnerClass = ownnerclass;
            createTime = createtime;
        }

        public int id { get; set; }
        public int pid { get; set; }
        public string folderName { get; set; }
        public string ownnerID { get; set; }
        public int ownnerType { get; set; }
        public int ownnerClass { get; set; }
        public DateTime createTime { get; set; }
    }

    public class Publicpantab
    {
        public string name { get; set; }
        public int panType { get; set; }
        /// <summary>
        /// Typed object here, mirroring personalPanTab's classPanList, so only classPanList is the
        /// typed branch of this tab.
        /// </summary>
        public object personPan { get; set; }
        public List<Classpanlist> classPanList { get; set; }

        /// <summary>
        /// Starts classPanList as an empty list, but personPan stays null.
        /// </summary>
        public Publicpantab()
        {
            classPanList = new List<Classpanlist>();
        }
    }

    public class Classpanlist
    {
        public string usedSize { get; set; }
        public string totalSize { get; set; }
        public int fileCount { get; set; }
        /// <summary>
        /// Filelist1 and Folderlist1 have the same properties as Filelist and Folderlist, but they
        /// are separate types, so values must be copied field by field between them.
        /// </summary>
        public List<Filelist1> fileList { get; set; }
        public List<Folderlist1> folderList { get; set; }
        public string userId { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int schoolId { get; set; }
        public string schoolName { get; set; }
         /// <summary>
         /// Both lists start empty, matching Personpan's constructor.
         /// </summary>
         public Classpanlist()
        {
            fileList = new List<Filelist1>();
            folderList = new List<Folderlist1>();
        }
    }

    public class Filelist1
    {
        public string guid { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public int fileType { get; set; }
        public int folderID { get; set; }
        public string fileUrl { get; set; }
        public DateTime createTime { get; set; }
        public string ownnerID { get; set; }
        public int ownnerClass { get; set; }
        public int ownnerType { get; set; }
    }

    public class Folderlist1
    {
        public int id { get; set; }
        public int pid { get; set; }
        public string folderName { get; set; }
        public string ownnerID { get; set; }
        public int ownnerType { get; set; }
        public int ownnerClass { get; set; }
        public DateTime createTime { get; set; }
    }
}
