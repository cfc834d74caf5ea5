/*
 * Checks that BlockingQueue.Dequeue holds a reader on an empty queue until Enqueue hands it an
 * item, in the order written, or until Close, which releases it with null.
 */
using System.Threading;
using System.Threading.Tasks;
using VallaLio.Impl.StateMachine;
using Xunit;

namespace VallaLio.Tests.StateMachine
{
    /// <summary>
    /// The state controller's command queue: a reader waits until a writer hands it a command.
    /// </summary>
    public class BlockingQueueTests
    {
        [Fact]
        public void DequeueWaitsForTheNextEnqueueAndKeepsOrder()
        {
            BlockingQueue queue = new BlockingQueue(32, 2f);
            Task<object[]> reader = Task.Run(() => new object[] { queue.Dequeue(), queue.Dequeue() });

            // 100 ms gives the reader time to reach Dequeue; a finished task here would mean
            // Dequeue returned on an empty queue.
            Thread.Sleep(100);
            Assert.False(reader.IsCompleted);

            queue.Enqueue("first");
            queue.Enqueue("second");

            // The 5 second bound makes a hung reader fail the test instead of stalling the run.
            Assert.True(reader.Wait(5000));
            Assert.Equal(new object[] { "first", "second" }, reader.Result);
            // Both items were taken, so nothing is left.
            Assert.Empty(queue);
        }

        [Fact]
        public void CloseReleasesAReaderWaitingOnTheEmptyQueue()
        {
            BlockingQueue queue = new BlockingQueue(32, 2f);
            Task<object> reader = Task.Run(() => queue.Dequeue());

            Thread.Sleep(100);
            Assert.False(reader.IsCompleted);

            queue.Close();

            Assert.True(reader.Wait(5000));
            // A reader released by Close gets null rather than an item.
            Assert.Null(reader.Result);
        }
    }
}
