/*
 * Static helpers for the desktop client. They read and write this program's entry under the Run
 * registry key so it can start at sign-in, and set the embedded browser emulation value. They also
 * map file suffixes to packed icon URIs, identify files by their first two bytes, format file
 * sizes, and look up or search users. lookUserInfo and Search share state through UserDefinition
 * tables: lookUserInfo fills the cached full tables from SmartCampusCommon.SQLiteConnect on first
 * use, and Search replaces the per-search result tables. ReturnFileType relies on
 * CheckTrueFileName, whose signature strings take the same digit form as the FileExtension values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using NIM;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;

namespace SmartCampus
{
    public class CommonInfo
    {
        /// <summary>
        /// 开机自启动
        /// </summary>
        /// <param name="started"></param>
        public static bool SetSelfStarting(bool started)
        {
            RegistryKey local = null;
            // GetSelfStarting reads the same value name, so the two methods agree only while both
            // strings match.
            string keyName = "SmartCampus";
            try
            {
                string applicationExecutablePath = Application.ExecutablePath;
                // The key is opened writable. If the current user's Run key can't be opened, the
                // code falls back to creating or opening the machine-wide key, which usually needs
                // administrator rights; a failure there lands in the catch and returns false.
                local = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (local == null)
                {
                    local = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }
                if (started)
                {
                    // The default of -1 makes a missing value read as "-1", which never equals an
                    // executable path. So enabling writes the entry when it is absent and skips
                    // the write when it already points at this executable.
                    object value = local.GetValue(keyName, -1);
                    if (!value.ToString().Equals(applicationExecutablePath))
                    {
                        local.SetValue(keyName, applicationExecutablePath);
                    }
                    local.Close();
                }
                else
                {
                    object obj3 = local.GetValue(keyName, -1);
                    // Disabling removes the entry only when it points at this executable; an entry
                    // naming another path is left in place.
                    if (obj3.ToString().Equals(applicationExecutablePath))
                    {
                        if (!obj3.ToString().Equals("-1"))
                        {
                            local.DeleteValue(keyName);
                        }
                    }
                    local.Close();
                }
                // True means no exception was thrown, not that the registry value changed.
                return true;
            }
            catch (Exception)
            {
                if (local != null)
                {
                    local.Close();
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the stored path, "-1" when no entry exists, or null when registry access throws.
        /// Like SetSelfStarting, it opens the key writable and may create the machine-wide key.
        /// </summary>
        public static string GetSelfStarting()
        {
            RegistryKey local = null;
            string keyName = "SmartCampus";
            try
            {
                string applicationExecutablePath = Application.ExecutablePath;
                local = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (local == null)
                {
                    local = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }
                object value = local.GetValue(keyName, -1);
                local.Close();
                return value.ToString();
            }
            catch (Exception)
            {
                if (local != null)
                {
                    local.Close();
                }
                return null;
            }
        }
        //设置浏览器控件使用IE11内核
        public static void SetBrowser()
        {
            try
            {
                RegistryKey fbeRegistry = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", true);
                // Writes only when the feature key already exists under the current user; nothing
                // is created otherwise. The second name covers the hosting-process executable and
                // gets the same DWORD value.
                if (fbeRegistry != null)
                {
                    //设置当前项目启动时对应的注册表值;Key为项目所在bin文件夹下的exe文件名
                    fbeRegistry.SetValue("SmartCampus.exe", 11001, RegistryValueKind.DWord);
                    fbeRegistry.SetValue("SmartCampus.vshost.exe", 11001, RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
                // Any registry error is rethrown unchanged to the caller.
                throw;
            }
        }
        /// <summary>  
        /// 文件类型枚举  
        /// </summary>  
        public enum FileExtension
        {
            /// <summary>
            /// Each value is the decimal first byte followed by the decimal second byte, as
            /// CheckTrueFileName builds it; for example, bytes 12 and 34 give 1234. Several members
            /// share a value (COM, EXE and DLL; the four office types; SQL and RDP), so a value
            /// can't be turned back into one specific name.
            /// </summary>
            JPG = 255216,
            GIF = 7173,
            BMP = 6677,
            PNG = 13780,
            COM = 7790,
            EXE = 7790,
            DLL = 7790,
            RAR = 8297,
            ZIP = 8075,
            XML = 6063,
            HTML = 6033,
            ASPX = 239187,
            CS = 117115,
            JS = 119105,
            TXT = 210187,
            SQL = 255254,
            BAT = 64101,
            BTSEED = 10056,
            RDP = 255254,
            PSD = 5666,
            PDF = 3780,
            CHM = 7384,
            LOG = 70105,
            REG = 8269,
            HLP = 6395,
            DOC = 208207,
            XLS = 208207,
            DOCX = 208207,
            XLSX = 208207,
        }
        /// <summary>
        /// Matching is exact and case-sensitive on a lowercase suffix with no dot, so "JPG" or
        /// ".jpg" fall through to OtherType. The special word "folder" selects the folder icon.
        /// </summary>
        public static string FileTypeImage(string suffix)
        {
            if (suffix == "folder")//文件夹
            {
                return "pack://application:,,,/uiresources/FileType/FolderType.png";
            }
            else if (suffix == "jpg" || suffix == "bmp" || suffix == "gif" || suffix == "pic" || suffix == "png" || suffix == "tif")//图片
            {
                return "pack://application:,,,/uiresources/FileType/ImgType.png";
            }
            else if (suffix == "pdf")//PDF
            {
                return "pack://application:,,,/uiresources/FileType/PdfType.png";
            }
            else if (suffix == "ppt" || suffix == "pptx" || suffix == "ppsx")//ppt
            {
                return "pack://application:,,,/uiresources/FileType/PptType.png";
            }
            else if (suffix == "txt")//txt
            {
                return "pack://application:,,,/uiresources/FileType/TxtType.png";
            }
            else if (suffix == "avi" || suffix == "aiff" || suffix == "mov" || suffix == "mpeg" || suffix == "mpg" || suffix == "qt" || suffix == "viv" || suffix == "ram")//视频
            {
                return "pack://application:,,,/uiresources/FileType/VideoType.png";
            }
            else if (suffix == "doc" || suffix == "docx" || suffix == "rtf")//文档
            {
                return "pack://application:,,,/uiresources/FileType/DocType.png";
            }
            else if (suffix == "xlsx" || suffix == "xls" || suffix == "xlsm" || suffix == "csv")//xls
            {
                return "pack://application:,,,/uiresources/FileType/XlsType.png";
            }
            else if (suffix == "zip" || suffix == "rar")//压缩包
            {
                return "pack://application:,,,/uiresources/FileType/RarType.png";
            }
            else if (suffix == "apk")
            {
                return "pack://application:,,,/uiresources/FileType/ApkType.png";
            }
            else if (suffix == "exe")
            {
                return "pack://application:,,,/uiresources/FileType/ExeType.png";
            }
            else
            {
                return "pack://application:,,,/uiresources/FileType/OtherType.png";
            }

        }
        public static string[] lookUserInfo(string Id)
        {
            try
            {
                // Both slots stay null when no table matches, so a miss returns this empty pair
                // rather than null.
                string[] str2 = new string[2];
                // Doubling single quotes keeps the id inside the quoted DataTable.Select literal;
                // for example, O'Neil becomes user_id='O''Neil'. A null id is searched as an empty
                // string.
                string escapedId = (Id ?? string.Empty).Replace("'", "''");
                // A table that is already loaded is used as is and never reloaded here.
                if (UserDefinition.Allteacher != null)
                {
                    DataRow[] rowArray = UserDefinition.Allteacher.Select("user_id='" + escapedId + "'");
                    if (rowArray.Length != 0)
                    {
                        // Column positions differ per table: teacher rows give [7] then [1],
                        // student rows [2] then [7], parent rows [5] then [1]. Only the first
                        // matching row is used.
                        str2[0] = rowArray[0].ItemArray[7].ToString();
                        str2[1] = rowArray[0].ItemArray[1].ToString();
                        return str2;
                    }
                }
                else
                {
                    // If this load returns null, the whole lookup returns null without trying
                    // students or parents.
                    UserDefinition.Allteacher = SmartCampusCommon.SQLiteConnect.GetAlldata(1);
                    if (UserDefinition.Allteacher == null)
                    {
                        return null;
                    }
                    DataRow[] rowArray2 = UserDefinition.Allteacher.Select("user_id='" + escapedId + "'");
                    if (rowArray2.Length != 0)
                    {
                        str2[0] = rowArray2[0].ItemArray[7].ToString();
                        str2[1] = rowArray2[0].ItemArray[1].ToString();
                        return str2;
                    }
                }
                if (UserDefinition.Alldtstudent != null)
                {
                    // Students are filtered on id, while teachers and parents are filtered on
                    // user_id.
                    string filterExpression = "id='" + escapedId + "'";
                    DataRow[] rowArray3 = UserDefinition.Alldtstudent.Select(filterExpression);
                    if (rowArray3.Length != 0)
                    {
                        str2[0] = rowArray3[0].ItemArray[2].ToString();
                        str2[1] = rowArray3[0].ItemArray[7].ToString();
                        return str2;
                    }
                }
                else
                {
                    string str4 = "id='" + escapedId + "'";
                    UserDefinition.Alldtstudent = SmartCampusCommon.SQLiteConnect.GetAlldata(0);
                    if (UserDefinition.Alldtstudent == null)
                    {
                        return null;
                    }
                    DataRow[] rowArray4 = UserDefinition.Alldtstudent.Select(str4);
                    if (rowArray4.Length != 0)
                    {
                        str2[0] = rowArray4[0].ItemArray[2].ToString();
                        str2[1] = rowArray4[0].ItemArray[7].ToString();
                        return str2;
                    }
                }
                if (UserDefinition.Alldtparent != null)
                {
                    DataRow[] rowArray5 = UserDefinition.Alldtparent.Select("user_id='" + escapedId + "'");
                    if (rowArray5.Length != 0)
                    {
                        str2[0] = rowArray5[0].ItemArray[5].ToString();
                        str2[1] = rowArray5[0].ItemArray[1].ToString();
                        return str2;
                    }
                }
                else
                {
                    UserDefinition.Alldtparent = SmartCampusCommon.SQLiteConnect.GetAlldata(2);
                    if (UserDefinition.Alldtparent == null)
                    {
                        return null;
                    }
                    DataRow[] rowArray6 = UserDefinition.Alldtparent.Select("user_id='" + escapedId + "'");
                    if (rowArray6.Length != 0)
                    {
                        str2[0] = rowArray6[0].ItemArray[5].ToString();
                        str2[1] = rowArray6[0].ItemArray[1].ToString();
                        return str2;
                    }
                }
                return str2;
            }
            catch (Exception)
            {
                // Any exception, such as a bad filter or a missing column index, also gives null,
                // the same as a failed load.
                return null;
            }
        }

        /// <summary>
        /// Input made only of digits is searched with mode "0"; anything else, including an empty
        /// string, uses "1". All three result tables are overwritten together, and a null sinfo
        /// makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static void Search(string sinfo)
        {
            Regex regex = new Regex("^[0-9]+$");
            if (regex.IsMatch(sinfo))
            {
                UserDefinition.dtteacher = SmartCampusCommon.SQLiteConnect.SearchTeacher("0", sinfo);
                UserDefinition.dtparent = SmartCampusCommon.SQLiteConnect.SearchParent("0", sinfo);
                UserDefinition.dtstudent = SmartCampusCommon.SQLiteConnect.SearchStudent("0", sinfo);
            }
            else
            {
                UserDefinition.dtteacher = SmartCampusCommon.SQLiteConnect.SearchTeacher("1", sinfo);
                UserDefinition.dtparent = SmartCampusCommon.SQLiteConnect.SearchParent("1", sinfo);
                UserDefinition.dtstudent = SmartCampusCommon.SQLiteConnect.SearchStudent("1", sinfo);
            }
        }
        //读取本地文件头信息  
        public static string CheckTrueFileName(string path)
        {
            // The file is opened before the try, so a missing file or access error propagates to
            // the caller.
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            // An empty file returns " " because the first ReadByte throws and is caught. A
            // one-byte file returns only that byte's digits. Bytes 7 and 80 give "780".
            string fileclass = " ";
            try
            {
                fileclass = r.ReadByte().ToString();
                byte buffer = r.ReadByte();
                fileclass += buffer.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Closing the reader also closes the stream, so the second close has no further
            // effect.
            r.Close();
            fs.Close();
            return fileclass;
        }

        //通过文件头返回文件类型  
        public static string ReturnFileType(string path)
        {
            // Short or unknown signatures fall through to "error". The returned labels are not
            // consistent in case.
            string fileclass = CheckTrueFileName(path);
            if (fileclass == "255216" || fileclass == "7173" || fileclass == "6677" || fileclass == "13780")
            {
                return "Image";
            }
            else if (fileclass == "208207")
            {
                // Legacy Word, Excel and PowerPoint files share this header value.
                return "DOC";
            }
            else if (fileclass == "7790")
            {
                return "com";
            }
            else if (fileclass == "8297")
            {
                return "rar";
            }
            else if (fileclass == "8075")
            {
                return "ZIP";
            }
            else if (fileclass == "210187")
            {
                return "TXT";
            }
            else if (fileclass == "3780")
            {
                return "PDF";
            }
            return "error";
        }
        /// <summary>  
        /// 文件大小单位自动转换  
        /// </summary>  
        public static string FileSizeUnit(string local,double num)
        {
            string str = "";
            // "1" means num is in bytes and is first converted to KB; any other value means num is
            // already in KB. Trace: "1" with 3145728 gives 3072 KB, which is over 1024, so the
            // result is "3.00MB". Exactly 1024 stays "1024.00KB" because the test is strict.
            if (local== "1") {
                num=num/ 1024.0;
            }
            if (num > 1024) {
                str = (num / 1024.0).ToString("F2") + "MB";
                // Switches to GB when the MB figure passes 1024; for example, 2097152 KB is 2048
                // MB, giving "2.00GB".
                if (num / 1024.0 > 1024) {
                    str = (num / 1024.0 / 1024.0).ToString("F2") + "GB";
                }
            }
            else {
                str = num.ToString("F2") + "KB";
            }
            return str;
        }

        /// <summary>  
        /// 文件大小单位自动转换  
        /// </summary>  
        public static string GetFileSize(string Len)
        {
            string str = Len;
            string[] strArray = new string[] { "B", "KB", "MB", "GB" };
            int index = 1;
            if (Convert.ToDouble(str) <= 1024)
            {
                return string.Format("{0:N3}", Convert.ToDouble(str)) + strArray[index];
            }
            else
            {
                // Each pass divides by 1024 and moves up one unit, stopping at GB, and the value
                // is re-parsed from its string form each time. For example, "2048" gives
                // "2.000MB", and "5000000" goes to 4882.8125 MB, then 4.768 GB, giving "4.768GB".
                // N3 adds the current culture's group separators.
                while (Convert.ToDouble(str) >= 1024 && index + 1 < strArray.Length)
                {
                    index++;
                    str = (Convert.ToDouble(str) / 1024.0).ToString();
                }
                return string.Format("{0:N3}", Convert.ToDouble(str)) + strArray[index];
            }
        }
    }

}
