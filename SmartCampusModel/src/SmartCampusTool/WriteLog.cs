/*
 * Appends one timestamped line per call to error.log beside the program. Any exception while
 * writing is swallowed, so WriteError never throws to its caller.
 */
using System;
using System.IO;

namespace SmartCampusTool
{
    /// <summary>
    /// 错误日志，写在程序目录下的 error.log
    /// </summary>
    public static class WriteLog
    {
        public static void WriteError(string text)
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
