/*
 * Keeps the colliders on the listed objects disabled until a matching collider enters this
 * trigger, and disables them again when all matching ones have left. A count of matching objects
 * inside means only the first entry and the last exit toggle them.
 */
using UnityEngine;

namespace Util.util {
	class ColliderManager : MonoBehaviour {
		public GameObject[] collider;
		public LayerMask collisionLayer = 0;

		private int itemsInside = 0;

		public void Start() {
			foreach (GameObject g in collider) {
				Collider[] c = g.GetComponents<Collider> ();
				foreach (Collider cc in c) {
					cc.enabled = false;		
				}
			}
		}
	

		public void OnTriggerEnter(Collider other) {
			if (!other.enabled)
				return;
			
			// The bit for the other object's layer must be set in collisionLayer.
			if ((collisionLayer.value & (1 << other.gameObject.layer)) == 0) {
				return;
			}
			Debug.Log ("entering collider trigger! " + other.ToString());
			itemsInside++;
			if (itemsInside > 1)
				return;
			
			foreach (GameObject g in collider) {
				Collider[] c = g.GetComponents<Collider> ();
				foreach (Collider cc in c) {
					cc.enabled = true;		
				}
			}
		}

		public void OnTriggerExit(Collider other) {
			if (!other.enabled)
				return;
			if ((collisionLayer.value & (1 << other.gameObject.layer)) == 0) {
				return;
			}
			itemsInside--;
			if (itemsInside > 0)
				return;

			foreach (GameObject g in collider) {
				Collider[] c = g.GetComponents<Collider> ();
				foreach (Collider cc in c) {
					cc.enabled = false;		
				}
			}
		}
	}
}
