/*
 * Builds the session list for one conference from the video table on its listing page. Each row
 * with a first cell yields a Session that takes its code from that cell and its title from the
 * link in the second cell. The video address is derived from the code rather than read from the
 * page.
 */
namespace FancyConferenceDownload2011.Domain.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using HtmlAgilityPack;

    public class PdcSessionScraper : Contracts.ISessionScraper
    {
        public IEnumerable<Session> GetAllSessions()
        {
            var client = new WebClient();
            var buffer = client.DownloadData("http://microsoftpdc.com/Videos");
            var ms = new MemoryStream(buffer);
            var doc = new HtmlDocument();
            doc.Load(ms);

            var nodes =
                doc.GetElementbyId("videolist")
                   .SelectSingleNode("//tbody")
                   .SelectNodes("//tr");

            // Header rows lack a td cell and are skipped. The first cell's text becomes the file
            // name in a fixed address template, so code XY10 gives an address ending in XY10.wmv.
            var sessions = nodes.Where(node => node.SelectSingleNode("td[1]") != null).Select(row => new Session
                    {
                        Code = row.SelectSingleNode("td[1]").InnerText,
                        Description = row.SelectSingleNode("td[2]/a[1]").InnerText,
                        Resources = new System.Collections.ObjectModel.Collection<DownloadableResource>
                        {
                            new DownloadableResource
                            {
                                Uri = string.Format("http://ecn.channel9.msdn.com/o9/pdc09/wmvhigh/{0}.wmv", row.SelectSingleNode("td[1]").InnerText)
                            }
                        }
                    }).ToList();

            return sessions;
        }
    }
}
