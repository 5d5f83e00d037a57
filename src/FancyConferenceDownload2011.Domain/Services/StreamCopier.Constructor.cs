using System.IO;
using System.Threading;

namespace FancyConferenceDownload2011.Domain.Services
{
    public partial class StreamCopier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StreamCopier"/> class.
        /// </summary>
        /// <param name="source">The <see cref="Stream"/> from which data is read.</param>
        /// <param name="destination">The <see cref="Stream"/> to which data is written.</param>
        /// <param name="blockSize">The number of bytes read and written at a time.</param>
        public StreamCopier(Stream source, Stream destination, int blockSize)
        {
            this._source = source;
            this._destination = destination;
            this._blockSize = blockSize;
            // Starts unset. Cancel sets it to end the copy loop.
            this._haltEvent = new ManualResetEvent(false);
            // A background thread does not keep the process alive. It is started only by Start,
            // and a Thread can be started once, so each instance copies once.
            this._thread = new Thread(this.CopyStream) { IsBackground = true };
        }
    }
}
