using System;
using System.Collections;
using System.Collections.Generic;
namespace TriLibCore.Pooling
{
    /// <summary>
    /// A limited enumerator used to limit the size of enumerations.
    /// </summary>
    /// <typeparam name="T">The enumerated type.</typeparam>
    public class LimitedEnumerator<T> : ICollection<T>, IEnumerator<T>
    {
        /// <summary>
        /// Counts MoveNext calls, including the one that returns false, and is checked before the
        /// source advances, so the source is never moved past Count items.
        /// </summary>
        private int _index;
        private readonly IEnumerator<T> _values;
        /// <summary>
        /// The current item.
        /// </summary>
        public T Current => _values.Current;
        /// <summary>
        /// The count of items on this enumeration.
        /// </summary>
        public int Count { get; }
        /// <summary>
        /// Indicates if this enumeration is readonly or not (always false).
        /// </summary>
        public bool IsReadOnly => false;
        /// <summary>
        /// Gets this instance as its own Enumerator.
        /// </summary>
        /// <returns>The Enumerator.</returns>
        public IEnumerator<T> GetEnumerator() => this;
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Adds an item to this enumeration (not supported).
        /// </summary>
        /// <param name="item">The item to be added.</param>
        public void Add(T item)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Clears the collection items (not supported).
        /// </summary>
        public void Clear()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Checks if an item is contained on this enumeration (not supported).
        /// </summary>
        /// <param name="item">The item to be chekced.</param>
        /// <returns>A value indicating whether the item is contained or not.</returns>
        public bool Contains(T item)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Copies items to an <see cref="Array"/> (not supported).
        /// </summary>
        /// <param name="array">The source <see cref="Array"/>.</param>
        /// <param name="arrayIndex">The initial position for copying.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Removes an item from this enumeration (not supported).
        /// </summary>
        /// <param name="item">The item to remove.</param>
        /// <returns>A value indicating if the item was removed successfully or not.</returns>
        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Disposes the underlying enumeration.
        /// </summary>
        public void Dispose()
        {
            // Disposing this instance also disposes the source enumerator, so a foreach over it
            // ends the underlying enumeration.
            _values.Dispose();
        }
        /// <summary>
        /// Moves to the next item on this enumeration.
        /// </summary>
        /// <returns>A value indicating if the move was successful or not.</returns>
        public bool MoveNext() => _index++ < Count && _values.MoveNext();
        /// <summary>
        /// Resets this enumeration (not supported).
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException();
        }
        object IEnumerator.Current => Current;
        /// <summary>
        /// Creates a new limited enumeration.
        /// </summary>
        /// <param name="values">The source enumerable.</param>
        /// <param name="count">The maximum number of items for this enumeration.</param>
        public LimitedEnumerator(IEnumerable<T> values, int count)
        {
            // The source enumerator is taken once here and GetEnumerator returns this same
            // instance, so every loop over it shares one position and it can be walked only once.
            _values = values.GetEnumerator();
            // Count is an upper bound, not the number produced: a source of 10 with count 4 yields
            // 4 items, while a source of 2 with count 4 yields 2 and Count still reads 4.
            Count = count;
        }
    }
}
