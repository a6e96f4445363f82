/*
 * A serializable countdown that Step reduces by the frame delta or a given time. On reaching zero
 * it either reloads Duration (auto reset) or clamps to zero, then runs the registered callbacks
 * and returns true.
 */
using UnityEngine;

namespace Util {
	[System.Serializable]
	public class CountDownTimer {
		[SerializeField]
		protected float m_RemainingTime;
		[SerializeField]
		protected float m_CooldownTime;

		public float Duration {
			get {
				return m_CooldownTime;
			}
			set {
				m_CooldownTime = value;
			}
		}

		public float RemainingTime {
			get {
				return m_RemainingTime;
			}
			set {
				m_RemainingTime = value;
			}
		}
			
		// Callback
		public delegate void CallbackMethod();
		protected CallbackMethod m_Callbacks;

		// properties
		public bool HasElapsed {
			get {
				return m_RemainingTime <= 0f;
			}
		}
		public bool IsTimeLeft {
			get {
				return !this.HasElapsed;
			}
		}

		// init
		protected bool m_AutoReset = true;
		public CountDownTimer(float duration, bool autoReset = true) {
			m_RemainingTime = m_CooldownTime = duration;
			m_AutoReset = autoReset;
		}
		/// <summary>
		/// The m_AutoReset field keeps its default of true here.
		/// </summary>
		public CountDownTimer(float duration, CallbackMethod callback) {
			m_CooldownTime = m_RemainingTime = duration;
			m_Callbacks += callback;
		}

		public void AddOnElapsedCallback(CallbackMethod callback) {
			// Removing first means a repeated registration leaves one copy; removing an absent
			// callback has no effect.
			m_Callbacks -= callback; // just in case it was already added before
			m_Callbacks += callback;
		}

		/// return value: elapsed (false: still time left)
		public bool Step() {
			return Step(Time.deltaTime);
		}
		public bool Step(float elapsedTime) {
			// A timer clamped at exactly zero with auto reset off stops here, so its callbacks run
			// only once.
			if (m_RemainingTime == 0)
				return false;

			m_RemainingTime -= elapsedTime;

			if (m_RemainingTime <= 0f) {
				// Example: duration 2, remaining 0.5, step 0.7 gives -0.2, and the reset sets it
				// to 2, discarding the 0.2 overshoot.
				if (m_AutoReset)
					Reset ();
				else
					m_RemainingTime = 0f;

				if (m_Callbacks != null) {
					m_Callbacks.Invoke ();
				}

				return true;
			}

			return false;
		}

		public void Reset() {
			m_RemainingTime = m_CooldownTime;
		}
	}
}
