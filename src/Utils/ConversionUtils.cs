using System;
using System.Collections.Generic;
using TriLibCore.General;
using UnityEngine;
using Vector4 = UnityEngine.Vector4;
// ReSharper disable InconsistentNaming

namespace TriLibCore.Utils
{
	/// <summary>
	/// Performs value conversions.
	/// </summary>
	public static class ConversionUtils
	{
		/// <summary>
		/// A <see cref="Vector2"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Vector2, Vector2> vector2Bypass = Vector2Bypass;

		/// <summary>
		/// A <see cref="Vector3"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Vector3, Vector3> vector3Bypass = Vector3Bypass;

		/// <summary>
		/// A <see cref="Vector4"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Vector4, Vector4> vector4Bypass = Vector4Bypass;

		/// <summary>
		/// A <see cref="Vector4Int"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Vector4Int, Vector4Int> vector4IntBypass = Vector4IntBypass;

		/// <summary>
		/// A <see cref="Quaternion"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Quaternion, Quaternion> quaternionBypass = QuaternionBypass;

		/// <summary>
		/// A <see cref="Color"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Color, Color> colorBypass = ColorBypass;

		/// <summary>
		/// A <see cref="Matrix4x4"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<Matrix4x4, Matrix4x4> matrixBypass = MatrixBypass;

		/// <summary>
		/// A <see cref="float"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<float, float> floatBypass = FloatBypass;

		/// <summary>
		/// A <see cref="int"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<int, int> intBypass = IntBypass;

		/// <summary>
		/// A <see cref="byte"/> bypass <see cref="Func{T, TResult}"/>.
		/// </summary>
		private static readonly Func<byte, byte> byteBypass = ByteBypass;
		
		/// <summary>
		/// Converts a <see cref="float"/> to <see cref="int"/> .
		/// </summary>
		private static readonly Func<float, int> floatToInt = FloatToInt;

		/// <summary>
		/// Converts <see cref="int"/> to <see cref="float"/> .
		/// </summary>
		private static readonly Func<int, float> intToFloat = IntToFloat;

		/// <summary>
		/// Converts <see cref="byte"/> to <see cref="int"/> .
		/// </summary>
		private static readonly Func<byte, int> byteToInt = ByteToInt;
		
		/// <summary>
		/// Converts <see cref="int"/> to <see cref="byte"/> .
		/// </summary>
		private static readonly Func<int, byte> intToByte = IntToByte;

		/// <summary>
		/// Converts a <see cref="Vector3"/> to <see cref="Color"/> .
		/// </summary>
		private static readonly Func<Vector3, Color> vector3ToColor = Vector3ToColor;

		/// <summary>
		/// Converts <see cref="Color"/> to <see cref="Vector3"/> .
		/// </summary>
		private static readonly Func<Color, Vector3> colorToVector3 = ColorToVector3;

		/// <summary>
		/// Converts <see cref="Vector4"/> to <see cref="Color"/> .
		/// </summary>
		private static readonly Func<Vector4, Color> vector4ToColor = Vector4ToColor;

		/// <summary>
		/// Converts <see cref="Color"/> to <see cref="Vector4"/> .
		/// </summary>
		private static readonly Func<Color, Vector4> colorToVector4 = ColorToVector4;

		/// <summary>
		/// Converts <see cref="Vector4"/> to <see cref="Quaternion"/> .
		/// </summary>
		private static readonly Func<Vector4, Quaternion> vector4ToQuaternion = Vector4ToQuaternion;

		/// <summary>
		/// Converts <see cref="Quaternion"/> to <see cref="Vector4"/> .
		/// </summary>
		private static readonly Func<Quaternion, Vector4> quaternionToVector4 = QuaternionToVector4;

		
		/// <summary>
		/// Converts <see cref="Vector4"/> to <see cref="Vector4Int"/> .
		/// </summary>
		private static readonly Func<Vector4, Vector4Int> vector4ToVector4Int = Vector4ToVector4Int;
		
		/// <summary>
		/// Converts <see cref="Vector4Int"/> to <see cref="Vector4"/> .
		/// </summary>
		private static readonly Func<Vector4Int, Vector4> vector4IntToVector4 = Vector4IntToVector4;
		
		/// <summary>
		/// Represents a list of type-conversion delegates.
		/// </summary>
		private static readonly Dictionary<TypeKey, object> Converters = new Dictionary<TypeKey, object>
		{
			{new TypeKey(typeof(Vector2), typeof(Vector2)), vector2Bypass},
			{new TypeKey(typeof(Vector3), typeof(Vector3)), vector3Bypass},
			{new TypeKey(typeof(Vector4), typeof(Vector4)), vector4Bypass},
			{new TypeKey(typeof(Vector4Int), typeof(Vector4Int)), vector4IntBypass},
			{new TypeKey(typeof(Quaternion), typeof(Quaternion)), quaternionBypass},
			{new TypeKey(typeof(Color), typeof(Color)), colorBypass},
			{new TypeKey(typeof(Matrix4x4), typeof(Matrix4x4)), matrixBypass},
			{new TypeKey(typeof(float), typeof(float)), floatBypass},
			{new TypeKey(typeof(int), typeof(int)), intBypass},
			{new TypeKey(typeof(byte), typeof(byte)), byteBypass},
			{new TypeKey(typeof(float), typeof(int)), floatToInt},
			{new TypeKey(typeof(int), typeof(float)), intToFloat},
			{new TypeKey(typeof(byte), typeof(int)), byteToInt},
			{new TypeKey(typeof(int), typeof(byte)), intToByte},
			{new TypeKey(typeof(Vector3), typeof(Color)), vector3ToColor},
			{new TypeKey(typeof(Color), typeof(Vector3)), colorToVector3},
			{new TypeKey(typeof(Vector4), typeof(Color)), vector4ToColor},
			{new TypeKey(typeof(Color), typeof(Vector4)), colorToVector4},
			{new TypeKey(typeof(Vector4), typeof(Quaternion)), vector4ToQuaternion},
			{new TypeKey(typeof(Quaternion), typeof(Vector4)), quaternionToVector4},
			{new TypeKey(typeof(Vector4), typeof(Vector4Int)), vector4ToVector4Int},
			{new TypeKey(typeof(Vector4Int), typeof(Vector4)), vector4IntToVector4}
		};
		
		/// <summary>
		/// Bypasses the <see cref="Vector2"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Vector2"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Vector2 Vector2Bypass(Vector2 other)
		{
			// Identity entries let GetValue serve same-type requests from the table, so those
			// values never go through the boxing Convert fallback.
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="Vector3"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Vector3"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Vector3 Vector3Bypass(Vector3 other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="Vector4"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Vector4"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Vector4 Vector4Bypass(Vector4 other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="Vector4Int"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Vector4Int"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Vector4Int Vector4IntBypass(Vector4Int other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="Quaternion"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Quaternion"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Quaternion QuaternionBypass(Quaternion other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="Color"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Color"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Color ColorBypass(Color other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="Matrix4x4"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="Matrix4x4"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static Matrix4x4 MatrixBypass(Matrix4x4 other)
		{
			// Matrix4x4 is registered only for the identity pair, so converting it to any other
			// type falls through to Convert.ChangeType.
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="float"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="float"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static float FloatBypass(float other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="int"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="int"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static int IntBypass(int other)
		{
			return other;
		}

		/// <summary>
		/// Bypasses the <see cref="byte"/> values.
		/// </summary>
		/// <param name="other">The other <see cref="byte"/> instance.</param>
		/// <returns>The same value passed as input.</returns>
		private static byte ByteBypass(byte other)
		{
			return other;
		}

		/// <summary>
		/// Converts <see cref="Vector3"/> to <see cref="Color"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Vector3"/> instance.</param>
		/// <returns>The converted <see cref="Color"/> instance.</returns>
		private static Color Vector3ToColor(Vector3 other)
		{
			// Vector3 has no alpha, so the color is always fully opaque.
			return new Color(other.x, other.y, other.z, 1f);
		}

		/// <summary>
		/// Converts <see cref="Color"/> to <see cref="Vector3"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Color"/> instance.</param>
		/// <returns>The converted <see cref="Vector3"/> instance.</returns>
		private static Vector3 ColorToVector3(Color other)
		{
			// Alpha is dropped, so a Color to Vector3 to Color round trip comes back with alpha 1.
			return new Vector3(other.r, other.g, other.b);
		}

		/// <summary>
		/// Converts <see cref="Vector4"/> to <see cref="Color"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Vector4"/> instance.</param>
		/// <returns>The converted <see cref="Color"/> instance.</returns>
		private static Color Vector4ToColor(Vector4 other)
		{
			// Components map in order: x to r, y to g, z to b, w to a.
			return new Color(other.x, other.y, other.z, other.w);
		}

		/// <summary>
		/// Converts <see cref="Color"/> to <see cref="Vector4"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Color"/> instance.</param>
		/// <returns>The converted <see cref="Vector4"/> instance.</returns>
		private static Vector4 ColorToVector4(Color other)
		{
			return new Vector4(other.r, other.g, other.b, other.a);
		}

		/// <summary>
		/// Converts <see cref="Vector4"/> to <see cref="Quaternion"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Vector4"/> instance.</param>
		/// <returns>The converted <see cref="Quaternion"/> instance.</returns>
		private static Quaternion Vector4ToQuaternion(Vector4 other)
		{
			// Components are copied without normalizing, so the result is a proper rotation only
			// if the input has unit length. For example, (0, 0, 0, 2) gives a quaternion of
			// magnitude 2.
			return new Quaternion(other.x, other.y, other.z, other.w);
		}

		/// <summary>
		/// Converts <see cref="Quaternion"/> to <see cref="Vector4"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Quaternion"/> instance.</param>
		/// <returns>The converted <see cref="Vector4"/> instance.</returns>
		private static Vector4 QuaternionToVector4(Quaternion other)
		{
			// Keeps the (x, y, z, w) order, so this is the exact inverse of Vector4ToQuaternion.
			return new Vector4(other.x, other.y, other.z, other.w);
		}

		/// <summary>
		/// Converts <see cref="Vector4"/> to <see cref="Vector4Int"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Vector4"/> instance.</param>
		/// <returns>The converted <see cref="Vector4Int"/> instance.</returns>
		private static Vector4Int Vector4ToVector4Int(Vector4 other)
		{
			// Each cast truncates toward zero rather than rounding: (1.9, -1.9, 0.5, 2) becomes
			// (1, -1, 0, 2).
			return new Vector4Int((int) other.x, (int) other.y, (int) other.z, (int) other.w);
		}

		/// <summary>
		/// Converts <see cref="Vector4Int"/> to <see cref="Vector4"/>.
		/// </summary>
		/// <param name="other">The other <see cref="Vector4Int"/> instance.</param>
		/// <returns>The converted <see cref="Vector4"/> instance.</returns>
		private static Vector4 Vector4IntToVector4(Vector4Int other)
		{
			// Integers up to 16,777,216 in magnitude convert exactly; larger ones round to the
			// nearest representable float.
			return new Vector4(other.x, other.y, other.z, other.w);
		}

		/// <summary>
		/// Converts a <see cref="float"/> to <see cref="int"/> .
		/// </summary>
		/// <param name="other">The other <see cref="float"/>.</param>
		/// <returns>The converted <see cref="int"/> .</returns>
		private static int FloatToInt(float other)
		{
			// Truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
			return (int) other;
		}

		/// <summary>
		/// Converts a <see cref="int"/> to <see cref="float"/> .
		/// </summary>
		/// <param name="other">The other <see cref="int"/>.</param>
		/// <returns>The converted <see cref="float"/> .</returns>
		private static float IntToFloat(int other)
		{
			// Exact up to 16,777,216 in magnitude; 16,777,217 becomes 16,777,216.
			return other;
		}

		/// <summary>
		/// Converts a <see cref="byte"/> to <see cref="int"/> .
		/// </summary>
		/// <param name="other">The other <see cref="byte"/>.</param>
		/// <returns>The converted <see cref="int"/> .</returns>
		private static int ByteToInt(byte other)
		{
			// A widening conversion that is always exact, giving a value in 0..255.
			return other;
		}

		/// <summary>
		/// Converts a <see cref="int"/> to <see cref="byte"/> .
		/// </summary>
		/// <param name="other">The other <see cref="int"/>.</param>
		/// <returns>The converted <see cref="byte"/> .</returns>
		private static byte IntToByte(int other)
		{
			// Keeps only the low eight bits unless the build enables overflow checking: 256 gives
			// 0, 300 gives 44 and -1 gives 255.
			return (byte) other;
		}
		
		/// <summary>
		/// Converts a type value.
		/// </summary>
		/// <typeparam name="TIn">The input type.</typeparam>
		/// <typeparam name="TOut">The output type.</typeparam>
		/// <param name="value">The input value.</param>
		/// <returns>The converted value.</returns>
		public static TOut GetValue<TIn, TOut>(TIn value)
		{
			// The key is ordered (source, target), so (float, int) and (int, float) are separate
			// entries and each direction must be registered on its own.
			var converterKey = new TypeKey(typeof(TIn), typeof(TOut));
			if (Converters.TryGetValue(converterKey, out var converter))
			{
				// This cast holds only while every table entry stores a delegate whose parameter
				// and return types equal the types in its key. A mismatched entry would throw
				// InvalidCastException here.
				return ((Func<TIn, TOut>) converter)(value);
			}
			// Unregistered pairs box the value and go through Convert.ChangeType, which needs
			// IConvertible. GetValue<double, float>(2.5) returns 2.5f this way.
			return (TOut) Convert.ChangeType(value, typeof(TOut));
		}
	}
}
