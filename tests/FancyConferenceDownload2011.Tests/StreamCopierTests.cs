/*
 * Tests StreamCopier on its own: one test copies 10000 seeded random bytes between memory streams
 * and waits up to 30 seconds for Finished, the other reads from an anonymous pipe that is never
 * written to, so the copy blocks in its read until it is cancelled.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using FancyConferenceDownload2011.Domain.Services;
using Xunit;

namespace FancyConferenceDownload2011.Tests
{
    public class StreamCopierTests
    {
        [Fact]
        public void CopiesTheSourceIntoTheDestinationAndFinishes()
        {
            var bytes = new byte[10000];
            new Random(1).NextBytes(bytes);
            var destination = new MemoryStream();
            var copier = new StreamCopier(new MemoryStream(bytes), destination);
            var finished = new ManualResetEventSlim();
            copier.Finished += (sender, e) => finished.Set();

            copier.Start();

            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(bytes, destination.ToArray());
        }

        [Fact]
        public async Task CancelStopsACopyWhoseSourceBlocks()
        {
            using (var writer = new AnonymousPipeServerStream(PipeDirection.Out))
            using (var reader = new AnonymousPipeClientStream(PipeDirection.In, writer.ClientSafePipeHandle))
            {
                var copier = new StreamCopier(reader, new MemoryStream());
                var finished = false;
                Exception error = null;
                copier.Finished += (sender, e) => finished = true;
                copier.Error += (sender, e) => error = e.GetException();

                copier.Start();

                // WaitAsync throws if Cancel has not returned within 30 seconds; the asserts then
                // expect Finished, and no Error, to have been raised by the time it returned.
                await Task.Run(copier.Cancel).WaitAsync(TimeSpan.FromSeconds(30));
                Assert.True(finished);
                Assert.Null(error);
            }
        }
    }
}
