using TriLibCore.Pooling;
using Xunit;

namespace Core.Tests
{
    public class PoolingTests
    {
        [Fact]
        public void SortOrdersOnlyTheItemsHeld()
        {
            using var list = new ListPool<int>(3);
            list.Add(5);
            list.Add(3);
            list.Add(4);

            list.Sort();

            Assert.Equal(new[] { 3, 4, 5 }, list);
        }
    }
}
