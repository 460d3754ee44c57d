using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Phone;
using Xunit;

namespace ixvitor.Tests
{
    /// <summary>
    /// The web service on a free loopback port, with a fresh seed, and the app on the phone
    /// stand-in reaching it through the proxy setting; the data folder is a temporary one.
    /// </summary>
    sealed class Session : IDisposable
    {
        public const string Site1 = "29.3375,47.94";
        public const string Site2 = "29.2775,47.958";
        public const string Away = "29.0,47.0";

        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ixvitor-tests-" + Guid.NewGuid().ToString("N"));
        readonly WebApplication service;

        public Session(string gps = Site1)
        {
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("GPS_LOCATION", gps);
            service = WebService.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            service.StartAsync().Wait();
            HttpClient.DefaultProxy = new WebProxy(service.Urls.First());
            App.DBemac.DeleteLoginAsync(null).Wait();
            Phone = new Handset(() => Quit = true);
        }

        public Handset Phone { get; private set; }
        public bool Quit { get; private set; }

        /// <summary>Runs the commands as a person types them; the screen after the last.</summary>
        public string Run(params string[] commands)
        {
            foreach (string command in commands)
                Assert.Null(Phone.Command(command));
            return Phone.Screen();
        }

        public string SignIn(string code, string password)
        {
            return Run("type txtUser_Code " + code, "type txtUser_Password " + password, "tap mLogon");
        }

        /// <summary>Cuts the phone off from the service, as when the network is down, or joins it again.</summary>
        public void Reach(bool service)
        {
            HttpClient.DefaultProxy = new WebProxy(service ? this.service.Urls.First() : "http://127.0.0.1:9");
        }

        /// <summary>The app started again on the same phone.</summary>
        public string Restart()
        {
            Phone.Dispose();
            Phone = new Handset(() => Quit = true);
            return Phone.Screen();
        }

        /// <summary>The rows of a list on the screen, as "N: texts".</summary>
        public static string[] Rows(string screen, string list)
        {
            return screen.Split('\n').SkipWhile(line => line != "  " + list + ":").Skip(1)
                .TakeWhile(line => line.StartsWith("    ")).Select(line => line.Trim()).ToArray();
        }

        /// <summary>A call to the web service as another phone would make it.</summary>
        public string Call(string method, string query)
        {
            return new HttpClient().GetStringAsync("http://api.example/WebService.asmx/" + method + "?CallerPassword=CALLER_PASSWORD&" + query).Result;
        }

        /// <summary>The code the supervisor shows at the site today.</summary>
        public string Code(int supervisor, string site)
        {
            return Newtonsoft.Json.Linq.JArray.Parse(Call("GetCode", "forman_code=" + supervisor + Place(site)))[0]["Code"].ToString();
        }

        /// <summary>Checks the worker in at a site with the code its supervisor shows there today.</summary>
        public void CheckIn(int worker, int supervisor, string site)
        {
            Assert.Contains("\"ID\":0", Call("tain", "UserCode=" + worker + "&qrcode=" + Code(supervisor, site) + Place(site)));
        }

        static string Place(string site)
        {
            string[] position = site.Split(',');
            return "&Latitude=" + position[0] + "&Longitude=" + position[1];
        }

        public void Dispose()
        {
            Phone.Dispose();
            service.StopAsync().Wait();
        }
    }
}
