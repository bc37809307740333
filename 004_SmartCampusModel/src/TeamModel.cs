namespace SmartCampusModel
{
    /// <summary>
    /// A school group or class as listed for the signed-in user; group_id is a string while
    /// school_id is an int.
    /// </summary>
    public class TeamModel
    {
        public int school_id { get; set; }
        public string school_name { get; set; }
        public int numtype{get;set;}
        public string group_id { get; set; }
        public string group_name { get; set; }
        public int isclass { get; set; }

        public TeamModel()
        {
        }

    }
}
