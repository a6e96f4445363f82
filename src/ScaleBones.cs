using System;
using System.Collections.Generic;
using UnityEngine;

namespace Util {
	/// <summary>
	/// Smoothly scales listed bones and gives unlisted direct children the inverse accumulated
	/// scale so they keep their size.
	/// </summary>
	public class ScaleBones : MonoBehaviour {
		[SerializeField]
		protected List<BoneAndScale> m_BonesToScale = new List<BoneAndScale>();

		[SerializeField]
		protected Vector3 m_UserScale = Vector3.one;
		public Vector3 UserScale {
			get {
				return m_UserScale;
			}
			set {
				m_UserScale = value;
			}
		}
		protected Vector3 m_OldUserScale = Vector3.one;


		/// <summary>
		/// Order matters: step the transitions, apply a changed user scale as new targets, then
		/// write all transforms.
		/// </summary>
		void LateUpdate() {
			SmoothTransitionToTargetScaleValues();

			// if user scale change
			if (m_OldUserScale != m_UserScale) {
				UpdateToUserScale();
				m_OldUserScale = m_UserScale;
			}

			UpdateAllTransformScales();
		}

		private void UpdateToUserScale() {
			for (int i = 0; i < m_BonesToScale.Count; ++i) {
				var boneAndScale = m_BonesToScale [i];
				// Bones with zero influence ignore the user scale; influence 1 on an axis sets the
				// target to the user scale on that axis.
				if (boneAndScale.UserScaleInfluence != Vector3.zero) {
					var scale = boneAndScale.Scale;
					boneAndScale.Scale = new Vector3(Mathf.LerpUnclamped(scale.x, m_UserScale.x, boneAndScale.UserScaleInfluence.x), 
						Mathf.LerpUnclamped (scale.y, m_UserScale.y, boneAndScale.UserScaleInfluence.y), 
						Mathf.LerpUnclamped (scale.z, m_UserScale.z, boneAndScale.UserScaleInfluence.z));
				}
			}
		}

		private void SmoothTransitionToTargetScaleValues() {
			int count = m_BonesToScale.Count;
			BoneAndScale boneAndScale;
			for (int i = 0; i < count; ++i) {
				boneAndScale = m_BonesToScale [i];
				boneAndScale.SmoothTransitionToTargetScaleStep ();
			}
		}

		// kind of recursive algorithm, computing the inverse product of scaling all bones higher up in the hierarchy
		private void UpdateAllTransformScales() {
			Vector3 globalMultipliedScale = Vector3.one;
			for (int i = 0; i < m_BonesToScale.Count; ++i) {
				var boneAndScale = m_BonesToScale [i];
				var bone = boneAndScale.Bone;
				bone.localScale = boneAndScale.Scale;
				globalMultipliedScale.Scale(boneAndScale.Scale);

				// only transform hierarchy processing beneath this point
				for (int ic = 0; ic < bone.transform.childCount; ++ic) {
					Transform transformNode = bone.transform.GetChild (ic);

					if (ShouldTransformBeScaleCompensated(transformNode)) {
						// bone collection doesn't contain this bone, compensate it's parent's scale (set to a high backwards without affecting other children, that may contain other bones to be scaled differently)
						transformNode.localScale = new Vector3(1/globalMultipliedScale.x, 1/globalMultipliedScale.y, 1/globalMultipliedScale.z);
					}
				}
			}
		}

		/// <summary>
		/// Listed bones are excluded, since their own scale is set directly from the list.
		/// </summary>
		private bool ShouldTransformBeScaleCompensated(Transform transformNode) {
			// find out, if we should compensate the scale  (setting it back for one specific transform bone, because it is not in the bonesToScale collection, and thus shouldn't be affected by the change)
			for (int i = 0; i < m_BonesToScale.Count; ++i) {
				var boneAndScale = m_BonesToScale [i];
				if (boneAndScale.Bone.transform == transformNode) {
					return false;
				}
			}

			return true;
		}

		[Serializable]
		public class BoneAndScale {
			[SerializeField]
			protected Transform m_Bone;
			public Transform Bone {
				get {
					return m_Bone;
				}
			}

			[SerializeField]
			protected Vector3 m_CurrentScale = Vector3.one;
			protected Vector3 m_LastScale = Vector3.one;
			[SerializeField] 
			protected Vector3 m_TargetScale = Vector3.one;

			[SerializeField]
			protected bool m_IsEnlargingScale = false;
			[SerializeField]
			protected Vector3 m_UserScaleInfluence = Vector3.zero;
			public Vector3 UserScaleInfluence {
				get { return m_UserScaleInfluence; }
			}
			[SerializeField]
			protected float m_TFactor = 0f;
			[SerializeField]
			protected float m_TransitionDurationSeconds = 1f;
			[SerializeField]
			protected AnimationCurve m_TransitionCurve = new AnimationCurve();

			public Vector3 Scale {
				get {
					return m_CurrentScale;
				}
				// Setting a new target restarts the transition; any axis growing marks it as
				// enlarging so the curve is used.
				set {
					if (value.x > m_TargetScale.x || value.y > m_TargetScale.y || value.z > m_TargetScale.z)
						m_IsEnlargingScale = true;
					else
						m_IsEnlargingScale = false;
					
					m_TargetScale = value;
					m_LastScale = m_CurrentScale; // continue from the present scale
					m_TFactor = 0f; // restart transition
				}
			}

			public void SmoothTransitionToTargetScaleStep() {
				// A zero duration gives infinity and jumps straight to the target.
				m_TFactor += Time.deltaTime / m_TransitionDurationSeconds;
				// Retargeting sets last scale to the current scale, so a transition never jumps.
				if (m_TFactor > 1) {
					m_TFactor = 1;
					m_LastScale = m_TargetScale;
					m_CurrentScale = m_TargetScale;
				} else {
					float tLerp = m_TFactor;
					// if we are enlargening the object, use animation curve to animate 
					if (m_IsEnlargingScale) {
						// Curve shapes only growth; shrinking lerps linearly.
						tLerp = m_TransitionCurve.Evaluate (m_TFactor);
					}

					m_CurrentScale = Vector3.LerpUnclamped (m_LastScale, m_TargetScale, tLerp);
				}
			}
		}
	}
}
