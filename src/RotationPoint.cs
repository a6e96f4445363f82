using UnityEngine;

namespace Util {
	/// <summary>
	/// Marker drawn in the editor as a magenta wire sphere of radius 0.25.
	/// </summary>
	public class RotationPoint : MonoBehaviour {

		void OnDrawGizmos()
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position, .25f);
		}

	}
}
