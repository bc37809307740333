/*
 * Extends the MyYunPan layout with a third tab. NewYunData holds personal, public and school tabs.
 * Each tab has a name, a panType and three slots, and only one slot per tab is typed: personPan in
 * the personal tab, classPanList in the public tab and schoolPan in the school tab. The typed
 * branches carry size strings, a file count, owner and school details, and their own Ps, Pb or Sp
 * file and folder list types. Those types add ownnerSchoolId to the fields in MyYunPan's lists. No
 * constructors are defined, so every nested object and list is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class NewYunPan
    {
        public int status { get; set; }
        public object message { get; set; }
        /// <summary>
        /// data is null until assigned.
        /// </summary>
        public NewYunData data { get; set; }
    }

    public class NewYunData
    {
        public PersonalpanData personalPanTab { get; set; }
        public PublicpanData publicPanTab { get; set; }
        public SchoolpanData schoolPanTab { get; set; }
    }

    public class PersonalpanData
    {
        public string name { get; set; }
        public int panType { get; set; }
        /// <summary>
        /// C# names are case-sensitive, so PersonPan here and Personpan in MyYunPan are distinct
        /// types in the same namespace, and naming the wrong one still compiles.
        /// </summary>
        public PersonPan personPan { get; set; }
        public object classPanList { get; set; }
        public object schoolPan { get; set; }
    }

    public class PersonPan
    {
        public string usedSize { get; set; }
        public string totalSize { get; set; }
        public int fileCount { get; set; }
        /// <summary>
        /// With no constructor, fileList and folderList start null, unlike Personpan, whose
        /// constructor creates them.
        /// </summary>
        public List<PsFilelist> fileList { get; set; }
        public List<PsFolderlist> folderList { get; set; }
        public string userId { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int schoolId { get; set; }
        public string schoolName { get; set; }
    }

    public class PsFilelist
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
        /// <summary>
        /// ownnerSchoolId is the only property this class adds beyond Filelist.
        /// </summary>
        public int ownnerSchoolId { get; set; }
        public int ownnerType { get; set; }
    }

    public class PsFolderlist
    {
        public int id { get; set; }
        public int pid { get; set; }
        public string folderName { get; set; }
        public string ownnerID { get; set; }
        public int ownnerType { get; set; }
        public int ownnerClass { get; set; }
        public int ownnerSchoolId { get; set; }
        public DateTime createTime { get; set; }
    }

    public class PublicpanData
    {
        public string name { get; set; }
        public int panType { get; set; }
        public object personPan { get; set; }
        /// <summary>
        /// The only typed slot of the public tab; it is null until assigned.
        /// </summary>
        public List<PbClasspanlist> classPanList { get; set; }
        public object schoolPan { get; set; }
    }

    public class PbClasspanlist
    {
        public string usedSize { get; set; }
        public string totalSize { get; set; }
        public int fileCount { get; set; }
        public List<PbFilelist> fileList { get; set; }
        public List<PbFolderlist> folderList { get; set; }
        public string userId { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int schoolId { get; set; }
        public string schoolName { get; set; }
    }

    public class PbFilelist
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
        public int ownnerSchoolId { get; set; }
        public int ownnerType { get; set; }
    }

    public class PbFolderlist
    {
        public int id { get; set; }
        public int pid { get; set; }
        public string folderName { get; set; }
        public string ownnerID { get; set; }
        public int ownnerType { get; set; }
        public int ownnerClass { get; set; }
        public int ownnerSchoolId { get; set; }
        public DateTime createTime { get; set; }
    }

    public class SchoolpanData
    {
        public string name { get; set; }
        public int panType { get; set; }
        public object personPan { get; set; }
        public object classPanList { get; set; }
        /// <summary>
        /// The only typed slot of the school tab, while personPan and classPanList stay untyped
        /// object.
        /// </summary>
        public Schoolpan schoolPan { get; set; }
    }

    public class Schoolpan
    {
        public string usedSize { get; set; }
        public string totalSize { get; set; }
        public int fileCount { get; set; }
        public List<SpFilelist> fileList { get; set; }
        public List<SpFolderlist> folderList { get; set; }
        public string userId { get; set; }
        public int classId { get; set; }
        public string className { get; set; }
        public int schoolId { get; set; }
        public string schoolName { get; set; }
    }

    public class SpFilelist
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
        public int ownnerSchoolId { get; set; }
        public int ownnerType { get; set; }
    }

    public class SpFolderlist
    {
        public int id { get; set; }
        public int pid { get; set; }
        public string folderName { get; set; }
        public string ownnerID { get; set; }
        public int ownnerType { get; set; }
        public int ownnerClass { get; set; }
        public int ownnerSchoolId { get; set; }
        public DateTime createTime { get; set; }
    }
}
