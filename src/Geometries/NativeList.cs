/*
 * Keeps a growable list of structs in a NativeArray. Add doubles the storage when it is full,
 * copying the used items into a new array from the same allocator and disposing the old one. Count
 * marks how many leading slots are in use, and the indexer, RemoveAt and enumeration see only
 * those. Clear keeps the storage, the search, copy and insert members throw NotSupportedException,
 * and the owner must call Dispose to free the native memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// A growing list stored in a <see cref="NativeArray{T}"/>, which must be disposed.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class NativeList<T> : IList<T>, IDisposable where T : struct
    {
        private readonly Allocator _allocator;

        /// <summary>
        /// The storage; items past <see cref="Count"/> are unused.
        /// </summary>
        public NativeArray<T> NativeArray { get; private set; }

        public int Count { get; private set; }

        public bool IsReadOnly => false;

        public NativeList(int capacity, Allocator allocator)
        {
            _allocator = allocator;
            // At least one slot is allocated so that doubling in Add can grow from a requested
            // capacity of 0, giving lengths 1, 2, 4 and so on.
            NativeArray = new NativeArray<T>(Math.Max(capacity, 1), allocator);
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return NativeArray[index];
            }
            set
            {
                CheckIndex(index);
                var nativeArray = NativeArray;
                nativeArray[index] = value;
            }
        }

        public void Add(T item)
        {
            if (Count == NativeArray.Length)
            {
                // Doubling keeps appends cheap on average: a fifth Add into a length-4 array first
                // moves the four items into a length-8 array.
                Resize(NativeArray.Length * 2);
            }
            var nativeArray = NativeArray;
            // The post-increment stores the item at the old Count and then counts it.
            nativeArray[Count++] = item;
        }

        public void Clear() => Count = 0;

        public bool Contains(T item) => throw new NotSupportedException();

        public int IndexOf(T item) => throw new NotSupportedException();

        public void CopyTo(T[] array, int arrayIndex) => throw new NotSupportedException();

        public void Insert(int index, T item) => throw new NotSupportedException();

        public bool Remove(T item) => throw new NotSupportedException();

        public void RemoveAt(int index)
        {
            CheckIndex(index);
            var nativeArray = NativeArray;
            // Shifts every later item down one slot, so the last used slot keeps a stale copy that
            // now lies outside Count.
            for (var i = index; i < Count - 1; i++)
            {
                nativeArray[i] = nativeArray[i + 1];
            }
            Count--;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return NativeArray[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            NativeArray.Dispose();
            Count = 0;
        }

        private void Resize(int capacity)
        {
            var nativeArray = new NativeArray<T>(capacity, _allocator);
            for (var i = 0; i < Count; i++)
            {
                nativeArray[i] = NativeArray[i];
            }
            NativeArray.Dispose();
            NativeArray = nativeArray;
        }

        private void CheckIndex(int index)
        {
            // Checks against Count, not the storage length, so unused slots past Count can be
            // neither read nor written.
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }
    }
}
