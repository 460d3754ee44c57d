/*
 * Describes one employee record stored as a row of the SQLite Employee table, with most fields
 * held as strings.
 */
using SQLite;

namespace ixvitor.Models
{
    public class Employee
    {
        /// <summary>
        /// SQLite assigns ID on insert, so new records can leave it at zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int Emp_Code { get; set; }
        public string Emp_Name { get; set; }
        public int Job_Code { get; set; }
        public string JobDescription { get; set; }
        public string Password { get; set; }
        public string AppAccess { get; set; }
        public string Emp_Civil_ID { get; set; }
        public string Nationality { get; set; }
        public string Day_Salary { get; set; }
        public string remark { get; set; }
        public string Device_ID { get; set; }
        public string Can_Log { get; set; }
        public string Log_Reson { get; set; }
        public string User_Group { get; set; }



    }
}
