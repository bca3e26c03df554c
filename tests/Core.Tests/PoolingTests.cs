/*
 * Exercises ListPool<int> growth, indexer writes past Count, Remove, Reverse, Sort and Dispose,
 * and LimitedEnumerator cutting a sequence short. Sizes are checked against the Array length the
 * pool reports rather than the capacity it was asked for.
 */
using System.Collections.Generic;
using System.Linq;
using TriLibCore.Pooling;
using Xunit;

namespace Core.Tests
{
    public class PoolingTests
    {
        [Fact]
        public void ListGrowsRemovesReversesAndEmptiesOnDispose()
        {
            var list = new ListPool<int>(2);
            // The backing array may be longer than the 2 requested, so the loop uses the real
            // length and adds one more item than fits, forcing growth.
            var capacity = list.Array.Length;
            for (var i = 0; i <= capacity; i++)
            {
                list.Add(i);
            }
            Assert.Equal(capacity + 1, list.Count);
            Assert.Equal(capacity, list[capacity]);

            // Count is capacity+1 here, so writing at capacity+2 is expected to extend Count to
            // capacity+3.
            list[capacity + 2] = 42;
            Assert.Equal(capacity + 3, list.Count);
            // The index lies past the current array, so the write must grow it again and leave 7
            // as the last item.
            list[list.Array.Length + 1] = 7;
            Assert.Equal(7, list[list.Count - 1]);

            // Removing 0 shifts the rest left, leaving 1 at index 0. A value that is not held
            // returns false.
            Assert.True(list.Remove(0));
            Assert.False(list.Remove(-5));
            Assert.Equal(1, list[0]);
            var before = list.ToArray();
            list.Reverse();
            Assert.Equal(before.Reverse(), list);

            list.Dispose();
            Assert.Empty(list);
            // Built from a collection, the pool holds exactly those two items, whatever the second
            // argument.
            Assert.Equal(new[] { 1, 2 }, new ListPool<int>(new[] { 1, 2 }, 5));
        }

        [Fact]
        public void SortOrdersOnlyTheItemsHeld()
        {
            using var list = new ListPool<int>(3);
            list.Add(5);
            list.Add(3);
            list.Add(4);

            // The backing array may hold spare zeroed slots, and they must not be sorted into the
            // three items.
            list.Sort();

            Assert.Equal(new[] { 3, 4, 5 }, list);
        }

        [Fact]
        public void LimitedEnumeratorStopsAfterItsCount()
        {
            var items = new List<int>();
            // A count of 3 stops the enumeration of 0 to 9 after three items.
            foreach (var item in new LimitedEnumerator<int>(Enumerable.Range(0, 10), 3))
            {
                items.Add(item);
            }

            Assert.Equal(new[] { 0, 1, 2 }, items);
        }
    }
}
