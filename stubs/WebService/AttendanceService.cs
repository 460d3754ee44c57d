// The web service's methods on its data: the seed (seed.json: caller password, jobs, contract
// sites, employees) and, in memory while it runs, the attendance rows and the codes issued to
// supervisors. Replies use the app's own classes from src/Models where they hold all a reply needs.
using System.Globalization;
using System.Text.Json;
using ixvitor.Models;

namespace WebService
{
    public class AttendanceService
    {
        readonly object gate = new object();
        readonly Seed seed;
        readonly List<Attendance_Details> attendance = new List<Attendance_Details>();
        readonly Dictionary<(int Forman, int Contract, string Day), string> issuedCodes = new Dictionary<(int, int, string), string>();

        public AttendanceService(string seedPath)
        {
            seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath));
            foreach (var employee in seed.Employees)
                employee.JobDescription = seed.Jobs.FirstOrDefault(j => j.Job_Code == employee.Job_Code)?.Description;
        }

        public string CallerPassword => seed.CallerPassword;

        static string Today => DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>The reply of one method, or null for a method the service does not have.</summary>
        public object Call(string method, Func<string, string> arg)
        {
            lock (gate)
            {
                switch (method)
                {
                    case "logon": return Logon(arg("Emp_Code"), arg("Password"), arg("Device_ID"));
                    case "EmpList": return seed.Employees;
                    case "Jobs": return seed.Jobs;
                    case "EmpNew": return EmpNew(arg("id"), arg("name"), arg("nationality"), arg("phone"), arg("job"));
                    case "EmpActivate": return EmpActivate(arg("empCode"), arg("Job"), arg("Active"), arg("Password"), arg("salary"));
                    case "Get_Contracts": return seed.Contracts;
                    case "Get_Formn_Contracts": return seed.Contracts.Where(c => c.Forman.ToString() == arg("forman")).ToList();
                    case "Get_Formans": return Formans(arg("ContractId"));
                    case "ContractUpdate": return ContractUpdate(arg("Contract"), arg("Latitude"), arg("Longitude"));
                    case "GetLocationForContract": return new[] { SiteAt(arg("Latitude"), arg("Longitude")) ?? new Contract() };
                    case "GetCode": return GetCode(arg("forman_code"), arg("Latitude"), arg("Longitude"));
                    case "tain": return CheckIn(arg("UserCode"), arg("qrcode"), arg("Latitude"), arg("Longitude"));
                    case "Attendance_Today": return attendance.Where(a => a.Work_Day == Today).ToList();
                    case "Attendance_Details": return AttendanceDetails(arg("User"), arg("Emp_Code"));
                    default: return null;
                }
            }
        }

        List<Employee> Logon(string code, string password, string deviceId)
        {
            var employee = seed.Employees.FirstOrDefault(e => e.Emp_Code.ToString() == code && e.Password != null && e.Password == password);
            if (employee == null)
                return new List<Employee>();
            employee.Device_ID = deviceId;
            bool active = employee.AppAccess == "Yes";
            employee.Can_Log = active ? "Y" : "N";
            employee.Log_Reson = active ? null : "الحساب غير مفعل، راجع المسؤول";
            return new List<Employee> { employee };
        }

        WebResalt[] EmpNew(string civilId, string name, string nationality, string phone, string job)
        {
            if (seed.Employees.Any(e => e.Emp_Civil_ID == civilId))
                return Reply(1, "الرقم المدني مسجل مسبقا");
            int code = 1001;
            while (seed.Employees.Any(e => e.Emp_Code == code))
                code++;
            seed.Employees.Add(new Employee
            {
                Emp_Code = code,
                Emp_Name = name,
                Emp_Civil_ID = civilId,
                Nationality = nationality,
                remark = phone,
                JobDescription = job,
                Job_Code = seed.Jobs.FirstOrDefault(j => j.Description == job)?.Job_Code ?? 0,
                User_Group = "No",
                AppAccess = "No"
            });
            return Reply(0, code.ToString());
        }

        WebResalt[] EmpActivate(string empCode, string jobCode, string active, string password, string salary)
        {
            var employee = seed.Employees.FirstOrDefault(e => e.Emp_Code.ToString() == empCode);
            if (employee == null)
                return Reply(1, "العامل غير موجود");
            var job = seed.Jobs.FirstOrDefault(j => j.Job_Code.ToString() == jobCode);
            if (job != null)
            {
                employee.Job_Code = job.Job_Code;
                employee.JobDescription = job.Description;
            }
            employee.AppAccess = active;
            employee.Password = password;
            employee.Day_Salary = salary;
            return Reply(0, "تم");
        }

        List<Employee> Formans(string contractId)
        {
            var supervisors = seed.Contracts.Where(c => contractId == "0" || c.Contract_ID.ToString() == contractId).Select(c => c.Forman);
            return seed.Employees.Where(e => supervisors.Contains(e.Emp_Code)).ToList();
        }

        WebResalt[] ContractUpdate(string contractId, string latitude, string longitude)
        {
            var contract = seed.Contracts.FirstOrDefault(c => c.Contract_ID.ToString() == contractId);
            if (contract == null)
                return Reply(1, "العقد غير موجود");
            if (Number(latitude) == null || Number(longitude) == null)
                return Reply(1, "الموقع غير صحيح");
            contract.Latitude = latitude;
            contract.Longitude = longitude;
            return Reply(0, "تم");
        }

        QRcode[] GetCode(string formanCode, string latitude, string longitude)
        {
            var site = SiteAt(latitude, longitude);
            if (site == null)
                return new[] { new QRcode { Code = "0" } };
            var key = (int.Parse(formanCode), site.Contract_ID, Today);
            if (!issuedCodes.TryGetValue(key, out string code))
                issuedCodes[key] = code = Guid.NewGuid().ToString("N").Substring(0, 12);
            return new[]
            {
                new QRcode
                {
                    Code = code,
                    Contract_ID = site.Contract_ID,
                    Contract_Description = site.Contract_Description,
                    emp_counter = attendance.Count(a => a.Work_Day == Today && a.Contract_ID == site.Contract_ID)
                }
            };
        }

        WebResalt[] CheckIn(string userCode, string qrcode, string latitude, string longitude)
        {
            var worker = seed.Employees.FirstOrDefault(e => e.Emp_Code.ToString() == userCode);
            if (worker == null)
                return Reply(1, "العامل غير موجود");
            var issued = issuedCodes.FirstOrDefault(c => c.Key.Day == Today && c.Value == qrcode);
            if (issued.Value == null)
                return Reply(1, "الرمز غير صحيح او منتهي");
            var site = seed.Contracts.First(c => c.Contract_ID == issued.Key.Contract);
            if (!Near(site, latitude, longitude))
                return Reply(1, "انت خارج موقع العمل");
            var row = attendance.FirstOrDefault(a => a.Work_Day == Today && a.Client_Emp_Code == worker.Emp_Code);
            string now = DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture);
            if (row == null)
            {
                attendance.Add(new Attendance_Details
                {
                    Contract_ID = site.Contract_ID,
                    Contract_Description = site.Contract_Description,
                    Client_Emp_Code = worker.Emp_Code,
                    Name_Arabic = worker.Emp_Name,
                    Client_Emp_Civil_ID = worker.Emp_Civil_ID,
                    Job_Description = worker.JobDescription,
                    Work_Day = Today,
                    Work_In = now,
                    Work_Out = "",
                    Day_Salary = Number(worker.Day_Salary) ?? 0,
                    Forman = issued.Key.Forman
                });
                return Reply(0, "تم تسجيل الحضور");
            }
            if (row.Work_Out != "")
                return Reply(1, "تم تسجيل الحضور والانصراف لهذا اليوم");
            row.Work_Out = now;
            row.Work_To_Pay = row.Day_Salary;
            row.Balance = row.Work_To_Pay - row.Paid;
            return Reply(0, "تم تسجيل الانصراف");
        }

        List<Attendance_Details> AttendanceDetails(string user, string empCode)
        {
            if (user == "Supper")
                return attendance;
            if (user == "No")
                return attendance.Where(a => a.Client_Emp_Code.ToString() == empCode).ToList();
            return new List<Attendance_Details>();
        }

        Contract SiteAt(string latitude, string longitude)
        {
            return seed.Contracts
                .Where(c => Near(c, latitude, longitude))
                .OrderBy(c => Meters(Number(c.Latitude).Value, Number(c.Longitude).Value, Number(latitude).Value, Number(longitude).Value))
                .FirstOrDefault();
        }

        bool Near(Contract site, string latitude, string longitude)
        {
            double? lat = Number(latitude), lon = Number(longitude), siteLat = Number(site.Latitude), siteLon = Number(site.Longitude);
            if (lat == null || lon == null || siteLat == null || siteLon == null)
                return false;
            return Meters(siteLat.Value, siteLon.Value, lat.Value, lon.Value) <= seed.SiteDistanceMeters;
        }

        /// <summary>Great-circle distance (haversine) in meters.</summary>
        static double Meters(double lat1, double lon1, double lat2, double lon2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            double dLat = Radians(lat2 - lat1), dLon = Radians(lon2 - lon1);
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }

        static double? Number(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : (double?)null;
        }

        static WebResalt[] Reply(int id, string message) => new[] { new WebResalt { ID = id, Mesage = message } };
    }

    public class Seed
    {
        public string CallerPassword { get; set; }
        public double SiteDistanceMeters { get; set; }
        public List<Jobs> Jobs { get; set; }
        public List<Contract> Contracts { get; set; }
        public List<Employee> Employees { get; set; }
    }

    public class Contract
    {
        public int Contract_ID { get; set; }
        public string Contract_Description { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int Forman { get; set; }
    }

    public class Employee
    {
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
