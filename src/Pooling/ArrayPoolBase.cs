using System.Buffers;

namespace TriLibCore.Pooling
{
    /// <summary>
    /// A pool of arrays, handing on to <see cref="ArrayPool{T}"/>.
    /// </summary>
    /// <typeparam name="T">The array element type.</typeparam>
    public class ArrayPoolBase<T>
    {
        private readonly ArrayPool<T> _pool;

        /// <summary>
        /// The shared pool.
        /// </summary>
        public static ArrayPoolBase<T> Shared { get; } = new ArrayPoolBase<T>(ArrayPool<T>.Shared);

        private ArrayPoolBase(ArrayPool<T> pool)
        {
            _pool = pool;
        }

        /// <summary>
        /// Rents an array at least as long as the given length.
        /// </summary>
        public T[] Rent(int minimumLength) => _pool.Rent(minimumLength);

        /// <summary>
        /// Returns a rented array to the pool.
        /// </summary>
        public void Return(T[] array, bool clearArray = false) => _pool.Return(array, clearArray);
    }
}
