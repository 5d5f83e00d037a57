/*
 * Contract for one download job: Start and Cancel control it, its events report start, progress,
 * completion and errors, and its properties expose the source, the destination and transfer
 * statistics.
 */
using System;
using System.IO;

namespace FancyConferenceDownload2011.Domain.Contracts
{
    public interface IDownloadTask
    {
        event EventHandler DownloadStarted;
        event EventHandler DownloadComplete;
        event EventHandler<ProgressEventArgs> Progress;
        event ErrorEventHandler Error;

        void Start();
        void Cancel();

        string Source { get; set; }
        string Destination { get; set; }

        long BytesDownloaded { get; set; }
        long TotalBytes { get; set; }
        TimeSpan TimeRemaining { set; }
        int BitRate { get; set; }
    }
}
