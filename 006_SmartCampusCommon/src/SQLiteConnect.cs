using System;
using System.IO;

namespace SmartCampusCommon
{
    public static partial class SQLiteConnect
    {
        public static string savepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserData");
    }
}
