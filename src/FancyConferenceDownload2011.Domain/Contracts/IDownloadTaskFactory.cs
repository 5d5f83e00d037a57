/*
 * Builds a download task for a source URL and a target path.
 */
namespace FancyConferenceDownload2011.Domain.Contracts
{
    public interface IDownloadTaskFactory
    {
        IDownloadTask CreateDownloadTask(string source, string targetLocation);
    }
}
