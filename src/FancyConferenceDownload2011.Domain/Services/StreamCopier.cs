using System;
using System.IO;
using System.Threading;

namespace FancyConferenceDownload2011.Domain.Services
{
    /// <summary>
    /// Copies bytes from one stream to another stream.
    /// </summary>
    /// <remarks>
    /// I wrote this because Microsoft's Stream.CopyTo() method is apparently blocking,
    /// and I wish to have greater control over the parameters of the copy process,
    /// including its cancelation.
    /// </remarks>
    public partial class StreamCopier
    {
        /// <summary>
        /// Used when the caller gives no block size.
        /// </summary>
        public const int DEFAULT_BLOCK_SIZE = 4096; // == 4Kb

        readonly Stream _source;
        readonly Stream _destination;
        readonly int _blockSize;
        readonly Thread _thread;
        readonly ManualResetEvent _haltEvent;

        /// <summary>
        /// Occurs when this instance is finished reading from the source stream.
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Occurs when an error occurs while reading to or writing from the streams. 
        /// </summary>
        public event ErrorEventHandler Error;

        /// <summary>
        /// Occurs after each successful read and write operation of a particular block between the streams. 
        /// </summary>
        public event EventHandler<StreamCopierEventArgs> Progress;


        /// <summary>
        /// Initializes a new instance of the <see cref="StreamCopier"/> class.
        /// </summary>
        /// <param name="source">The <see cref="Stream"/> from which data is read.</param>
        /// <param name="destination">The <see cref="Stream"/> to which data is written.</param>
        public StreamCopier(Stream source, Stream destination) : this(source, destination, DEFAULT_BLOCK_SIZE) { }


        /// <summary>
        /// Gets the stream from which data is read.
        /// </summary>
        /// <value>The source <see cref="Stream"/>.</value>
        protected internal Stream Source
        {
            get { return _source; }
        }


        /// <summary>
        /// Gets the stream to which data is written.
        /// </summary>
        /// <value>The stream to which data is written.</value>
        protected internal Stream Destination
        {
            get { return _destination; }
        }


        /// <summary>
        /// Gets the block size to use.
        /// </summary>
        /// <value>The block size to use.</value>
        protected internal int BlockSize
        {
            get { return _blockSize; }
        }


        /// <summary>
        /// Gets the thread that is used to read bytes from the source
        /// and write them to the destination stream.
        /// </summary>
        /// <value>The thread.</value>
        protected internal Thread Thread
        {
            get { return _thread; }
        }


        /// <summary>
        /// Starts reading bytes from the source stream
        /// and write them to the destination stream.
        /// </summary>
        public virtual void Start()
        {
            this._thread.Start();
        }


        /// <summary>
        /// Copies all bytes from the source stream to the destination stream.
        /// </summary>
        /// <remarks>This method is to be invoked by the <see cref="Thread"/> instance.</remarks>
        protected virtual void CopyStream()
        {
            // One buffer is reused. The next read is issued only after the previous block has been
            // written, so Write never sees overwritten data.
            var buffer = new byte[this.BlockSize];
            IAsyncResult sourceArg = this.Source.BeginRead(buffer, 0, this.BlockSize, null, null);

            try
            {
                // WaitAny returns 0 when the read completes and 1 when halt is set. If both are
                // signalled the lowest index wins, so a finished read is still written before the
                // loop stops.
                while (WaitHandle.WaitAny(new WaitHandle[] { sourceArg.AsyncWaitHandle, this._haltEvent }) == 0)
                {
                    int bytesCopied = this.Source.EndRead(sourceArg);
                    // Zero bytes means end of stream. The return still runs the finally block, so
                    // Finished fires.
                    if (bytesCopied == 0)
                        return;

                    this.Destination.Write(buffer, 0, bytesCopied);
                    // The next read is issued before Progress handlers run, so reading overlaps
                    // with their work.
                    sourceArg = this.Source.BeginRead(buffer, 0, this.BlockSize, null, null);
                    this.InvokeProgress(bytesCopied);
                }
            }
            catch (Exception e)
            {
                // Finished still follows through the finally block, so subscribers see Error and
                // then Finished.
                this.InvokeError(e);
            }
            finally
            {
                // Raised on every exit: end of stream, halt or error.
                this.InvokeFinished();
            }
        }


        /// <summary>
        /// Cancels this instance from reading from the source stream
        /// and writing to the destination stream.
        /// </summary>
        public virtual void Cancel()
        {
            // Join waits for the loop to end. It is skipped on the copier thread itself, where
            // joining would deadlock.
            this._haltEvent.Set();
            if (Thread.CurrentThread != this.Thread)
                this.Thread.Join();
        }

        /// <summary>
        /// Invokes the <see cref="Finished"/> event.
        /// This method raises the <see cref="Finished"/> event.
        /// </summary>
        public void InvokeFinished()
        {
            if (this.Finished != null)
                this.Finished(this, EventArgs.Empty);
        }


        /// <summary>
        /// Invokes the <see cref="Progress"/> event.
        /// This method raises the <see cref="Progress"/> event.
        /// </summary>
        /// <param name="bytesCopied">The total number of bytes copied.</param>
        public void InvokeProgress(int bytesCopied)
        {
            if (this.Progress != null)
                this.Progress(this, new StreamCopierEventArgs(bytesCopied));
        }


        /// <summary>
        /// Invokes the <see cref="Error"/> event.
        /// This method raises the <see cref="Error"/> event.
        /// </summary>
        /// <param name="ex">The exception that was thrown during the read or write process.</param>
        public void InvokeError(Exception ex)
        {
            if (this.Error != null)
                this.Error(this, new ErrorEventArgs(ex));
        }
    }
}
