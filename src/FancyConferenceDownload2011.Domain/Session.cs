/*
 * A scraped conference session: its code, display title and downloadable files. Each scraper here
 * fills Resources with exactly one item.
 */
using System.Collections.ObjectModel;

namespace FancyConferenceDownload2011.Domain
{
    public class Session
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public Collection<DownloadableResource> Resources { get; set; }
    }
}
