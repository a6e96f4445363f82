// Stand-in for the Unity engine: vectors, quaternions and the math helpers the scripts call.
using System;
using Numerics = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2(Vector3 v) {
			return new Vector2(v.x, v.y);
		}

		public override string ToString() {
			return string.Format("({0:F2}, {1:F2})", x, y);
		}
	}

	public struct Vector3 : IEquatable<Vector3> {
		public float x;
		public float y;
		public float z;

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude {
			get { return (float)Math.Sqrt(Dot(this, this)); }
		}

		/// <summary>
		/// Multiplies this vector by scale, axis by axis.
		/// </summary>
		public void Scale(Vector3 scale) {
			x *= scale.x;
			y *= scale.y;
			z *= scale.z;
		}

		public static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) {
			return a + (b - a) * t;
		}

		/// <summary>
		/// Angle in degrees between the two directions, 0 when either has no length.
		/// </summary>
		public static float Angle(Vector3 from, Vector3 to) {
			float lengths = from.magnitude * to.magnitude;
			if (lengths < 1e-15f) {
				return 0f;
			}
			float cos = Math.Clamp(Dot(from, to) / lengths, -1f, 1f);
			return (float)(Math.Acos(cos) * 180.0 / Math.PI);
		}

		/// <summary>
		/// Critically damped spring towards target over this frame's Time.deltaTime, reaching it in
		/// about smoothTime seconds; it never overshoots.
		/// </summary>
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) {
			float deltaTime = Time.deltaTime;
			float omega = 2f / Math.Max(0.0001f, smoothTime);
			float k = omega * deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			Vector3 change = current - target;
			Vector3 temp = (currentVelocity + change * omega) * deltaTime;
			currentVelocity = (currentVelocity - temp * omega) * decay;
			Vector3 result = target + (change + temp) * decay;
			if (Dot(target - current, result - target) > 0) {
				result = target;
				currentVelocity = zero;
			}
			return result;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 v, float f) {
			return new Vector3(v.x * f, v.y * f, v.z * f);
		}

		/// <summary>
		/// The stub compares exactly, while Unity's == treats vectors within about 1e-5 of each
		/// other as equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) {
			return a.Equals(b);
		}

		public static bool operator !=(Vector3 a, Vector3 b) {
			return !a.Equals(b);
		}

		public bool Equals(Vector3 other) {
			return x == other.x && y == other.y && z == other.z;
		}

		public override bool Equals(object other) {
			return other is Vector3 v && Equals(v);
		}

		public override int GetHashCode() {
			return HashCode.Combine(x, y, z);
		}

		public override string ToString() {
			return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}

		internal Numerics.Vector3 ToNumerics() {
			return new Numerics.Vector3(x, y, z);
		}

		internal static Vector3 FromNumerics(Numerics.Vector3 v) {
			return new Vector3(v.X, v.Y, v.Z);
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Spherical interpolation with t clamped to 0..1.
		/// </summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			var q = Numerics.Quaternion.Slerp(a.ToNumerics(), b.ToNumerics(), Mathf.Clamp01(t));
			return new Quaternion(q.X, q.Y, q.Z, q.W);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point) {
			return Vector3.FromNumerics(Numerics.Vector3.Transform(point.ToNumerics(), rotation.ToNumerics()));
		}

		private Numerics.Quaternion ToNumerics() {
			return new Numerics.Quaternion(x, y, z, w);
		}
	}

	public static class Mathf {
		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static float Max(float a, float b) {
			return Math.Max(a, b);
		}

		public static float Clamp01(float value) {
			return Math.Clamp(value, 0f, 1f);
		}

		public static float LerpUnclamped(float a, float b, float t) {
			return a + (b - a) * t;
		}

		/// <summary>
		/// Eases from 'from' to 'to' with zero slope at both ends; t is clamped to 0..1.
		/// </summary>
		public static float SmoothStep(float from, float to, float t) {
			t = Clamp01(t);
			t = t * t * (3f - 2f * t);
			return LerpUnclamped(from, to, t);
		}
	}

	public static class Random {
		private static readonly System.Random s_Random = new System.Random();

		/// <summary>
		/// A whole number from min up to, but not including, max.
		/// </summary>
		public static int Range(int min, int max) {
			return s_Random.Next(min, max);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color magenta { get { return new Color(1, 0, 1, 1); } }

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>
		/// The stub prints raw floats, while Unity's Color.ToString gives three decimals, as in
		/// RGBA(1.000, 0.000, 0.000, 1.000).
		/// </summary>
		public override string ToString() {
			return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}

	public struct LayerMask {
		public int value;

		public static implicit operator LayerMask(int value) {
			return new LayerMask { value = value };
		}
	}
}
