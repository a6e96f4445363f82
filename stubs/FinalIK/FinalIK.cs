// Stand-in for the FinalIK asset: its IK components hold the targets and weights that scripts
// set; it solves no IK.
using UnityEngine;

namespace RootMotion.FinalIK {
	public class SolverBone {
		public Transform transform;
	}

	public class LimbSolver {
		public Transform target;
		public SolverBone bone3 = new SolverBone();
		public float IKPositionWeight = 1f;
		public float IKRotationWeight = 1f;
	}

	public class LookAtSolver {
		public Transform target;
		public SolverBone head = new SolverBone();
		public float IKPositionWeight = 1f;
	}

	public class LimbIK : MonoBehaviour {
		public LimbSolver solver = new LimbSolver();
	}

	public class LookAtIK : MonoBehaviour {
		public LookAtSolver solver = new LookAtSolver();
	}

	public class GrounderIK : MonoBehaviour {
		public float weightLeft = 1f;
		public float weightRight = 1f;
	}
}
