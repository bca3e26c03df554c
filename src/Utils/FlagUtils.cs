namespace TriLibCore.Utils
{
	/// <summary>
	/// Helper for flags usages.
	/// </summary>
	public static class FlagUtils
	{
		/// <summary>
		/// Checks if the given value has the given flag.
		/// </summary>
		/// <param name="value">The value to check.</param>
		/// <param name="flag">The flag to search.</param>
		/// <returns><see langword="true"/>, if the value has the flag; <see langword="false"/>, otherwise.</returns>
		public static bool HasFlag(int value, int flag)
		{
			// True only when every bit of flag is set, so a zero flag always matches. HasFlag(6,
			// 2) is true and HasFlag(6, 3) is false.
			return (value & flag) == flag;
		}
	}
}
