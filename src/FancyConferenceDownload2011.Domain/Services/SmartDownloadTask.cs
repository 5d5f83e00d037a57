/*
 * Downloads one HTTP resource to a file and resumes from a partial file when the server honours a
 * byte range. Start queues StartImpl on a task, which waits on a semaphore shared by all
 * instances, measures the local file and the remote content, opens both streams and hands them to
 * a StreamCopier. The copier's Progress, Finished and Error events feed the counters, completion
 * and cleanup. A one-second timer turns the bytes copied per tick into BitRate and TimeRemaining.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Domain.Services
{
    internal class SmartDownloadTask : IDownloadTask, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Static with a count of one, so only one instance at a time gets past Wait in StartImpl;
        /// the others block their task until the else branch, OnFinished or OnError calls Release.
        /// </summary>
        private static SemaphoreSlim m_ConcurrencyLimiter = new SemaphoreSlim(1);

        private StreamCopier _copier;
        private Stream _sourceStream;
        private FileStream _destinationStream;
        private HttpWebResponse _response;
        private long _bytesDownloaded;
        private long _totalBytes;
        private TimeSpan _timeRemaining;
        private Timer _timer;
        private int _bitRate;

        public event EventHandler<ProgressEventArgs> Progress;
        public event ErrorEventHandler Error;
        public event EventHandler DownloadComplete;
        public event EventHandler DownloadStarted;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Source { get; set; }
        public string Destination { get; set; }

        /// <summary>
        /// Each counter setter returns early on an equal value, so PropertyChanged fires only on a
        /// real change.
        /// </summary>
        public long BytesDownloaded
        {
            get { return _bytesDownloaded; }
            set
            {
                if (_bytesDownloaded == value)
                {
                    return;
                }
                _bytesDownloaded = value;
                InvokePropertyChanged("BytesDownloaded");
            }
        }

        public long TotalBytes
        {
            get { return _totalBytes; }
            set
            {
                if (_totalBytes == value)
                {
                    return;
                }
                _totalBytes = value;
                InvokePropertyChanged("TotalBytes");
            }
        }

        public TimeSpan TimeRemaining
        {
            get { return _timeRemaining; }
            set
            {
                if (_timeRemaining == value)
                {
                    return;
                }
                _timeRemaining = value;
                InvokePropertyChanged("TimeRemaining");
            }
        }

        public int BitRate
        {
            get { return _bitRate; }
            set
            {
                if (_bitRate == value)
                {
                    return;
                }
                _bitRate = value;
                InvokePropertyChanged("BitRate");
            }
        }

        private int BytesDownloadedSinceLastTick { get; set; }

        /// <summary>
        /// Returns at once; the download runs on a task, and exceptions raised inside it reach
        /// callers through Error, not from this call.
        /// </summary>
        public void Start()
        {
            Task.Factory.StartNew(StartImpl);
        }

        private void StartImpl()
        {
            try
            {
                m_ConcurrencyLimiter.Wait();
                // The length of an existing file is taken as bytes already fetched; a missing file
                // counts as 0.
                BytesDownloaded = GetSizeOfDestinationFile();
                // A separate request for the whole resource reads Content-Length; when that header
                // is absent, HttpWebResponse reports -1, and the comparison below then treats the
                // download as complete.
                TotalBytes = GetLengthOfContent(Source);
                BytesDownloadedSinceLastTick = 0;

                if (BytesDownloaded < TotalBytes)
                {
                    // Append mode plus a range request resume the file: with 300 bytes on disk and
                    // 1000 remote, the request asks for bytes from 300 onward, and a 206 reply
                    // supplies the remaining 700.
                    _destinationStream = File.Open(Destination, FileMode.Append);
                    _response = GetHttpResponse(Source, BytesDownloaded);
                    // 200 OK instead of 206 means the server ignored the range and is sending the
                    // whole body, so the file is reopened truncated and the count restarts at 0.
                    if (_response.StatusCode == HttpStatusCode.OK)
                    {
                        _destinationStream.Close();
                        _destinationStream = File.Open(Destination, FileMode.Create);
                        BytesDownloaded = 0;
                    }
                    _sourceStream = _response.GetResponseStream();

                    _copier = new StreamCopier(_sourceStream, _destinationStream);
                    _copier.Finished += OnFinished;
                    _copier.Progress += OnProgress;
                    _copier.Error += OnError;
                    InvokeDownloadStarted();
                    _copier.Start();

                    StartBitRateTimer();
                }
                else
                {
                    // There is nothing to fetch, so the slot is freed at once, before completion
                    // is reported.
                    m_ConcurrencyLimiter.Release();
                    InvokeDownloadComplete();
                }
            }
            catch (Exception ex)
            {
                // Passing this as sender tells OnError that the failure came from setup, so the
                // semaphore slot is freed there.
                OnError(this, new ErrorEventArgs(ex));
            }
        }

        private void OnTick(object state)
        {
            UpdateBitRate();
            long remainingBytes = TotalBytes - BytesDownloaded;
            if (BitRate != 0)
            {
                // BitRate is in KB per one-second tick, so the estimate is KB left divided by KB
                // per second: 2,097,152 bytes left is 2048 KB, and at 512 that gives 4 seconds.
                // Integer division drops fractions, and a rate of 0 leaves the last estimate in
                // place.
                TimeRemaining = TimeSpan.FromSeconds(remainingBytes / 1024 / BitRate);
            }
        }

        private void UpdateBitRate()
        {
            // Runs once per timer tick, so KB since the last tick equals KB per second; for
            // example, 524,288 bytes gives 512.
            BitRate = BytesDownloadedSinceLastTick / 1024;
            BytesDownloadedSinceLastTick = 0;
        }

        private long GetSizeOfDestinationFile()
        {
            var fileInfo = new FileInfo(Destination);
            if (fileInfo.Exists)
            {
                return fileInfo.Length;
            }
            return 0;
        }

        private static long GetLengthOfContent(string source)
        {
            using (HttpWebResponse response = GetHttpResponse(source, 0))
            {
                return response.ContentLength;
            }
        }

        /// <summary>
        /// A range of 0 sends no Range header, which is how GetLengthOfContent asks for the whole
        /// resource. Any status other than 200 or 206 throws, which ends StartImpl through its
        /// catch.
        /// </summary>
        private static HttpWebResponse GetHttpResponse(string source, long range)
        {
            var request = (HttpWebRequest)WebRequest.Create(source);
            if (range != 0)
            {
                request.AddRange(range);
            }

            var response = (HttpWebResponse)request.GetResponse();
            if (response.StatusCode != HttpStatusCode.PartialContent && response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException("Failed to open requested URL.");
            }
            return response;
        }

        /// <summary>
        /// Stops the copier and drops the reference, so a second Cancel skips that step; then it
        /// closes the streams and the response.
        /// </summary>
        public void Cancel()
        {
            if (_copier != null)
            {
                _copier.Cancel();
                _copier = null;
            }
            Close();
        }

        /// <summary>
        /// Errors raised by the copier arrive with the copier as sender and do not release the
        /// semaphore here; only errors from StartImpl, sent with this, do.
        /// </summary>
        private void OnError(object sender, ErrorEventArgs e)
        {
            if (sender == this)
            {
                m_ConcurrencyLimiter.Release();
            }
            ErrorEventHandler handler = Error;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnProgress(object sender, StreamCopierEventArgs e)
        {
            // Both counters grow by the same chunk: BytesDownloaded tracks overall progress, and
            // the tick counter feeds the rate the timer reports.
            BytesDownloaded += e.BytesCopied;
            BytesDownloadedSinceLastTick += e.BytesCopied;
            EventHandler<ProgressEventArgs> handler = Progress;
            if (handler != null)
            {
                handler(this, new ProgressEventArgs(BytesDownloaded, TotalBytes));
            }
        }

        /// <summary>
        /// The streams are closed and the slot is freed whether or not every byte arrived;
        /// DownloadComplete is raised only when the count matches the remote length.
        /// </summary>
        private void OnFinished(object sender, EventArgs e)
        {
            Close();
            m_ConcurrencyLimiter.Release();
            if (BytesDownloaded == TotalBytes)
            {
                InvokeDownloadComplete();
            }
        }

        private void Close()
        {
            if (_sourceStream != null)
            {
                _sourceStream.Close();
                _sourceStream = null;
            }
            if (_destinationStream != null)
            {
                _destinationStream.Close();
                _destinationStream = null;
            }
            if (_response != null)
            {
                _response.Close();
                _response = null;
            }
        }

        private void InvokeDownloadComplete()
        {
            if (DownloadComplete != null)
            {
                DownloadComplete(this, EventArgs.Empty);
            }
        }

        private void InvokeDownloadStarted()
        {
            if (DownloadStarted != null)
            {
                DownloadStarted(this, EventArgs.Empty);
            }
        }

        private void InvokePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void StartBitRateTimer()
        {
            // System.Threading.Timer first fires one second after creation and then every second
            // after that, on a thread-pool thread.
            _timer = new Timer(OnTick, null, 1000, 1000);
        }

        private void StopBitRateTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Only the bit-rate timer is released here; the streams are closed by Close, through
        /// Cancel or OnFinished.
        /// </summary>
        public void Dispose()
        {
            StopBitRateTimer();
        }
    }
}
