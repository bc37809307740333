/*
 * Keeps the saved login settings in accinfo.data as one Base64 string of DES-encrypted JSON, and
 * inside that JSON the Name and Password are each DES-encrypted again. GetAccountList finds the
 * file under the application base. LoadData decrypts and deserializes it, and then the two fields
 * are decrypted a second time. SaveLoginAccounts picks the path and seeds a missing file with a
 * default record. It then encrypts the two fields of the caller's object in place and passes it to
 * SaveData, which copies four fields onto the loaded record and rewrites the whole file. Every
 * step uses the same key and IV constants.
 */
using Microsoft.Win32;
using NimUtility.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SmartCampusNimSDK
{
    /// <summary>
    ///操作accinfo.data文档的类。后期如果文档格式有更改，请先修改类的格式，再修改文档，最后再修改本文档操作类(从上往下的修改文件的顺序)。
    ///注：运用JsonParser.Deserialize<T>()反序列化时，对需要添加的属性需要加JsonProperty，否则无法反序列化进去
    /// </summary>
    public class AccounConfig
    {
        /// <summary>
        /// 配置文件的路径，记录的是帐号 
        /// </summary>
        private const string SettingFilePath = "accinfo.data";

        //对应JAVA的密钥和向量，des加密时要用到（）
        private const string DESKey = "YOUR_KEY";
        /// <summary>
        /// DES needs an 8-byte key and an 8-byte IV, and both strings are turned into bytes with
        /// ASCII, so each must stay 8 ASCII characters or creating the transform throws.
        /// </summary>
        private const string DESIV = "YOUR_IV_";

        /// <summary>
        /// 保存在accinfo.data文件中的对象，以用来判断是否自动登录与账号密码
        /// </summary>
        /// <returns></returns>
        public static SmartCampusModel.Config GetAccountList()
        {
            // Reads from the application base directory, while SaveLoginAccounts starts from the
            // current directory instead.
            string fileFullPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, SettingFilePath);
            if (!File.Exists(fileFullPath))
                return null;
            else
            {
                SmartCampusModel.Config config = LoadData(fileFullPath);
                // An empty file makes LoadData return null, and the caller then gets null too.
                if (config == null)
                    return null;

                // Null or empty fields skip decryption, such as those in the default record
                // written when the file is first created.
                if ( config.Name != null && config.Name != "")
                {
                    // If the stored text is not valid Base64, DESDecrypt returns null and Name
                    // becomes null.
                    config.Name = DESDecrypt(config.Name, DESKey, DESIV);
                }
                if ( config.Password != null && config.Password != "")
                {
                    config.Password = DESDecrypt(config.Password, DESKey, DESIV);
                }
                return config;
            }
        }

        //读取
        public static string GetSelfStarting()
        {
            // Returns the SmartCampus value from the Run key as text, "-1" when that value is
            // absent, or null when any registry call throws.
            RegistryKey R_local = null;

            try
            {
                string SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";//根据Key读取Value 
                R_local = Registry.CurrentUser.OpenSubKey(SubKey, true);//自启动项的路径 
                // When the current user has no Run key, the same path under LocalMachine is
                // created or opened and read instead.
                if (R_local == null)
                {
                    //如果该项不存在的话，则创建该子项 
                    R_local = Registry.LocalMachine.CreateSubKey(SubKey);
                }

                // A missing value gives the boxed default -1, so callers receive the string "-1"
                // and not null.
                object result = R_local.GetValue("SmartCampus", -1);
                R_local.Close();
                return result.ToString();

            }
            catch (Exception)
            {

                // The key is closed here as well, because the try block only closes it after a
                // successful read.
                if (R_local != null)
                    R_local.Close();
                return null;
            }
        }


        /// <summary>
        /// 保存到accinfo.data文件中的对象，以用来判断是否自动登录与账号密码
        /// </summary>
        /// <param name="collection"></param>
        public static void SaveLoginAccounts(SmartCampusModel.Config collection)
        {
            try
            {
                string fileFullPath = Path.Combine(Environment.CurrentDirectory, SettingFilePath);
                // When the working directory is C:\Windows\system32, the file goes beside the
                // program path stored in the SmartCampus Run value.
                if (fileFullPath == "C:\\Windows\\system32\\accinfo.data")
                {
                    fileFullPath = GetSelfStarting();
                    // Example: a Run value of C:\App\Client.exe gives C:\App\accinfo.data, while
                    // null or "-1" has no backslash and falls back to the application base.
                    fileFullPath = fileFullPath != null && fileFullPath.Contains("\\") ? fileFullPath.Substring(0, fileFullPath.LastIndexOf("\\")) + "\\accinfo.data" : Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, SettingFilePath);
                }
                if (!File.Exists(fileFullPath))
                {
                    // A missing file is first seeded with an encrypted default record, so that the
                    // LoadData call inside SaveData finds an object to update.
                    using (StreamWriter streamWriter = new StreamWriter(fileFullPath, false))
                    {
                        string file = "{\r\n  \"SchoolPrivate\": 0,\r\n  \"index\": 0,\r\n  \"Name\": \"\",\r\n  \"Password\": \"\"\r\n}";
                        streamWriter.Write(DESEncrypt(file, DESKey, DESIV));
                    }
                }

                //加密
                string strPwd = collection.Password.ToString();
                // The caller's object is changed in place and holds encrypted Name and Password
                // after this call; a null field throws and is only logged.
                collection.Password = DESEncrypt(strPwd, DESKey, DESIV);

                string strName = collection.Name.ToString();
                collection.Name = DESEncrypt(strName, DESKey, DESIV);

                SaveData(fileFullPath, collection);
            }
            catch
            {
                // Any failure, the seeding write included, is logged and swallowed, so callers are
                // not told that the save failed.
                SmartCampusTool.WriteLog.WriteError("222test20");
            }
        }

        /// <summary>
        /// 保存到accinfo.data文件中
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sourceObj"></param>
        private static void SaveData(string filePath, SmartCampusModel.Config sourceObj)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && sourceObj != null)
                {
                    // Only these four fields come from the new object, and any other fields
                    // already in the file survive the rewrite.
                    SmartCampusModel.Config config = LoadData(filePath);
                    config.Name = sourceObj.Name;
                    config.Password = sourceObj.Password;
                    config.index = sourceObj.index;
                    config.SchoolPrivate = sourceObj.SchoolPrivate;
                    string content = JsonParser.SerializeWithIndented(config);

                    //加密内容
                    string str = DESEncrypt(content, DESKey, DESIV);

                    //写入
                    File.WriteAllText(filePath, str);
                }
            }
            catch
            {
                SmartCampusTool.WriteLog.WriteError("222test26");
            }
        }

        /// <summary>
        /// 从对应文件中读取数据(解密后经反序列化返回)
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static SmartCampusModel.Config LoadData(string filePath)
        {
            SmartCampusModel.Config value = null;
            if (File.Exists(filePath))
            {
                //从一个文件中读取全部内容
                var dataStr = File.ReadAllText(filePath);
                if (dataStr == null || dataStr == "")
                {
                    return value;
                }

                //解密数据
                dataStr = DESDecrypt(dataStr, DESKey, DESIV);
                value = JsonParser.Deserialize<SmartCampusModel.Config>(dataStr);
            }

            return value;
        }

        #region DES加密解密
        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="data">内容字符串</param>
        /// <param name="key">密钥,注意长度为8</param>
        /// <returns>返回加密后的字符串</returns>
        public static string DESEncrypt(string data, string key, string iv)
        {
            // Text goes through a StreamWriter (UTF-8) into a DES CryptoStream using the
            // provider's default CBC mode and PKCS7 padding. FlushFinalBlock must follow the
            // writer's flush, or the last padded block is lost.
            byte[] byKey = Encoding.ASCII.GetBytes(key);
            byte[] byIV = Encoding.ASCII.GetBytes(iv);
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cst);
            sw.Write(data);
            sw.Flush();
            cst.FlushFinalBlock();
            sw.Flush();
            // GetBuffer may be longer than the data, so only ms.Length bytes are encoded; for
            // example, 20 bytes of text pad to 24 bytes, giving 32 Base64 characters.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="data">加密后的内容，注意要Base64解码</param>
        /// <param name="key">密钥，长度为8</param>
        /// <returns></returns>
        public static string DESDecrypt(string data, string key, string iv)
        {
            byte[] byKey = Encoding.ASCII.GetBytes(key);
            byte[] byIV = Encoding.ASCII.GetBytes(iv);

            byte[] byEnc;
            try
            {
                // Input that is not Base64 returns null here, but a wrong key or damaged cipher
                // text still throws from ReadToEnd.
                byEnc = Convert.FromBase64String(data);
            }
            catch
            {
                return null;
            }

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cst);
            return sr.ReadToEnd();
        }
        #endregion

    }
}
