/*
 * Supplies every known session as an enumerable sequence.
 */
using System.Collections.Generic;

namespace FancyConferenceDownload2011.Domain.Contracts
{
    public interface ISessionScraper
    {
        IEnumerable<Session> GetAllSessions();
    }
}
