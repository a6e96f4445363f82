/*
 * Collects the PositionTarget components beneath this object at Awake and hands them out at random
 * or in order, optionally moving a transform onto one.
 */
using UnityEngine;

namespace Util {
	public class PositionTargetSet : MonoBehaviour {
		protected PositionTarget[] m_Positions;
		/// <summary>
		/// Starting at -1 lets the first ordered call pre-increment to 0.
		/// </summary>
		protected int m_Index = -1;

		protected virtual void Awake() {
			m_Positions = GetComponentsInChildren<PositionTarget> ();
		}

		public virtual PositionTarget NextRandomPosition() {
			// The int overload excludes the upper bound, and storing the pick makes a later
			// ordered call continue after it.
			m_Index = Random.Range (0, m_Positions.Length);
			return m_Positions [m_Index];
		}
			
		public virtual PositionTarget NextOrderedPosition(bool loop) {
			if (++m_Index >= m_Positions.Length) {
				if (loop)
					m_Index = 0;
				else {
					m_Index = m_Positions.Length; // further calls also return null
					return null;
				}
			}
			return m_Positions [m_Index];
		}

		public virtual void WarpToRandomPosition(Transform objectToWarp, bool setRotation) {
			var position = NextRandomPosition ();
			var target = position.transform;
			objectToWarp.transform.position = target.position;
			if (setRotation) {
				objectToWarp.transform.rotation = target.rotation;
			}
		}



	}
}
