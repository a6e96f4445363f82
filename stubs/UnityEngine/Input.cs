// Stand-in for the Unity engine: time, mouse input, the main camera and ray casts against the
// scene's colliders, each collider being a sphere around its object's position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Input {
		private static readonly bool[] s_Held = new bool[3];
		private static readonly bool[] s_HeldLastFrame = new bool[3];
		private static readonly bool[] s_Down = new bool[3];
		private static readonly bool[] s_Up = new bool[3];

		/// <summary>
		/// Screen pixels, origin at the bottom left; set by the host.
		/// </summary>
		public static Vector3 mousePosition { get; set; }

		/// <summary>
		/// Stand-in only: the host holds or releases a button for the coming frames.
		/// </summary>
		public static void SetMouseButton(int button, bool held) {
			s_Held[button] = held;
		}

		public static bool GetMouseButton(int button) {
			return s_Held[button];
		}

		public static bool GetMouseButtonDown(int button) {
			return s_Down[button];
		}

		public static bool GetMouseButtonUp(int button) {
			return s_Up[button];
		}

		internal static void NextFrame() {
			for (int i = 0; i < s_Held.Length; i++) {
				s_Down[i] = s_Held[i] && !s_HeldLastFrame[i];
				s_Up[i] = !s_Held[i] && s_HeldLastFrame[i];
				s_HeldLastFrame[i] = s_Held[i];
			}
		}

		internal static void Clear() {
			mousePosition = Vector3.zero;
			foreach (bool[] buttons in new[] { s_Held, s_HeldLastFrame, s_Down, s_Up }) {
				Array.Clear(buttons);
			}
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction * (1f / direction.magnitude);
		}
	}

	public struct RaycastHit {
		public Transform transform { get; internal set; }
	}

	/// <summary>
	/// A sphere of the given radius around its object's position.
	/// </summary>
	public class Collider : Component {
		public bool enabled = true;
		public float radius = 0.5f;
	}

	/// <summary>
	/// A perspective camera looking along its rotation's forward (z) axis.
	/// </summary>
	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public int pixelWidth = 640;
		public int pixelHeight = 480;

		public static Camera main {
			get { return FindObjectOfType<Camera>(); }
		}

		public Ray ScreenPointToRay(Vector3 position) {
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float x = (2f * position.x / pixelWidth - 1f) * tan * pixelWidth / pixelHeight;
			float y = (2f * position.y / pixelHeight - 1f) * tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
		}
	}

	public static class Physics {
		/// <summary>
		/// Every enabled collider that the ray enters or starts inside.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray) {
			var hits = new List<RaycastHit>();
			foreach (Collider collider in EngineLoop.s_Objects.SelectMany(g => g.GetComponents<Collider>())) {
				if (!collider.enabled) {
					continue;
				}
				Vector3 toCenter = collider.transform.position - ray.origin;
				float along = Vector3.Dot(toCenter, ray.direction);
				float missSquared = Vector3.Dot(toCenter, toCenter) - along * along;
				float radiusSquared = collider.radius * collider.radius;
				if (missSquared > radiusSquared) {
					continue;
				}
				if (along + Math.Sqrt(radiusSquared - missSquared) >= 0) {
					hits.Add(new RaycastHit { transform = collider.transform });
				}
			}
			return hits.ToArray();
		}
	}
}
