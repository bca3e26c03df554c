using System;
using System.Collections.Generic;

namespace TriLibCore.Utils
{
	/// <summary>
	/// Helper for <see cref="ITrackable.CustomData"/>.
	/// </summary>
	public static class CustomDataHelper
	{
		/// <summary>
		/// Creates a new <see cref="Dictionary{TKey,TValue}"/> for <see cref="ITrackable.CustomData"/> usage.
		/// </summary>
		/// <returns>The newly created <see cref="Dictionary{TKey,TValue}"/>.</returns>
		public static Dictionary<Type, object> CreateCustomDataDictionary()
		{
			return new Dictionary<Type, object>();
		}

		/// <summary>
		/// Creates a <see cref="Dictionary{TKey,TValue}"/> with an specified value for <see cref="ITrackable.CustomData"/> usage.
		/// </summary>
		/// <typeparam name="T">The type of the input value.</typeparam>
		/// <param name="data">The input data value.</param>
		/// <returns>The newly created <see cref="Dictionary{TKey,TValue}"/>.</returns>
		public static Dictionary<Type, object> CreateCustomDataDictionaryWithData<T>(T data) where T : class
		{
			return new Dictionary<Type, object>
			{
				{typeof(T), data}
			};
		}
		
		/// <summary>
		/// Gets the <see cref="ITrackable.CustomData"/> value of the given type.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="customData">The <see cref="ITrackable.CustomData"/> instance. It can be a dictionary or an object value.</param>
		/// <returns>The <see cref="ITrackable.CustomData"/> value for the given type, or null if it can not be found.</returns>
		public static T GetCustomData<T>(object customData) where T : class
		{
			// CustomData holds either a single object or a dictionary keyed by type, and both
			// shapes are accepted.
			if (customData is Dictionary<Type, object> customDataDictionary)
			{
				if (customDataDictionary.TryGetValue(typeof(T), out var val))
				{
					// A stored entry that is not a T yields null rather than throwing.
					return val as T;
				}
			}
			// When the dictionary has no entry for T, this casts the dictionary itself, which
			// gives null unless T is a type the dictionary can be cast to.
			return customData as T;
		}

		/// <summary>
		/// Sets the <see cref="ITrackable.CustomData"/> value of the given type.
		/// </summary>
		/// <typeparam name="T">The value types.</typeparam>
		/// <param name="customData">The target <see cref="ITrackable.CustomData"/> instance. It can be a dictionary or an object value.</param>
		/// <param name="value">The value to set.</param>
		public static void SetCustomData<T>(ref object customData, T value) where T : class
		{
			if (customData is Dictionary<Type, object> customDataDictionary)
			{
				// Replaces any earlier value of the same type and leaves entries for other types
				// untouched.
				customDataDictionary[typeof(T)] = value;
			}
			else
			{
				// Without a dictionary only one value fits, so the previous object is replaced
				// whatever its type.
				customData = value;
			}
		}
	}
}
