/*
 * Checks small helpers from TriLibCore.Utils: value conversion, custom data storage, hash
 * overloads, flag tests, index clamping, a stable bubble sort, and a delayed full garbage
 * collection. Each test feeds a tiny input and asserts the exact result, so a failing case points
 * straight at the helper's rule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TriLibCore.Utils;
using Unity.Collections;
using UnityEngine;
using Xunit;

namespace Core.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ConversionUsesTheRegisteredConverterOrFallsBackToConvert()
        {
            // The Vector3 maps x, y and z to r, g and b with alpha 1.
            Assert.Equal(new Color(1, 2, 3, 1), ConversionUtils.GetValue<Vector3, Color>(new Vector3(1, 2, 3)));
            // 2.7 turns into 2, which is truncation; Convert.ToInt32 would round it to 3.
            Assert.Equal(2, ConversionUtils.GetValue<float, int>(2.7f));
            Assert.Equal(2.5f, ConversionUtils.GetValue<double, float>(2.5));
        }

        [Fact]
        public void CustomDataIsKeptInADictionaryOrAsASingleValue()
        {
            object customData = CustomDataHelper.CreateCustomDataDictionaryWithData("name");
            // The dictionary keeps values of different types side by side and looks them up by
            // type.
            CustomDataHelper.SetCustomData(ref customData, new Version(1, 2));
            Assert.Equal("name", CustomDataHelper.GetCustomData<string>(customData));
            Assert.Equal(new Version(1, 2), CustomDataHelper.GetCustomData<Version>(customData));

            object single = "name";
            Assert.Equal("name", CustomDataHelper.GetCustomData<string>(single));
            // A single non-dictionary value is replaced outright, so the string can no longer be
            // read back.
            CustomDataHelper.SetCustomData(ref single, new Version(1, 2));
            Assert.Null(CustomDataHelper.GetCustomData<string>(single));
        }

        [Fact]
        public void HashOverloadsAgreeOnTheSameCharacters()
        {
            // The array has room for four chars but only three are filled. The count of 3 passed
            // below limits hashing to those three, just as with "abcd".
            var chars = new NativeArray<char>(4, Allocator.Persistent);
            for (var i = 0; i < 3; i++)
            {
                chars[i] = "abc"[i];
            }
            var hash = HashUtils.GetHash("abc");

            Assert.Equal(hash, HashUtils.GetHash(chars, 3));
            Assert.Equal(hash, HashUtils.GetHash("abcd".ToList(), 3));
            // The bytes 97, 98 and 99 are the ASCII codes for a, b and c, so they must hash like
            // "abc".
            Assert.Equal(hash, HashUtils.GetHash(new List<byte> { 97, 98, 99 }, 3));
            // The same characters in another order must differ, so the hash depends on order.
            Assert.NotEqual(hash, HashUtils.GetHash("acb"));
        }

        [Fact]
        public void SmallHelpersFollowTheirRules()
        {
            // 6 is binary 110. Flag 2 is set, but 3 (binary 011) also needs bit 1, so all bits of
            // the flag must be present.
            Assert.True(FlagUtils.HasFlag(6, 2));
            Assert.False(FlagUtils.HasFlag(6, 3));
            var list = new[] { 10, 20, 30, 40 };
            // A negative index clamps to the first item and one past the end clamps to the last.
            // An empty list yields 0.
            Assert.Equal(10, ListUtils.FixIndex(-2, list));
            Assert.Equal(40, ListUtils.FixIndex(9, list));
            Assert.Equal(0, ListUtils.FixIndex(0, new int[0]));
            var pairs = new List<(int key, string tag)> { (3, "a"), (1, "b"), (3, "c"), (2, "d") };
            // Sorted keys run 1, 2, 3, 3, and the two 3s keep a before c, which shows the sort is
            // stable.
            SortUtils.BubbleSort(pairs, (a, b) => a.key.CompareTo(b.key));
            Assert.Equal("bdac", string.Concat(pairs.Select(pair => pair.tag)));
        }

        [Fact]
        public void DelayedCollectionRunsAFullCollectionLater()
        {
            var collections = GC.CollectionCount(2);

            // The test expects the generation-2 collection count to rise, but no sooner than about
            // 0.9 seconds after this call.
            GCUtils.DelayedCollection(1);

            var stopwatch = Stopwatch.StartNew();
            // The loop polls every 50 ms and gives up after 10 seconds, so a collection that never
            // happens fails the assert instead of hanging the test.
            while (GC.CollectionCount(2) == collections && stopwatch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(50);
            }
            Assert.True(GC.CollectionCount(2) > collections);
            Assert.True(stopwatch.Elapsed >= TimeSpan.FromSeconds(0.9));
        }
    }
}
