// Stand-in only, not part of Unity's API: the engine's part in a running scene. The host builds
// the scene, sets serialized fields as a scene file would, then runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class EngineLoop {
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();

		private const BindingFlags DECLARED_MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Empties the scene and sets time, input and gizmos back to their start.
		/// </summary>
		public static void NewScene() {
			s_Objects.Clear();
			s_Pending.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Input.Clear();
			Gizmos.drawnWireSpheres.Clear();
		}

		/// <summary>
		/// One frame: Awake then Start for the components added since the last frame, in the order
		/// added, then Update and LateUpdate on every enabled MonoBehaviour.
		/// </summary>
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.NextFrame();

			MonoBehaviour[] added = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (MonoBehaviour behaviour in added) {
				Invoke(behaviour, "Awake");
			}
			foreach (MonoBehaviour behaviour in added) {
				Invoke(behaviour, "Start");
				behaviour.m_Started = true;
			}

			foreach (string message in new[] { "Update", "LateUpdate" }) {
				foreach (MonoBehaviour behaviour in AllBehaviours().Where(b => b.enabled && b.m_Started)) {
					Invoke(behaviour, message);
				}
			}
		}

		/// <summary>
		/// The editor's gizmo pass: OnDrawGizmos on every MonoBehaviour, the drawing kept in Gizmos.
		/// </summary>
		public static void DrawGizmos() {
			Gizmos.drawnWireSpheres.Clear();
			foreach (MonoBehaviour behaviour in AllBehaviours()) {
				Invoke(behaviour, "OnDrawGizmos");
			}
		}

		/// <summary>
		/// Sets a field, public or not, of the target's class or a base class, as the scene loader
		/// does for [SerializeField] fields.
		/// </summary>
		public static void SetSerializedField(object target, string fieldName, object value) {
			for (Type type = target.GetType(); type != null; type = type.BaseType) {
				FieldInfo field = type.GetField(fieldName, DECLARED_MEMBERS);
				if (field != null) {
					field.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, fieldName);
		}

		internal static void Invoke(MonoBehaviour behaviour, string methodName, params object[] args) {
			for (Type type = behaviour.GetType(); type != null; type = type.BaseType) {
				MethodInfo method = type.GetMethod(methodName, DECLARED_MEMBERS, null, args.Select(a => a.GetType()).ToArray(), null);
				if (method != null) {
					method.Invoke(behaviour, args);
					return;
				}
			}
		}

		private static MonoBehaviour[] AllBehaviours() {
			return s_Objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
		}
	}
}
