using System;

namespace TriLibCore.Utils
{
	/// <summary>
	/// <see cref="GC"/> helper class.
	/// </summary>
	public static class GCUtils
	{
		/// <summary>
		/// Runs a seconds-delayed <see cref="GC"/> collection.
		/// </summary>
		/// <param name="seconds">The delay.</param>
		public static void DelayedCollection(int seconds)
		{
			// The delay is passed in milliseconds, so 2 seconds becomes 2000.
			ThreadUtils.RunThreadSimple(GC.Collect, 0, null, true, seconds * 1000);
		}
	}
}
