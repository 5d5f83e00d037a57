/*
 * Builds the session list for one conference by downloading its listing page, loading it into an
 * HtmlAgilityPack document and querying it through XPath. Each entry-meta block becomes a Session
 * only if it offers a 'WMV (High)' link. The two extension classes below supply node lookup and
 * title text cleanup for those queries.
 */
using System;

namespace FancyConferenceDownload2011.Domain.Services
{
    using HtmlAgilityPack;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using XPath = System.Xml.XPath;

    public class BuildWindowsSessionScraper : Contracts.ISessionScraper
    {
        public IEnumerable<Session> GetAllSessions()
        {
            var client = new WebClient();
            var buffer = client.DownloadData("http://channel9.msdn.com/Events/BUILD/BUILD2011?sort=status&direction=asc");
            var ms = new MemoryStream(buffer);
            var doc = new HtmlDocument();
            doc.Load(ms);

            // Each match is one listing entry, and the XPath queries that follow are relative to
            // that entry.
            var iterator = doc.CreateNavigator().Evaluate("//div[@class='entry-meta']") as XPath.XPathNodeIterator;
            // Entries without a high-quality WMV link are dropped first, so the later LocateNode
            // call for that link always finds one. Code is the last path segment of the title
            // link: /events/x/ABC-123 gives ABC-123.
            var sessions =
                iterator
                    .OfType<XPath.XPathNavigator>()
                    .Where(element => ((XPath.XPathNodeIterator)element.CreateNavigator().Evaluate("ul[@class='downloads']/li/ul/li/a[text()='WMV (High)']/@href"))
                        .OfType<HtmlNodeNavigator>()
                        .Any())
                    .Select(element => new Session
                    {
                        Code = element.LocateNode("a[@class='title']/@href").Value.Split('/').Last(),
                        Description = element.LocateNode("a[@class='title']").Value.Fixup(),
                        Resources = new System.Collections.ObjectModel.Collection<DownloadableResource>
                        {
                            new DownloadableResource
                                {
                                    Uri = element.LocateNode("ul[@class='downloads']/li/ul/li/a[text()='WMV (High)']/@href").Value
                                }
                        }
                    })
                    .ToList();

            return sessions;
        }
    }

    public static class XPathNavigatorExtensions
    {
        /// <summary>
        /// Returns the first node the relative XPath selects. First throws
        /// InvalidOperationException when nothing matches.
        /// </summary>
        public static HtmlNodeNavigator LocateNode(this XPath.XPathNavigator navigator, string xpath)
        {
            return ((XPath.XPathNodeIterator)navigator
                .CreateNavigator()
                .Evaluate(xpath))
                .OfType<HtmlNodeNavigator>()
                .First();
        }
    }

    public static class StringFixer
    {
        public static string Fixup(this string s)
        {
            // Turns the non-breaking-space entity into a plain space and replaces one other
            // literal sequence with an apostrophe.
            return s.Replace("&#160;", " ").Replace("â€™", "'");
        }
    }
}
