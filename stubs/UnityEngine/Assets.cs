// Stand-in for the Unity engine: animator parameters, curves, gizmos, logging, serialization
// marker, textures decoded with StbImageSharp, and sprites.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public class Animator : Behaviour {
		private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

		public static int StringToHash(string name) {
			return name.GetHashCode();
		}

		public float GetFloat(int id) {
			m_Floats.TryGetValue(id, out float value);
			return value;
		}

		public void SetFloat(string name, float value) {
			m_Floats[StringToHash(name)] = value;
		}
	}

	/// <summary>
	/// Keys joined by straight lines, held flat before the first and after the last key.
	/// </summary>
	public class AnimationCurve {
		private readonly SortedList<float, float> m_Keys = new SortedList<float, float>();

		public int AddKey(float time, float value) {
			m_Keys[time] = value;
			return m_Keys.IndexOfKey(time);
		}

		public float Evaluate(float time) {
			if (m_Keys.Count == 0) {
				return 0f;
			}
			int next = 0;
			while (next < m_Keys.Count && m_Keys.Keys[next] < time) {
				next++;
			}
			if (next == 0) {
				return m_Keys.Values[0];
			}
			if (next == m_Keys.Count) {
				return m_Keys.Values[next - 1];
			}
			float t0 = m_Keys.Keys[next - 1];
			float t = (time - t0) / (m_Keys.Keys[next] - t0);
			return Mathf.LerpUnclamped(m_Keys.Values[next - 1], m_Keys.Values[next], t);
		}
	}

	public static class Gizmos {
		public static Color color;

		/// <summary>
		/// Stand-in only: what the last gizmo pass drew, for the host to read.
		/// </summary>
		public static readonly List<(Color color, Vector3 center, float radius)> drawnWireSpheres = new List<(Color, Vector3, float)>();

		public static void DrawWireSphere(Vector3 center, float radius) {
			drawnWireSpheres.Add((color, center, radius));
		}
	}

	public enum TextureFormat {
		RGB24
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Decodes PNG or JPEG data and takes the image's size; returns false, unchanged, when the
		/// data does not decode.
		/// </summary>
		public bool LoadImage(byte[] data) {
			ImageResult image;
			try {
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlue);
			} catch (Exception) {
				return false;
			}
			width = image.Width;
			height = image.Height;
			return true;
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture, rect = rect, pivot = pivot };
		}
	}
}
