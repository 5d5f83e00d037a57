/*
 * Integration tests run the scrapers and download tasks against the ConferenceSite stub, reaching
 * it as the process's default web proxy so the conference host names in their URLs still land on
 * it. One fixture per class writes a sessions file with two sessions, only the first with a video,
 * starts the site on a free port and keeps a proxy to it. Serve swaps in a one-handler server for
 * tests that need a misbehaving video host, and Run starts a download task and records its events
 * until it completes or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FancyConferenceDownload2011.Domain.Contracts;
using FancyConferenceDownload2011.Domain.Services;
using FancyConferenceDownload2011.Domain.Services.Download;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace FancyConferenceDownload2011.Tests
{
    public class ConferenceSiteFixture : IDisposable
    {
        /// <summary>
        /// Filled from Random(2), so every run serves the same 300000 bytes, against which
        /// downloads and progress are compared.
        /// </summary>
        public readonly byte[] Video = new byte[300000];
        public readonly IWebProxy Proxy;
        private readonly WebApplication _site;

        public ConferenceSiteFixture()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            new Random(2).NextBytes(Video);
            // Only APP-001 gets a .wmv, so the BUILD page lists a video for it alone and APP-002's
            // video gives 404, while the MIX/PDC table still lists both rows.
            File.WriteAllText(Path.Combine(folder, "sessions.txt"), "APP-001\tOne Session\nAPP-002\tNo Video\n");
            File.WriteAllBytes(Path.Combine(folder, "APP-001.wmv"), Video);
            // Port 0 lets the server pick a free port; the bound address, read back from Urls
            // after the start, becomes the proxy.
            _site = ConferenceSite.Program.Start(folder, "0");
            Proxy = new WebProxy(_site.Urls.First());
        }

        public void Dispose()
        {
            _site.StopAsync().Wait();
        }
    }

    public class ConferenceSiteTests : IClassFixture<ConferenceSiteFixture>
    {
        private readonly ConferenceSiteFixture _site;
        /// <summary>
        /// A fresh temporary folder per test instance, so one test's partial or finished file never
        /// turns up in another.
        /// </summary>
        private readonly string _target = Path.Combine(Directory.CreateTempSubdirectory().FullName, "APP-001_One Session.wmv");

        public ConferenceSiteTests(ConferenceSiteFixture site)
        {
            _site = site;
            // Sets the process-wide default on each test, which points it back at the fixture's
            // site after an earlier test's Serve moved it to a server that has since stopped.
            WebRequest.DefaultWebProxy = site.Proxy;
        }

        [Fact]
        public void BuildListsTheSessionsWithAWmvHighVideo()
        {
            // BUILD lists only sessions with a video, hence one entry; the page writes its title's
            // spaces as &#160;, yet a plain space is expected back.
            var session = Assert.Single(new BuildWindowsSessionScraper().GetAllSessions());

            Assert.Equal("APP-001", session.Code);
            Assert.Equal("One Session", session.Description);
            Assert.Equal("http://ecn.channel9.msdn.com/o9/build/2011/wmv-hq/APP-001.wmv", session.Resources.Single().Uri);
        }

        [Fact]
        public void MixAndPdcListTheRowsOfTheVideoTable()
        {
            var mix = new MixSessionScraper().GetAllSessions().ToList();
            var pdc = new PdcSessionScraper().GetAllSessions().ToList();

            Assert.Equal(new[] { "APP-001", "APP-002" }, mix.Select(s => s.Code));
            Assert.Equal(new[] { "One Session", "No Video" }, pdc.Select(s => s.Description));
            // The MIX and PDC tables carry no video link, so these URIs, each with its own path,
            // come from the session code alone.
            Assert.Equal("http://ecn.channel9.msdn.com/o9/mix/10/wmv-hq/APP-001.wmv", mix[0].Resources.Single().Uri);
            Assert.Equal("http://ecn.channel9.msdn.com/o9/pdc09/wmvhigh/APP-001.wmv", pdc[0].Resources.Single().Uri);
        }

        [Fact]
        public void DownloadWritesTheVideoAndReportsProgressToItsSize()
        {
            var progress = new List<long>();
            var task = new DownloadTaskFactory().CreateDownloadTask(new MixSessionScraper().GetAllSessions().First().Resources[0].Uri, _target);
            task.Progress += (sender, e) => progress.Add(e.BytesDownloaded);

            Assert.Equal(new[] { "started", "complete" }, Run(task));
            Assert.Equal(_site.Video.Length, progress.Last());
            Assert.Equal(_site.Video, File.ReadAllBytes(_target));
        }

        [Fact]
        public void ResumeAppendsOnlyTheMissingBytesAndAWholeFileCompletesAtOnce()
        {
            var source = new PdcSessionScraper().GetAllSessions().First().Resources[0].Uri;
            // Leaves the first 1000 bytes on disk as an interrupted download to resume.
            File.WriteAllBytes(_target, _site.Video.Take(1000).ToArray());

            Assert.Equal(new[] { "started", "complete" }, Run(new DownloadTaskFactory().CreateDownloadTask(source, _target)));
            Assert.Equal(_site.Video, File.ReadAllBytes(_target));
            // A second run over the now whole file must report completion without a start.
            Assert.Equal(new[] { "complete" }, Run(new DownloadTaskFactory().CreateDownloadTask(source, _target)));
        }

        [Fact]
        public void ResumeFromAServerThatIgnoresTheRangeWritesTheVideoOnce()
        {
            // Taken before Serve repoints the proxy, since the one-handler server would answer the
            // listing request with video bytes too.
            var source = new PdcSessionScraper().GetAllSessions().First().Resources[0].Uri;
            File.WriteAllBytes(_target, _site.Video.Take(1000).ToArray());

            using (Serve(context =>
            {
                // Ignores any Range header and sends all 300000 bytes; the file must then equal
                // the video, not 1000 bytes followed by the whole video.
                context.Response.ContentLength = _site.Video.Length;
                return context.Response.Body.WriteAsync(_site.Video, 0, _site.Video.Length);
            }))
            {
                Assert.Equal(new[] { "started", "complete" }, Run(new DownloadTaskFactory().CreateDownloadTask(source, _target)));
            }
            Assert.Equal(_site.Video, File.ReadAllBytes(_target));
        }

        [Fact]
        public void AVideoCutOffMidwayIsAnErrorThatTheHandlerCancelsAndDownloadsStillRunOneAtATime()
        {
            var source = new MixSessionScraper().GetAllSessions().First().Resources[0].Uri;
            var events = new List<string>();
            // One count per task, taken by its Error handler after it cancels the task.
            var done = new CountdownEvent(3);

            using (Serve(async context =>
            {
                // Announces the full length but sends 1000 bytes, waits a second and drops the
                // connection, so every download fails partway.
                context.Response.ContentLength = _site.Video.Length;
                await context.Response.Body.WriteAsync(_site.Video, 0, 1000);
                await Task.Delay(1000);
                context.Abort();
            }))
            {
                for (var i = 0; i < 3; i++)
                {
                    var task = new DownloadTaskFactory().CreateDownloadTask(source, _target + i);
                    task.DownloadStarted += (sender, e) => { lock (events) events.Add("started"); };
                    task.Error += (sender, e) => { lock (events) events.Add("error"); task.Cancel(); done.Signal(); };
                    task.Start();
                }
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            }
            // Strict alternation means a task starts only after the one before it has failed; the
            // lock is there because the handlers can fire on other threads.
            Assert.Equal(new[] { "started", "error", "started", "error", "started", "error" }, events);
        }

        [Fact]
        public void AMissingVideoRaisesError()
        {
            // The last row is APP-002, which has no .wmv, so the stub's video host answers 404.
            var source = new MixSessionScraper().GetAllSessions().Last().Resources[0].Uri;

            var events = Run(new DownloadTaskFactory().CreateDownloadTask(source, _target));

            Assert.StartsWith("error", Assert.Single(events));
            Assert.Contains("404", events[0]);
        }

        private static WebApplication Serve(RequestDelegate video)
        {
            var server = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.Run(video);
            // Waits for the start so that Urls holds the bound address before the proxy is built
            // from it.
            server.StartAsync().Wait();
            // Disposing the server stops it but leaves this proxy in place until the next test's
            // constructor resets it.
            WebRequest.DefaultWebProxy = new WebProxy(server.Urls.First());
            return server;
        }

        private static List<string> Run(IDownloadTask task)
        {
            var events = new List<string>();
            // Set by the first completion or error; a task that raises neither fails the assertion
            // after 60 seconds.
            var done = new ManualResetEventSlim();
            task.DownloadStarted += (sender, e) => events.Add("started");
            task.DownloadComplete += (sender, e) => { events.Add("complete"); done.Set(); };
            task.Error += (sender, e) => { events.Add("error: " + e.GetException().Message); done.Set(); };
            task.Start();
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            return events;
        }
    }
}
