using System;
using System.Collections.Generic;
using TriLibCore.Utils;
using UnityEngine;
namespace TriLibCore.Pooling
{
    /// <summary>
    /// A pooled list.
    /// </summary>
    /// <typeparam name="T">This list type.</typeparam>
    public class ListPool<T> : IList<T>, IDisposable where T : struct
    {
        private readonly Comparer<T> _comparer;
        /// <summary>
        /// The array used to store the list items.
        /// </summary>
        public T[] Array;
        private int _capacity;
        private readonly ArrayPoolBase<T> _pool;
        /// <summary>
        /// When set, growing past the rented length throws instead of renting a bigger array, so
        /// the caller must rent enough up front.
        /// </summary>
        private readonly bool _throwOnResize;
        /// <summary>
        /// Used to Sort this list.
        /// </summary>
        public void Sort() => System.Array.Sort(Array, 0, Count, _comparer);
        /// <summary>
        /// Used to Sort this list using a comparer.
        /// </summary>
        /// <param name="comparer">The comparer.</param>
        public void Sort(System.Collections.IComparer comparer) => System.Array.Sort(Array, 0, Count, comparer);
        /// <summary>
        /// Used to Sort this list using a comparison.
        /// </summary>
        /// <param name="comparison">The sorting comparison.</param>
        public void Sort(Comparison<T> comparison) => SortUtils.BubbleSort(this, comparison);
        /// <summary>
        /// Gets a generic Enumerator.
        /// </summary>
        /// <returns>The Enumerator.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return Array[i];
            }
        }
        /// <summary>
        /// Gets a non generic Enumerator.
        /// </summary>
        /// <returns>The Enumerator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(T item)
        {
            if (Count >= _capacity)
            {
                // Grows only when full. Resize asks the pool for twice the size, so a full list
                // with Count 8 requests 16.
                Resize(Count);
            }
            Array[Count++] = item;
        }
        /// <summary>
        /// Resizes the list array to a new size.
        /// </summary>
        /// <param name="size">The new size.</param>
        public void Resize(int size)
        {
            if (_throwOnResize)
            {
                throw new Exception("List resized. This is not allowed.");
            }
            // The pool may hand back a longer array than requested, so _capacity is taken from the
            // rented array's length rather than from size * 2.
            var rent = _pool.Rent(size * 2);
            // Only the first Count items are carried into the new array.
            System.Array.Copy(Array, 0, rent, 0, Count);
            // The old array goes back to the pool only after its items have been copied out.
            _pool.Return(Array, true);
            _capacity = rent.Length;
            Array = rent;
        }
        /// <summary>
        /// Clears the list and sets the count to 0.
        /// </summary>
        public void Clear()
        {
            // Only the used range is cleared. The rented array and its capacity are kept for
            // reuse.
            System.Array.Clear(Array, 0, Count);
            Count = 0;
        }
        /// <summary>
        /// Gets if this list contains an item or not.
        /// </summary>
        /// <param name="item">The item to be checked.</param>
        /// <returns>A value indicating if the list contains the item or not.</returns>
        public bool Contains(T item) => IndexOf(item) >= 0;
        /// <summary>
        /// Copies the list items to an Array.
        /// </summary>
        /// <param name="array">The Array to copy the items to.</param>
        /// <param name="arrayIndex">The initial index of this array copying.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies Count items, so the destination needs that much room from arrayIndex onward.
            System.Array.Copy(Array, 0, array, arrayIndex, Count);
        }
        /// <summary>
        /// Removes an item from this list.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        /// <returns>A value indicating if the removal was successful or not.</returns>
        public bool Remove(T item)
        {
            var indexOf = IndexOf(item);
            if (indexOf >= 0)
            {
                RemoveAt(indexOf);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The amount of items present on this list.
        /// </summary>
        public int Count { get; private set; }
        /// <summary>
        /// Indicates if this list is writable or not.
        /// </summary>
        public bool IsReadOnly => false;
        /// <summary>
        /// Gets the first occurrence index of an item in this list.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The first occurrence index of this item.</returns>
        public int IndexOf(T item) => System.Array.IndexOf(Array, item, 0, Count);
        /// <summary>
        /// Inserts an item at a position (not supported).
        /// </summary>
        /// <param name="index">The position to insert the item.</param>
        /// <param name="item">The item to insert.</param>
        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Removes a position of this list.
        /// </summary>
        /// <param name="index">The index to remove.</param>
        public void RemoveAt(int index)
        {
            // An out-of-range index is ignored rather than throwing.
            if (index < 0 || index >= Count)
            {
                return;
            }
            for (var i = index; i < Array.Length - 1; i++)
            {
                Array[i] = Array[i + 1];
            }
            Count--;
        }
        /// <summary>
        /// Returns the item at an index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The item present at the given index.</returns>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Array.Length)
                {
                    return default;
                }
                return Array[index];
            }
            set
            {
                if (index >= this._capacity)
                {
                    // A write past capacity grows the array to hold the index: index 20 on
                    // capacity 16 calls Resize(21), which requests 42.
                    Resize(index + 1);
                }
                Array[index] = value;
                // Count grows to cover the written index. A write inside the current count leaves
                // Count unchanged.
                Count = Mathf.Max(Count, index + 1);
            }
        }
        /// <summary>
        /// Disposes this list and returns it to its pool.
        /// </summary>
        public void Dispose()
        {
            _pool.Return(Array, true);
            // Count and _capacity drop to 0 so the list reads as empty.
            Count = 0;
            _capacity = 0;
        }
        /// <summary>
        /// Reverses the list contents.
        /// </summary>
        public void Reverse()
        {
            // Only the first half is swapped with the mirrored slot. With Count 5 this swaps 0
            // with 4 and 1 with 3, and the middle item stays put.
            var len = Count / 2;
            for (var i = 0; i < len; i++)
            {
                var tmp = Array[i];
                Array[i] = Array[Count - i - 1];
                Array[Count - i - 1] = tmp;
            }
        }
        /// <summary>
        /// Creates a new pool for this list.
        /// </summary>
        /// <param name="capacity">The pool capacity.</param>
        /// <param name="pool">The source <see cref="ArrayPoolBase{T}"/>.</param>
        /// <param name="throwOnResize">Indicates if an exception should be thrown if this list is resized or not.</param>
        public ListPool(int capacity, ArrayPoolBase<T> pool = null, bool throwOnResize = false)
        {
            if (pool == null)
            {
                // A null pool falls back to the shared pool.
                pool = ArrayPoolBase<T>.Shared;
            }
            _pool = pool;
            Array = _pool.Rent(capacity);
            // The rented array may exceed the requested capacity, so the real length is used.
            _capacity = Array.Length;
            _comparer = Comparer<T>.Default;
            _throwOnResize = throwOnResize;
        }
        /// <summary>
        /// Creates a new ListPool from values.
        /// </summary>
        /// <param name="values">The values for this list.</param>
        /// <param name="count">The values count.</param>
        /// <param name="pool">The source <see cref="ArrayPoolBase{T}"/>.</param>
        /// <param name="throwOnResize">Indicates if an exception should be thrown if this list is resized or not.</param>
        public ListPool(IEnumerable<T> values, int count, ArrayPoolBase<T> pool = null, bool throwOnResize = false)
        {
            if (pool == null)
            {
                pool = ArrayPoolBase<T>.Shared;
            }
            _pool = pool;
            // The using block disposes the source enumerator even if copying throws.
            using (var enumerator = values.GetEnumerator())
            {
                Array = _pool.Rent(count);
                var index = 0;
                // Copies at most count items and stops early if the source runs out.
                while (index < count && enumerator.MoveNext())
                {
                    Array[index++] = enumerator.Current;
                }
                Count = index;
                _capacity = Array.Length;
            }
            _comparer = Comparer<T>.Default;
            _throwOnResize = throwOnResize;
        }
    }
}
