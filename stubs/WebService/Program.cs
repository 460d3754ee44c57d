// Working replacement of the attendance web service, which can't be had here. The app calls it by
// HTTP GET, /WebService.asmx/{method}?..., and reads a JSON array back. It routes by path whatever
// the host, so the app's absolute-form requests reach it through the HTTP_PROXY setting.
// Start: dotnet run --project stubs/WebService -- --urls http://127.0.0.1:5080
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace WebService
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var service = new AttendanceService(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
            app.MapGet("/WebService.asmx/{method}", (string method, HttpRequest request) =>
            {
                string Arg(string name) => request.Query[name].ToString();
                if (Arg("CallerPassword") != service.CallerPassword)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                object reply = service.Call(method, Arg);
                return reply == null ? Results.NotFound() : Results.Json(reply, json);
            });
            return app;
        }
    }
}
