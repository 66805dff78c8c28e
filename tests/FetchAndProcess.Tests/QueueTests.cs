/*
 * Checks that BlockReadQueue's Dequeue waits on an empty queue until another thread enqueues, then
 * returns the items in order.
 */
using System;
using System.Threading.Tasks;

using FetchAndProcess.QueuMgr;
using Xunit;

namespace FetchAndProcess.Tests
{
    public class QueueTests
    {
        [Fact]
        public async Task Dequeue_BlocksUntilItemsAreQueuedFromAnotherThreadAndKeepsTheirOrder()
        {
            BlockReadQueue<int> queue = new BlockReadQueue<int>();
            Task<int[]> reader = Task.Run(() => new[] { queue.Dequeue(), queue.Dequeue() });

            // The reader must still be blocked after 200 ms, because nothing has been queued yet.
            Assert.NotSame(reader, await Task.WhenAny(reader, Task.Delay(200)));
            queue.Enqueue(1);
            queue.Enqueue(2);

            // WaitAsync caps the wait at 10 seconds, so a lost item fails the test instead of
            // hanging it.
            Assert.Equal(new[] { 1, 2 }, await reader.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal(0, queue.Count);
        }
    }
}
