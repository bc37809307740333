/*
 * Keeps the current login session in static members shared by all code in the process:
 * credentials, the access token, the grant type, and the user's profile and school details.
 * Nothing here resets them, so each value stays until it is assigned again.
 */
namespace SmartCampusModel
{
    public class UserLogin
    {
        #region
        /// <summary>
        /// 登录用户信息
        /// </summary>
        private static string _userName;
        private static string _password;
        private static string _token;
        /// <summary>
        /// grant_type is a public mutable field starting as "password"; assigning it changes the
        /// value for every caller.
        /// </summary>
        public static string grant_type = "password";
        /// <summary>
        /// UserName, passWord and accessToken only read and write their private static backing
        /// fields, adding no checks.
        /// </summary>
        public static string UserName
        {
            get { return UserLogin._userName; }
            set { UserLogin._userName = value; }
        }
        public static string passWord
        {
            get { return UserLogin._password; }
            set { UserLogin._password = value; }
        }
        public static string accessToken
        {
            get { return UserLogin._token; }
            set { UserLogin._token = value; }
        }

        public static string appkey { get; set; }
        public static string nameid { get; set; }
        public static string name { get; set; }
        public static int sex { get; set; }
        public static string birthday { get; set; }
        public static string address { get; set; }
        public static string mobile { get; set; }
        public static string headerurl { get; set; }
        public static string schoolid { get; set; }
        public static string expersion { get; set; }
        public static string schoolName { get; set; }
        public static string schoolUrl { get; set; }
        public static string schoolState { get; set; }
        public static object Progress { get; set; }
        #endregion

    }
}
