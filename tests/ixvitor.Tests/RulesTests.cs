using System;
using System.IO;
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
            string folder = Path.Combine(Path.GetTempPath(), "ixvitor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var db = new DBemac(Path.Combine(folder, "DBemac.db3"));
            var employee = new Employee { Emp_Code = 1001, Password = "1111", User_Group = "No" };

            await db.DeleteLoginAsync(employee);
            await db.SaveLogingsync(employee);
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
    }
}
