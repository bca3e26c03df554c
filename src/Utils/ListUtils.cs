using System.Collections.Generic;
using UnityEngine;

namespace TriLibCore.Utils
{
	/// <summary>
	/// <see cref="List{T}"/> utility class.
	/// </summary>
	public static class ListUtils
	{
		/// <summary>
		/// Safely fixes index boundaries without throwing exceptions.
		/// </summary>
		/// <typeparam name="T">The <see cref="List{T}"/> type.</typeparam>
		/// <param name="index">The index to fix.</param>
		/// <param name="list">The <see cref="List{T}"/> instance.</param>
		/// <returns>The corrected index.</returns>
		public static int FixIndexNonGeneric<T>(int index, IList<T> list)
		{
			// The index is clamped into 0..Count-1. With four elements, -2 gives 0 and 9 gives 3.
			return Mathf.Clamp(index, 0, list.Count - 1);
		}
		
		/// <summary>
		/// Safely fixes index boundaries without throwing exceptions.
		/// </summary>
		/// <typeparam name="T">The <see cref="List{T}"/> type.</typeparam>
		/// <param name="index">The index to fix.</param>
		/// <param name="list">The <see cref="List{T}"/> instance.</param>
		/// <returns>The value at the corrected index.</returns>
		public static T FixIndex<T>(int index, IList<T> list)
		{
			// Null and empty lists return default before clamping, since there is no valid index
			// to clamp to.
			if (list == null || list.Count == 0)
			{
				return default;
			}
			return list[Mathf.Clamp(index, 0, list.Count - 1)];
		}
	}
}
