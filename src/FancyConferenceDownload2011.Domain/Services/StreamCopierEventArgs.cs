/*
 * Event data for StreamCopier's Progress event.
 */
using System;

namespace FancyConferenceDownload2011.Domain.Services
{
    public class StreamCopierEventArgs : EventArgs
    {
        /// <summary>
        /// StreamCopier passes the byte count of the single block just written, not a running
        /// total.
        /// </summary>
        public int BytesCopied { get; set; }

        public StreamCopierEventArgs(int bytesCopied)
        {
            this.BytesCopied = bytesCopied;
        }
    }
}
