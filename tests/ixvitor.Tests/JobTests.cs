using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ixvitor.Tests
{
    /// <summary>One test a job, through App and its pages as the phone stand-in drives them.</summary>
    public class JobTests
    {
        /// <summary>
        /// Each row is one job: its credentials, the name and job shown in the groups panel, the
        /// header of the page the app opens first for that job, and one entry expected in that
        /// job's menu. The worker lands on ta, while supervisor and administrator land on TodayTA.
        /// </summary>
        [Theory]
        [InlineData("1001", "1111", "سالم العامل", "عامل", "== ta", "اليوميات")]
        [InlineData("2001", "2222", "ناصر المشرف", "مشرف", "== TodayTA", "اضافة عامل")]
        [InlineData("3001", "3333", "مدير النظام", "مدير", "== TodayTA", "تحديث موقع العقود")]
        public void SignInShowsTheGroupsPanelAndFirstPage(string code, string password, string name, string job, string firstPage, string menuEntry)
        {
            using (var session = new Session())
            {
                // SignIn types both fields and taps mLogon. The returned screen holds both the
                // panel and the first page, so every string is searched in one text.
                string screen = session.SignIn(code, password);
                Assert.Contains("== MyControlPanel", screen);
                Assert.Contains(name, screen);
                Assert.Contains(job, screen);
                Assert.Contains(firstPage, screen);
                Assert.Contains(menuEntry, screen);
                // A good sign-in raises no alert at all.
                Assert.Empty(session.Phone.TakeAlerts());
            }
        }

        [Fact]
        public void SignInIsRefusedWithTheReason()
        {
            using (var session = new Session())
            {
                // The checks follow the order the app makes them: with both fields empty only the
                // missing code is reported, then with a code only the missing password, then a
                // wrong password. Each field keeps what was typed, so later commands add only the
                // next field.
                session.Run("tap mLogon");
                Assert.Equal(new[] { "تنبيه ! |  حدد رمز المستخدم ." }, session.Phone.TakeAlerts());
                session.Run("type txtUser_Code 1001", "tap mLogon");
                Assert.Equal(new[] { "تنبيه ! |  حدد رمز الدخول ." }, session.Phone.TakeAlerts());
                session.Run("type txtUser_Password 9999", "tap mLogon");
                Assert.Equal(new[] { "تنبيه ! | البيانات المدخلة غير صحيحه  ." }, session.Phone.TakeAlerts());
                // Account 1002 is the inactive one that WorkerListFiltersByStatusAndName lists.
                // Its sign-in is refused with an alert that differs from the wrong-password one,
                // and the app stays on MainPage.
                string screen = session.SignIn("1002", "1212");
                Assert.Equal(new[] { "تنبيه ! | الحساب غير مفعل، راجع المسؤول" }, session.Phone.TakeAlerts());
                Assert.StartsWith("== MainPage", screen);
            }
        }

        [Fact]
        public void StoredUserIsSignedInAgainAtStart()
        {
            using (var session = new Session())
            {
                // Restart disposes the Handset and builds a new one on the same data folder, so
                // the new app signs in from the stored user without any typing.
                session.SignIn("1001", "1111");
                string screen = session.Restart();
                Assert.Contains("== MyControlPanel", screen);
                Assert.Contains("سالم العامل", screen);
            }
        }

        [Fact]
        public async Task SignOutForgetsTheStoredUser()
        {
            using (var session = new Session())
            {
                session.SignIn("1001", "1111");
                // Entry 2 of the worker's menu signs out. The app returns to MainPage, the stored
                // row is gone from App.DBemac, and so a restart opens on MainPage instead of the
                // panel.
                Assert.StartsWith("== MainPage", session.Run("item ListViewMenu 2"));
                Assert.Empty(await App.DBemac.GetsCurrentEmployee());
                Assert.StartsWith("== MainPage", session.Restart());
            }
        }

        [Fact]
        public void EndTheAppQuitsIt()
        {
            using (var session = new Session())
            {
                session.SignIn("1001", "1111");
                // Session gives Handset a callback that sets Quit, so Quit being true shows that
                // entry 3 asked the app to close.
                session.Run("item ListViewMenu 3");
                Assert.True(session.Quit);
            }
        }

        [Fact]
        public void SupervisorShowsTheSitesCodeOfTheDay()
        {
            using (var session = new Session())
            {
                // A worker is checked in through the service first, so the supervisor's page shows
                // the site, the supervisor and a line holding just 1.
                session.CheckIn(1001, 2001, Session.Site1);
                session.SignIn("2001", "2222");
                string screen = session.Run("item ListViewMenu 0");
                Assert.Contains("== formanBarcode", screen);
                Assert.Contains("مشروع الشويخ", screen);
                Assert.Contains("ناصر المشرف", screen);
                Assert.Contains("  1\n", screen);
                // The code is the last word of the qcode line and must equal what GetCode returns
                // for the same supervisor and position. Single fails if no such line, or more than
                // one, is drawn.
                string code = screen.Split('\n').Single(line => line.Contains("qcode: barcode")).Split(' ').Last();
                Assert.Equal(session.Code(2001, Session.Site1), code);

                // Reach(false) points the proxy at port 9 on loopback. Leaving the page and coming
                // back asks for the code again, and the failure gives one no-internet alert.
                session.Reach(false);
                session.Run("item ListViewMenu 1", "item ListViewMenu 0");
                Assert.Equal(new[] { "تنبيه ! | لا يوجد اتصال بالانتدنت حاول مرة اخري  ." }, session.Phone.TakeAlerts());
            }
            // At the Away position no site matches, so no qcode view is drawn and the unknown-site
            // alert is raised.
            using (var session = new Session(Session.Away))
            {
                session.SignIn("2001", "2222");
                Assert.DoesNotContain("qcode", session.Run("item ListViewMenu 0"));
                Assert.Contains("تنبيه ! | لم يتم التعرف علي مشروع الموقع الحالي  .", session.Phone.TakeAlerts());

                // The code is asked again every 15 seconds while the page is shown, and no more once it is left.
                session.Run("item ListViewMenu 1");
                // The 16-second wait covers one 15-second period, and WaitIdle lets pending work
                // finish. An empty alert list shows no timer call ran after the page was left,
                // since each call from Away would raise the unknown-site alert again.
                Thread.Sleep(TimeSpan.FromSeconds(16));
                session.Phone.WaitIdle();
                Assert.Empty(session.Phone.TakeAlerts());
            }
        }

        [Fact]
        public void WorkerChecksInWithTheSupervisorsCode()
        {
            using (var session = new Session())
            {
                // Code asks GetCode for supervisor 2001 at Site1, the same position this Session
                // gives the phone.
                string code = session.Code(2001, Session.Site1);
                session.SignIn("1001", "1111");
                string screen = session.Run("item ListViewMenu 0");
                Assert.Contains("مشروع الشويخ", screen);
                Assert.Contains("ButtonScan [Scaan]\n", screen);

                Console.SetIn(new StringReader("not-the-code\n"));
                session.Run("tap ButtonScan");
                Assert.Equal(new[] { "خطا  | الرمز غير صحيح او منتهي" }, session.Phone.TakeAlerts());

                Console.SetIn(new StringReader(code + "\n"));
                screen = session.Run("tap ButtonScan");
                // A good code gives the check-in alert and opens ta, whose row 0 starts with
                // today's date in yyyy-MM-dd form.
                Assert.Equal(new[] { "تم التحضير   | تم التحضير" }, session.Phone.TakeAlerts());
                Assert.Contains("== ta", screen);
                Assert.Contains("    0: " + DateTime.Now.ToString("yyyy-MM-dd"), screen);
            }
        }

        [Fact]
        public void DailyLogShowsTheWorkersOwnRowsAndEveryRowToGroupS()
        {
            using (var session = new Session())
            {
                // Worker 1001 sees only its own row in talist, ending with its site's name. Rows
                // takes the four-space-indented lines after the "  talist:" header.
                session.CheckIn(1001, 2001, Session.Site1);
                session.CheckIn(1002, 2002, Session.Site2);
                string row = Assert.Single(Session.Rows(session.SignIn("1001", "1111"), "talist"));
                Assert.EndsWith("| مشروع الشويخ", row);

                // Entry 2 signs the worker out. For the administrator, 3001, entry 1 opens ta,
                // where both rows show.
                session.Run("item ListViewMenu 2");
                session.SignIn("3001", "3333");
                string all = session.Run("item ListViewMenu 1");
                Assert.Contains("== ta", all);
                Assert.Equal(2, Session.Rows(all, "talist").Length);
            }
        }

        [Fact]
        public void TodaysAttendanceFiltersByContractAndSupervisor()
        {
            using (var session = new Session())
            {
                // Worker 1001 is checked in under supervisor 2001 at Site1 and worker 1002 under
                // 2002 at Site2, so each filter below is told apart by which of the two names
                // shows.
                session.CheckIn(1001, 2001, Session.Site1);
                session.CheckIn(1002, 2002, Session.Site2);
                string supervisor = session.SignIn("2001", "2222");
                Assert.Contains("سالم العامل", supervisor);
                Assert.DoesNotContain("خالد العامل", supervisor);

                // Entry 4 of the supervisor's menu signs out. The administrator's first page then
                // lists both workers.
                session.Run("item ListViewMenu 4");
                string all = session.SignIn("3001", "3333");
                Assert.Contains("سالم العامل", all);
                Assert.Contains("خالد العامل", all);

                // PickerContracts index 1 keeps only the first site's row. Index 0 brings all
                // contracts back before the supervisor filter is tried.
                string firstSite = session.Run("pick PickerContracts 1");
                Assert.Contains("سالم العامل", firstSite);
                Assert.DoesNotContain("خالد العامل", firstSite);

                session.Run("pick PickerContracts 0");
                // The forman picker lists "all" first and then the supervisors, with the picked
                // one in brackets. Index 2 is supervisor 2002, whose worker alone remains.
                string secondSupervisor = session.Run("pick forman 2");
                Assert.Contains("forman: الكل | ناصر المشرف | [فهد المشرف]", secondSupervisor);
                Assert.Contains("خالد العامل", secondSupervisor);
                Assert.DoesNotContain("سالم العامل", secondSupervisor);
            }
        }

        [Fact]
        public void SupervisorRegistersAWorker()
        {
            using (var session = new Session())
            {
                // With a three-digit civil id the form is not sent and nothing is alerted; EmpList
                // has no such name afterwards.
                session.SignIn("2001", "2222");
                session.Run("item ListViewMenu 1", "type EmpCivilId 123", "type EmpName علي", "type EmpNationality كويتي",
                    "type EmpJob عامل", "type Empphone 99887766", "tap ButtonSave");
                Assert.Empty(session.Phone.TakeAlerts());
                Assert.DoesNotContain("علي", session.Call("EmpList", ""));

                // With the service cut off, the 12-digit id lets the form send, and the send
                // fails. The page stays on EmpRegistering with the no-internet alert, and the
                // fields keep their values, so a bare tap after Reach(true) sends again.
                session.Reach(false);
                Assert.Contains("== EmpRegistering", session.Run("type EmpCivilId 290010112345", "tap ButtonSave"));
                Assert.Equal(new[] { "تنبيه ! | لا يوجد اتصال بالانتدنت حاول مرة اخري  ." }, session.Phone.TakeAlerts());
                session.Reach(true);

                string screen = session.Run("tap ButtonSave");
                // The sent form gives the added alert and moves to formanBarcode. The service then
                // lists the worker under code 1003.
                Assert.Equal(new[] { "تم اضافة العامل   | الاتصال مع المسئول للتفعيل" }, session.Phone.TakeAlerts());
                Assert.Contains("== formanBarcode", screen);
                Assert.Contains("\"Emp_Code\":1003,\"Emp_Name\":\"علي\"", session.Call("EmpList", ""));
            }
        }

        [Fact]
        public void WorkerListFiltersByStatusAndName()
        {
            using (var session = new Session())
            {
                // The administrator's worker list opens with PickerStatus on its first entry,
                // which shows only inactive workers, and 1002 is the one row. Index 1 shows active
                // workers only, and index 2 shows all, which msearsh then narrows by name.
                session.SignIn("3001", "3333");
                string inactive = session.Run("item ListViewMenu 2");
                Assert.Contains("PickerStatus: [لا] | نعم | الجميع", inactive);
                Assert.Equal(new[] { "0: خالد العامل | عامل" }, Session.Rows(inactive, "EmpList"));

                string active = session.Run("pick PickerStatus 1");
                Assert.Contains("سالم العامل", active);
                Assert.DoesNotContain("خالد العامل", active);

                string named = session.Run("pick PickerStatus 2", "type msearsh فهد");
                Assert.Equal(new[] { "0: فهد المشرف | مشرف" }, Session.Rows(named, "EmpList"));
            }
        }

        [Fact]
        public void AdministratorActivatesAWorker()
        {
            using (var session = new Session())
            {
                session.SignIn("3001", "3333");
                // Row 0 of the inactive list opens 1002's details.
                string details = session.Run("item ListViewMenu 2", "item EmpList 0");
                Assert.Contains("== EmployeeDetails", details);
                Assert.Contains("خالد العامل", details);

                // Job index 1, a day salary, active status and a new password are saved with the
                // button labelled حفظ. The service then holds Job_Code 2, the new password and
                // AppAccess Yes, and 1002 can sign in with that password.
                string list = session.Run("pick PickerJob 1", "type Day_Salary 12", "pick PickerStatus 1", "type Password 12#34", "tap حفظ");
                Assert.Equal(new[] { "حفظ البيانات ! | تم حفظ البيانات ." }, session.Phone.TakeAlerts());
                Assert.Contains("== EmployeeUpdate", list);
                Assert.Contains("\"Emp_Code\":1002,\"Emp_Name\":\"خالد العامل\",\"Job_Code\":2,\"JobDescription\":\"مشرف\",\"Password\":\"12#34\",\"AppAccess\":\"Yes\"", session.Call("EmpList", ""));

                session.Run("item ListViewMenu 4");
                Assert.Contains("== MyControlPanel", session.SignIn("1002", "12#34"));
            }
        }

        [Fact]
        public void AdministratorMovesAContractSite()
        {
            // The phone stands at a new position. Contract row 1 starts at Site2's coordinates,
            // its update page shows the phone's latitude, and ButtonSave writes the phone's
            // position into the list shown after saving.
            using (var session = new Session("29.2801,47.9612"))
            {
                session.SignIn("3001", "3333");
                string sites = session.Run("item ListViewMenu 3");
                Assert.Contains("    1: 2 | 29.2775 | 47.958 | مشروع الفروانية", sites);

                string update = session.Run("item talist 1");
                Assert.Contains("== ContractUpdateLocation", update);
                Assert.Contains("29.2801", update);

                string saved = session.Run("tap ButtonSave");
                Assert.Equal(new[] { "حفظ البيانات ! | تم حفظ البيانات ." }, session.Phone.TakeAlerts());
                Assert.Contains("== ContractList", saved);
                Assert.Contains("    1: 2 | 29.2801 | 47.9612 | مشروع الفروانية", saved);
            }
        }
    }
}
