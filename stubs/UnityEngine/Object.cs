// Stand-in for the Unity engine: GameObjects in one scene, their components and transform
// hierarchy. It holds no world matrices: each transform keeps its own world pose.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		private static int s_NextInstanceID = 1;
		private readonly int m_InstanceID = s_NextInstanceID++;
		private string m_Name = "";

		public virtual string name {
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID() {
			return m_InstanceID;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return EngineLoop.s_Objects.SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		public int layer;
		public Transform transform { get; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			m_Components.Add(transform);
			EngineLoop.s_Objects.Add(this);
		}

		public T AddComponent<T>() where T : Component {
			T component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			m_Components.Add(component);
			if (component is MonoBehaviour behaviour) {
				// The stub only queues the behaviour, and Awake runs at the next EngineLoop.Frame.
				// Unity calls Awake inside AddComponent on an active object.
				EngineLoop.s_Pending.Add(behaviour);
			}
			return component;
		}

		public T GetComponent<T>() {
			return m_Components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() {
			return m_Components.OfType<T>().ToArray();
		}

		/// <summary>
		/// Calls the named method on every MonoBehaviour of this object that has it.
		/// </summary>
		public void SendMessage(string methodName, object value) {
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) {
				EngineLoop.Invoke(behaviour, methodName, value);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T component = t.gameObject.GetComponent<T>();
				if (component != null) {
					return component;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			var found = new List<T>(gameObject.GetComponents<T>());
			for (int i = 0; i < transform.childCount; i++) {
				found.AddRange(transform.GetChild(i).GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_Started;
	}

	public class Transform : Component {
		private readonly List<Transform> m_Children = new List<Transform>();
		private Transform m_Parent;

		/// <summary>
		/// Each transform keeps its own world position, so in this stub moving a parent leaves its
		/// children where they are. In Unity, children follow their parent.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return m_Parent; }
			set {
				m_Parent?.m_Children.Remove(this);
				m_Parent = value;
				m_Parent?.m_Children.Add(this);
			}
		}

		public int childCount {
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index) {
			return m_Children[index];
		}
	}
}
