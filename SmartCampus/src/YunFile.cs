/*
 * Holds one cloud file's display data as bindable properties. Each setter stores its value and
 * then raises PropertyChanged with its own property name through FirePropertyChanged, so bound
 * views refresh. The creation-time setter is the only one that reshapes its input: it parses the
 * value and keeps it as a minute-precision string. Defaults point the two image fields at files
 * under the application base directory.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace SmartCampus
{
    /// <summary>
    /// 云文件
    /// </summary>
    public class YunFile : INotifyPropertyChanged
    {
        /// <summary>
        /// Built by plain string concatenation, so it relies on BaseDirectory ending with a
        /// separator; the path is absolute to the install folder.
        /// </summary>
        string _FileIco = AppDomain.CurrentDomain.BaseDirectory + @"imgs\user.png";
        bool _FileSelect = false;
        string _FileName;
        /// <summary>
        /// Starts as an image path under the install folder, like the icon field, until a caller
        /// assigns a value.
        /// </summary>
        string _FileCreator = AppDomain.CurrentDomain.BaseDirectory + @"uiresources\FileType\OtherType.png";
        string _FileSize;
        string _FilesCreaterTime;
        /// <summary>
        /// Starts as three dots, so the operation column shows this text before any assignment.
        /// </summary>
        string _FileFun = "●●●";
        string _FileGuid;
        string _FolderId;
        string _FolderPid;
        /// <summary>
        /// Starts at 0 until assigned.
        /// </summary>
        int _OwnnerType;
        /// <summary>
        /// 复选
        /// </summary>
        public bool FileSelect
        {
            get { return _FileSelect; }
            set
            {
                _FileSelect = value;
                FirePropertyChanged("FileSelect");
            }
        }
        /// <summary>
        /// 文件图像
        /// </summary>
        public string FileIco
        {
            get { return _FileIco; }
            set
            {
                _FileIco = value;
                FirePropertyChanged("FileIco");
            }
        }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            set
            {
                _FileName = value;
                FirePropertyChanged("FileName");
            }
        }
        /// <summary>
        /// 创建者
        /// </summary>
        public string FileCreator
        {
            get { return _FileCreator; }
            set
            {
                _FileCreator = value;
                FirePropertyChanged("FileCreator");
            }
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize
        {
            get { return _FileSize; }
            set
            {
                _FileSize = value;
                FirePropertyChanged("FileSize");
            }
        }
        /// <summary>
        /// 文件创建时间
        /// </summary>
        public string FilesCreaterTime
        {
            get { return _FilesCreaterTime; }
            set
            {

                // The raw input is stored first; if parsing below throws, the field keeps that raw
                // text and no change notification is raised.
                _FilesCreaterTime = value;
                // Parses with the current culture; a null value gives DateTime.MinValue, while
                // text that is not a date throws FormatException out of the setter.
                DateTime time = Convert.ToDateTime(_FilesCreaterTime);
                // The getter returns this reformatted text rather than the assigned one. It has no
                // seconds and uses 24-hour time, and "/" becomes the current culture's date
                // separator.
                _FilesCreaterTime = time.ToString("yyyy/MM/dd HH:mm");
                FirePropertyChanged("FilesCreaterTime");
            }
        }
        /// <summary>
        /// 文件操作
        /// </summary>
        public string FileFun
        {
            get { return _FileFun; }
            set
            {
                _FileFun = value;
                FirePropertyChanged("FileFun");
            }
        }
        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileGuid
        {
            get { return _FileGuid; }
            set
            {
                _FileGuid = value;
                FirePropertyChanged("FileGuid");
            }
        }
        /// <summary>
        /// 文件夹Id
        /// </summary>
        public string FolderId
        {
            get { return _FolderId; }
            set
            {
                _FolderId = value;
                FirePropertyChanged("FolderId");
            }
        }
        /// <summary>
        /// 该文件的父节点ID
        /// </summary>
        public string FolderPid
        {
            get { return _FolderPid; }
            set
            {
                _FolderPid = value;
                FirePropertyChanged("FolderPid");
            }
        }
        /// <summary>
        /// 文件的所属类型
        /// </summary>
        public int OwnnerType
        {
            get { return _OwnnerType; }
            set
            {
                _OwnnerType = value;
                FirePropertyChanged("OwnnerType");
            }
        }
        public virtual event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual, so a derived type can change how notifications are raised.
        /// </summary>
        public virtual void FirePropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe on another thread after the null
            // check cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            // With no subscribers, nothing is raised.
            if (handler != null)
            {
 
                handler(this, new PropertyChangedEventArgs(propertyName));

            }
        }

    }
}
