using System.Collections.Generic;
using Unity.Collections;

namespace TriLibCore.Utils
{
	/// <summary>
	/// <see cref="string"/> hashing utility.
	/// </summary>
	public static class HashUtils
	{
		/// <summary>
		/// Calculates a <see cref="string"/> hash.
		/// </summary>
		/// <param name="chars">The <see cref="string"/> to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static long GetHash(string chars)
		{
			// A multiply-by-31 polynomial hash from a fixed nonzero seed. Overflow wraps silently
			// in the default unchecked context. For "a" the result is 1125899906842597 * 31 + 97 =
			// 34902897112120604.
			long hash = 1125899906842597L;
			// An empty string returns the seed unchanged.
			for (var i = 0; i < chars.Length; i++)
			{
				hash = 31L * hash + chars[i];
			}
			return hash;
		}
		
		/// <summary>
		/// Calculates a <see cref="NativeArray{T}"/> of <see cref="char"/> hash.
		/// </summary>
		/// <param name="chars">The <see cref="char"/> array.</param>
		/// <param name="count">The element count to read from the array.</param>
		/// <returns>The calculated hash value.</returns>
		public static long GetHash(NativeArray<char> chars, int count)
		{
			long hash = 1125899906842597L;
			// Only the first count elements contribute, so count must not exceed the array length.
			// Buffers with equal prefixes hash alike.
			for (var i = 0; i < count; i++)
			{
				hash = 31L * hash + chars[i];
			}
			return hash;
		}
		
		/// <summary>
		/// Calculates a <see cref="IList{T}"/> of <see cref="char"/> hash.
		/// </summary>
		/// <param name="chars">The <see cref="char"/> array.</param>
		/// <param name="count">The element count to read from the array.</param>
		/// <returns>The calculated hash value.</returns>
		public static long GetHash(IList<char> chars, int count)
		{
			long hash = 1125899906842597L;
			for (var i = 0; i < count; i++)
			{
				// Uses the same formula as the string overload, so a list holding a string's
				// characters hashes to the same value.
				hash = 31L * hash + chars[i];
			}
			return hash;
		}
		
		/// <summary>
		/// Calculates a <see cref="IList{T}"/> of <see cref="byte"/> hash.
		/// </summary>
		/// <param name="bytes">The <see cref="byte"/> array.</param>
		/// <param name="count">The element count to read from the array.</param>
		/// <returns>The calculated hash value.</returns>
		public static long GetHash(IList<byte> bytes, int count)
		{
			long hash = 1125899906842597L;
			for (var i = 0; i < count; i++)
			{
				// Each byte adds a value in 0..255, so bytes hash the same as chars with equal
				// code values.
				hash = 31L * hash + bytes[i];
			}
			return hash;
		}
	}
}
