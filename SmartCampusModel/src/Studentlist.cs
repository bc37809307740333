/*
 * Holds one flat record pairing a student with a parent. It carries names, mobiles, genders, user
 * id strings, numeric ids and login counts for each side, plus class and grade ids, with
 * studentcode and class_name kept as strings.
 */
namespace SmartCampusModel
{
   public  class Studentlist
    {
     public string studentName { get; set; }
        public string class_name { get; set; }
        public string studentcode { get; set; }
        public string studentMobile { get; set; }
        public string gender { get; set; }
        public string parentName { get; set; }
        public string parentMobile { get; set; }
        public string parentGender { get; set; }
        public string studentUserId { get; set; }
        public string parentUserId { get; set; }
        public int studentId { get; set; }
        public int parentId { get; set; }
        public int studentLoginCount { get; set; }
        public int parentLoginCount { get; set; }
        public int classId { get; set; }
        public int gradeId { get; set; }

    }
}
