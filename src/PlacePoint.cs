/*
 * An editor marker holding left and right views, an orientation and an optional counterpart view,
 * drawn as a red sphere.
 */
using UnityEngine;

namespace Util {
	public class PlacePoint : MonoBehaviour {
		public enum Orientation {
			LANDSCAPE,
			PORTRAIT
		}

		public GameObject leftView;
		public GameObject rightView;
		public Orientation orientation;
		public GameObject otherViewInOtherOrientation = null;

		void OnDrawGizmos()
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, .25f);
		}

	}
}
