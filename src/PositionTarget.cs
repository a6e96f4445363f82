/*
 * An empty marker component that PositionTargetSet collects from its children.
 */
using UnityEngine;

namespace Util {
	public class PositionTarget : MonoBehaviour {
	}
}
