using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.Threading;
using Xunit;

namespace Framework.Tests
{
    public class ConcurrencyTests
    {
        [Fact]
        public async Task AsyncLockAdmitsOneHolderAtATime()
        {
            var asyncLock = new AsyncLock();

            var first = await asyncLock.LockAsync();
            // This call is not awaited: it stays pending while the first releaser is held.
            var second = asyncLock.LockAsync();
            await Task.Delay(100);
            Assert.False(second.IsCompleted);

            using (var cancellation = new CancellationTokenSource(50))
            {
                // The source cancels after 50 ms, so this third waiter gives up. ThrowsAny also
                // accepts TaskCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => asyncLock.LockAsync(cancellation.Token));
            }

            first.Dispose();
            // A repeated Dispose of the same releaser must be harmless, and the cancelled waiter
            // must not have taken the lock: the pending second caller gets it next.
            first.Dispose();
            (await second).Dispose();
            (await asyncLock.LockAsync()).Dispose();
        }

        [Fact]
        public async Task ConcurrentExecutorNeverInterleavesOneKey()
        {
            var executor = new ConcurrentExecutor();
            var inside = 0;
            var maxInside = 0;

            // "a.json" and "A.JSON" alternate across 8 callers. A maximum of one caller inside
            // therefore means keys are compared without regard to case.
            var tasks = Enumerable.Range(0, 8).Select(i => Task.Run(() => executor.Execute(i % 2 == 0 ? "a.json" : "A.JSON", () =>
            {
                var now = Interlocked.Increment(ref inside);
                maxInside = Math.Max(maxInside, now);
                Thread.Sleep(20);
                Interlocked.Decrement(ref inside);
            }))).ToArray();
            await Task.WhenAll(tasks);

            Assert.Equal(1, maxInside);
            // The Func overload hands back the delegate's result.
            Assert.Equal(5, executor.Execute("b.json", () => 5));
        }

        [Fact]
        public async Task RepeatableExecutorRunsAtOnceThenRepeatsUntilStopped()
        {
            var runs = 0;
            var executor = new RepeatableExecutor(() => Task.FromResult(Interlocked.Increment(ref runs)), TimeSpan.FromMilliseconds(30));

            // The first run completes before StartWithExecuteAsync returns.
            await executor.StartWithExecuteAsync();
            Assert.Equal(1, runs);

            await Task.Delay(300);
            executor.Stop();
            var afterStop = runs;
            // At a 30 ms interval, 300 ms allows about ten runs. Only more than two are required,
            // to tolerate slow timers.
            Assert.True(afterStop > 2, "runs: " + afterStop);

            await Task.Delay(150);
            // One run may already be under way when Stop is called, so a single extra run is
            // allowed.
            Assert.InRange(runs, afterStop, afterStop + 1);
        }

        [Fact]
        public void QueueDictionaryKeepsInsertionOrder()
        {
            var queue = new QueueDictionary<string, string>();
            queue.Enqueue("a", "1");
            queue.Enqueue("b", "2");
            queue.Enqueue("c", "3");
            // Enqueuing an existing key replaces its value and moves it to the back: the count
            // stays 3, and "4" comes out after "2".
            queue.Enqueue("a", "4");

            Assert.Equal(3, queue.Count());
            // Dequeue by key takes the entry from any position. A missing key gives null instead
            // of throwing.
            Assert.Equal("3", queue.Dequeue("c"));
            Assert.Null(queue.Dequeue("c"));
            Assert.Equal("2", queue.Dequeue());
            Assert.True(queue.IsAny());
            Assert.Equal("4", queue.Dequeue());
            Assert.False(queue.IsAny());
            // Dequeuing an empty queue gives null.
            Assert.Null(queue.Dequeue());
        }
    }
}
