/*
 * Describes one school group: its school, group id and name, and numeric flags.
 */
namespace SmartCampusModel
{
    public class TeamModel
    {
        public int school_id { get; set; }
        public string school_name { get; set; }
        public int numtype{get;set;}
        public string group_id { get; set; }
        public string group_name { get; set; }
        /// <summary>
        /// isclass and isClass are separate properties; setting one leaves the other unchanged.
        /// </summary>
        public int isclass { get; set; }
        /// <summary>
        /// 1：班级 0：教师组（教师分组接口的写法）
        /// </summary>
        public int isClass { get; set; }

        public TeamModel()
        {
        }

    }
}
