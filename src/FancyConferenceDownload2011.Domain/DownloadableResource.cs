/*
 * Data holder that carries the address of one downloadable resource as text.
 */
using System;

namespace FancyConferenceDownload2011.Domain
{
    public class DownloadableResource
    {
        public String Uri { get; set; }
    }
}
