using System.Collections.Generic;
using Xunit;

namespace quadaNix.Tests
{
    public class PriorityQueueTests
    {
        [Fact]
        public void DefaultQueueDequeuesLowestFirstAndReversedHighestFirst()
        {
            var low = new PriorityQueue<string, int>();
            var high = new PriorityQueue<string, int>(true);
            foreach (var q in new[] { low, high })
            {
                q.Enqueue("b", 2);
                q.Enqueue("c", 3);
                q.Enqueue("a", 1);
            }
            Assert.Equal("a", low.Dequeue().Key);
            Assert.Equal("c", high.Dequeue().Key);
        }
    }
}
