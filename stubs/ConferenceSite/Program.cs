// A stand-in for the conference web sites that are gone: channel9.msdn.com (BUILD 2011), live.visitmix.com (MIX 2010),
// microsoftpdc.com (PDC 2009) and the videos on ecn.channel9.msdn.com. The program reaches it as its HTTP proxy, so
// requests arrive in absolute form and Request.Host says which site was asked.
// Start: dotnet run --project stubs/ConferenceSite -- <folder> <port>
// The folder holds sessions.txt, a line a session: its code, a tab, its title; and <code>.wmv, a session's video.
using System.Net;

namespace ConferenceSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1]).WaitForShutdown();
        }

        public static WebApplication Start(string folder, string port)
        {
            var app = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:" + port });
            app.MapGet("/Events/BUILD/BUILD2011", () => Html(string.Concat(Sessions(folder).Select(s =>
                "<div class=\"entry-meta\"><a class=\"title\" href=\"/Events/BUILD/BUILD2011/" + s.Code + "\">" + s.Title.Replace(" ", "&#160;") + "</a>"
                + (s.HasVideo ? "<ul class=\"downloads\"><li><ul><li><a href=\"http://ecn.channel9.msdn.com/o9/build/2011/wmv-hq/" + s.Code + ".wmv\">WMV (High)</a></li></ul></li></ul>" : "")
                + "</div>")))).RequireHost("channel9.msdn.com");
            app.MapGet("/videos", () => Html("<table id=\"videolist\"><tbody><tr><th>Code</th><th>Title</th></tr>" + string.Concat(Sessions(folder).Select(s =>
                "<tr><td>" + s.Code + "</td><td><a href=\"#\">" + s.Title + "</a></td></tr>")) + "</tbody></table>")).RequireHost("live.visitmix.com", "microsoftpdc.com");
            app.MapGet("/{**path}", (string path) =>
            {
                // Only the file name of the path is used, so every site's video URL for a code
                // (wmv-hq, wmvhigh, any folder) serves the same <code>.wmv.
                var video = Path.Combine(Path.GetFullPath(folder), Path.GetFileName(path));
                return File.Exists(video) ? Results.File(video, "video/x-ms-wmv", enableRangeProcessing: true) : Results.NotFound();
            }).RequireHost("ecn.channel9.msdn.com");
            app.Start();
            return app;
        }

        private static IEnumerable<(string Code, string Title, bool HasVideo)> Sessions(string folder)
        {
            return File.ReadAllLines(Path.Combine(folder, "sessions.txt"))
                .Select(line => line.Split('\t'))
                .Where(s => s.Length == 2)
                .Select(s => (s[0], WebUtility.HtmlEncode(s[1]), File.Exists(Path.Combine(folder, s[0] + ".wmv"))));
        }

        private static IResult Html(string body)
        {
            return Results.Content("<html><body>" + body + "</body></html>", "text/html");
        }
    }
}
