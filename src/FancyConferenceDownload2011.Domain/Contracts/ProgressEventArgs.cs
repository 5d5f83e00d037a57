/*
 * Event data carrying a download's progress as bytes received so far and the expected total, both
 * fixed at construction and read-only to outside code.
 */
using System;

namespace FancyConferenceDownload2011.Domain.Contracts
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(long bytesDownloaded, long totalBytes)
        {
            this.BytesDownloaded = bytesDownloaded;
            this.TotalBytes = totalBytes;
        }

        public long TotalBytes { get; private set; }
        public long BytesDownloaded { get; private set; }
    }
}
