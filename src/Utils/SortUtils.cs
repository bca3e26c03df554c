using System;
using System.Collections.Generic;

namespace TriLibCore.Utils
{
	/// <summary>
	/// Sort helper class.
	/// </summary>
	public static class SortUtils
	{
		/// <summary>
	    /// Sorts a given <see cref="IList{T}"/> instance.
	    /// This method does not allocate heap memory like <see cref="List{T}"/> members.
	    /// </summary>
	    /// <typeparam name="T">Represents the list elements type.</typeparam>
	    /// <param name="list">Represents the source list to sort.</param>
	    /// <param name="comparison">The comparison to use for sorting.</param>
		public static void BubbleSort<T>(IList<T> list, Comparison<T> comparison)
	    {
	        bool swapped;
	        // On an empty list n becomes -1, the pass is skipped and the loop ends.
	        var n = list.Count;
	        do
	        {
	            swapped = false;
	            // Each pass moves the largest remaining element to position n, so the next pass
	            // can stop one element earlier.
	            n--;
	            for (var i = 0; i < n; ++i)
	            {
	                // Equal elements are never swapped, which keeps the sort stable.
	                if (comparison(list[i], list[i + 1]) <= 0)
	                    continue;
	                var temp = list[i + 1];
	                list[i + 1] = list[i];
	                list[i] = temp;
	                swapped = true;
	            }
	        } while (swapped);
	    }
	}
}
