/*
 * Creates SmartDownloadTask instances with Source and Destination set; the task comes back
 * unstarted, so the caller can wire its events before calling Start.
 */
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Domain.Services.Download
{
    public class DownloadTaskFactory : IDownloadTaskFactory
    {
        public IDownloadTask CreateDownloadTask(string source, string destination)
        {
            return new SmartDownloadTask
                   {
                       Source = source, 
                       Destination = destination
                   };
        }
    }
}
