/*
 * Wraps a status code, a message and a list of ParentLists. Each entry links a parent's id, name,
 * mobile, virtual number and face string to a student id and a login count. The constructor starts
 * data as an empty list.
 */
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class ParentList
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<ParentLists> data { get; set; }

        public ParentList()
        {
            data = new List<ParentLists>();
        }
    }

    public class ParentLists
    {
        public ParentLists()
        { }

        /// <summary>
        /// Sets eight of the nine properties in the order given. pinyin is not a parameter, so it
        /// stays null until it is assigned separately, and the parameterless constructor leaves all
        /// nine properties at their defaults.
        /// </summary>
        public ParentLists(string face1, string userid, int studentid, int parentid, string name1, string parentmobile, string virtualnum, int logincount)
        {
            face = face1;
            user_id = userid;
            student_id = studentid;
            parent_id = parentid;
            name = name1;
            parent_mobile = parentmobile;
            virtual_num = virtualnum;
            loginCount = logincount;
           
        }
        public string face { get; set; }
        public string user_id { get; set; }
        public int student_id { get; set; }
        public int parent_id { get; set; }
        public string name { get; set; }
        public string pinyin { get; set; }
        public string parent_mobile { get; set; }
        public string virtual_num { get; set; }
        /// <summary>  
        /// 登陆的次数   
        /// </summary>  
        public int loginCount { get; set; }
      
    }
}
