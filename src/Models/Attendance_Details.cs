/*
 * Holds one attendance and pay row for a client employee under a contract, keyed by Contract_ID
 * and Client_Emp_Code. Day and clock times are kept as strings and money amounts as doubles. No
 * member computes anything, so Balance and Day_Salary hold only what a caller sets.
 */
namespace ixvitor.Models
{
    public class Attendance_Details
    {
        public int Contract_ID { get; set; }
        public string Contract_Description { get; set; }

        //client_emp_code
        public int Client_Emp_Code { get; set; }

    
        //client_emp_arabic_name
        public string Name_Arabic { get; set; }

        public string Client_Emp_Civil_ID { get; set; }

        public string Job_Description { get; set; }

        //Work_Day
        public string Work_Day { get; set; }

        //Work_In
        public string Work_In { get; set; }

        //Work_Out
        public string Work_Out { get; set; }

        //Work_To_Pay
        public double Work_To_Pay { get; set; }

        //Paid
        public double Paid { get; set; }

        //Pay
        public string Pay { get; set; }

        //Pay_DateTime
        public string Pay_DateTime { get; set; }

        //Balance
        public double Balance { get; set; }

        //Day_Salary
        public double Day_Salary { get; set; }

        public int Forman { get; set; }



    }
}
