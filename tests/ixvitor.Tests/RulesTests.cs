/*
 * Checks single rules of the app: the local sign-in store, how CurrentLocation cuts coordinates,
 * forgetting a stored user the service refuses, what check-in and registration need before
 * anything is sent, the no-connection alert, and keeping the job on activation. The first two
 * tests use DBemac and CurrentLocation directly; the rest go through Session. Test parallelization
 * is off for the whole assembly because each Session sets process-wide state: GPS_LOCATION,
 * XDG_DATA_HOME and HttpClient.DefaultProxy.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ixvitor.Databases;
using ixvitor.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixvitor.Tests
{
    public class RulesTests
    {
        [Fact]
        public async Task SignInStoreKeepsTheSavedUserUntilDeleted()
        {
            // A fresh temporary folder means the database starts empty, so DeleteLoginAsync before
            // saving must not throw on an empty store. One save leaves exactly one row, and
            // deleting that row empties the store.
            string folder = Path.Combine(Path.GetTempPath(), "ixvitor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var db = new DBemac(Path.Combine(folder, "DBemac.db3"));
            var employee = new Employee { Emp_Code = 1001, Password = "1111", User_Group = "No" };

            await db.DeleteLoginAsync(employee);
            await db.SaveLoginAsync(employee);
            var stored = await db.GetsCurrentEmployee();
            Assert.Single(stored);
            Assert.Equal(1001, stored[0].Emp_Code);
            Assert.Equal("1111", stored[0].Password);

            await db.DeleteLoginAsync(stored[0]);
            Assert.Empty(await db.GetsCurrentEmployee());
        }

        [Fact]
        public async Task LocationIsCutToTenCharactersOrReportsNoFix()
        {
            string saved = Environment.GetEnvironmentVariable("GPS_LOCATION");
            try
            {
                // The 11-character latitude is cut to its first ten characters, 29.3759681, while
                // the five-character longitude is kept whole, minus sign included; a fix sets the
                // title ok.
                Environment.SetEnvironmentVariable("GPS_LOCATION", "29.37596812,-47.9");
                var fix = new CurrentLocation();
                await fix.GetLocation();
                Assert.Equal("ok", fix.DisplayAlertTitle);
                Assert.Equal("29.3759681", fix.Latitude);
                Assert.Equal("-47.9", fix.Longitude);

                Environment.SetEnvironmentVariable("GPS_LOCATION", null);
                var none = new CurrentLocation();
                await none.GetLocation();
                Assert.Equal("Location", none.DisplayAlertTitle);
                Assert.Null(none.Latitude);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GPS_LOCATION", saved);
            }
        }

        [Fact]
        public async Task StoredUserWhoseSignInFailsIsForgotten()
        {
            using (var session = new Session())
            {
                session.SignIn("1001", "1111");
                // The password is changed at the service behind the app's back, so the stored 1111
                // no longer matches. The restart lands on MainPage with the wrong-data alert, and
                // the stored row is removed.
                session.Call("EmpActivate", "empCode=1001&Job=1&Active=Yes&Password=5555&salary=10");
                Assert.StartsWith("== MainPage", session.Restart());
                Assert.Equal(new[] { "تنبيه ! | البيانات المدخلة غير صحيحه  ." }, session.Phone.TakeAlerts());
                Assert.Empty(await App.DBemac.GetsCurrentEmployee());
            }
        }

        [Fact]
        public void CheckInNeedsAFixAndAScannedCode()
        {
            // An empty GPS_LOCATION counts as no fix, so the scan button is drawn disabled and the
            // empty-location alert is raised. Once a position is set, leaving and reopening the
            // page enables it. An empty input line is a cancelled scan, which leaves the app on
            // empta with no alert and sends nothing to Attendance_Today.
            using (var session = new Session(""))
            {
                session.SignIn("1001", "1111");
                Assert.Contains("ButtonScan [Scaan] (disabled)", session.Run("item ListViewMenu 0"));
                Assert.Equal(new[] { "Location | الموقع فارغ" }, session.Phone.TakeAlerts());

                Environment.SetEnvironmentVariable("GPS_LOCATION", Session.Site1);
                session.Run("item ListViewMenu 1", "item ListViewMenu 0");
                Console.SetIn(new StringReader("\n"));
                Assert.Contains("== empta", session.Run("tap ButtonScan"));
                Assert.Empty(session.Phone.TakeAlerts());
                Assert.Equal("[]", session.Call("Attendance_Today", ""));
            }
        }

        [Fact]
        public void PagesSayWhenTheServiceCannotBeReached()
        {
            using (var session = new Session())
            {
                session.SignIn("1001", "1111");
                // With the proxy on port 9, the daily log page raises a no-connection alert that
                // differs from the no-internet one the registration and barcode pages use.
                session.Reach(false);
                session.Run("item ListViewMenu 1");
                Assert.Equal(new[] { "تنبيه ! | لا يوجد اتصال ." }, session.Phone.TakeAlerts());
            }
        }

        [Fact]
        public void RegistrationSendsOnlyAFullForm()
        {
            using (var session = new Session())
            {
                session.SignIn("2001", "2222");
                // The first tap has a seven-digit phone; the second has a blank name after the
                // phone is fixed. Neither sends the form, and neither raises an alert.
                session.Run("item ListViewMenu 1", "type EmpCivilId 290010112345", "type EmpName علي", "type EmpNationality كويتي",
                    "type EmpJob عامل", "type Empphone 1234567", "tap ButtonSave", "type EmpName  ", "type Empphone 99887766", "tap ButtonSave");
                Assert.Empty(session.Phone.TakeAlerts());
                Assert.DoesNotContain("290010112345", session.Call("EmpList", ""));
            }
        }

        [Fact]
        public void ActivationKeepsTheJobWhenNoneIsPicked()
        {
            using (var session = new Session())
            {
                session.SignIn("3001", "3333");
                // No job is picked before saving, so 1002 keeps Job_Code 1, unlike job 2 in
                // AdministratorActivatesAWorker.
                session.Run("item ListViewMenu 2", "item EmpList 0", "pick PickerStatus 1", "type Password 4321", "tap حفظ");
                Assert.Contains("\"Emp_Code\":1002,\"Emp_Name\":\"خالد العامل\",\"Job_Code\":1,", session.Call("EmpList", ""));
            }
        }
    }
}
