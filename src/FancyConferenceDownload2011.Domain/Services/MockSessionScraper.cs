/*
 * Returns a fixed list with one hard-coded session and one resource, without any network access or
 * parsing, so code that takes a scraper can run offline.
 */
using System.Collections.Generic;

namespace FancyConferenceDownload2011.Domain.Services
{
    using System;
    using System.Collections.ObjectModel;

    public class MockSessionScraper : Contracts.ISessionScraper
    {
        public IEnumerable<Session> GetAllSessions()
        {
            // Each call builds a fresh list and fresh session objects, so callers may change them
            // without affecting later calls.
            return new List<Session>()
                {
                    new Session
                        {
                            Code = "CodeOne", 
                            Description = "Emergency Low Bandwidth!!",
                            Resources = new Collection<DownloadableResource>
                                            {
                                                new DownloadableResource
                                                    {
                                                        Uri = "My Url"
                                                    }
                                            }
                        }
                };
        }
    }
}
