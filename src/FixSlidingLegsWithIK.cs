using UnityEngine;
using RootMotion.FinalIK;

namespace Util
{
    /* Set foleder where animation limb gets used.
     * Place GrounderIK that should be updated by this class  into parents of attached object
     */

    internal class FixSlidingLegsWithIK : MonoBehaviour
    {
        /// <summary>
        /// At or above this animator weight the foot is locked to its saved pose. Lerp factor is (w
        /// - 0.9) / 0.1, so w = 0.95 gives 0.5.
        /// </summary>
        protected const float ENABLE_WEIGHT_THRESHOLD = 0.9f;

        protected Transform m_LeftLegIKEndBone;
        protected Transform m_RightLegIKEndBone;

        protected Transform m_LeftLegIKPositionTarget;
        protected Transform m_RightLegIKPositionTarget;
        protected Transform m_LeftLegIKPosRotTarget;
        protected Transform m_RightLegIKPosRotTarget;

        protected Vector3 m_LeftLegSavedPosition;
        protected Vector3 m_RightLegSavedPosition;
        protected Quaternion m_LeftLegSavedRotation;
        protected Quaternion m_RightLegSavedRotation;

        protected float m_LastLeftFootIKWeight = 0;
        protected float m_LastRightFootIKWeight = 0;

        [SerializeField]
        protected string m_LeftFootOnGroundAnimatorParamName = "leftFootSticky";
        [SerializeField]
        protected string m_RightFootOnGroundAnimatorParamName = "rightFootSticky";

        [SerializeField]
        protected LimbIK m_LeftLimbIK;
        [SerializeField]
        protected LimbIK m_RightLimbIK;
        protected GrounderIK m_GrounderIK;

        protected Animator m_animator;

        protected int ANIMATOR_LEFT_FOOT_STICKY_PARAM;
        protected int ANIMATOR_RIGHT_FOOT_STICKY_PARAM;

        // Use this for initialization
        void Awake()
        {
            // Hashed once so the per-frame GetFloat calls skip string lookups.
            ANIMATOR_LEFT_FOOT_STICKY_PARAM = Animator.StringToHash(m_LeftFootOnGroundAnimatorParamName);
            ANIMATOR_RIGHT_FOOT_STICKY_PARAM = Animator.StringToHash(m_RightFootOnGroundAnimatorParamName);

            //Create child targets and set IK targets to this targets
            m_LeftLegIKPositionTarget = CreateNewTargetTransform("LeftLimbTarget");
            m_RightLegIKPositionTarget = CreateNewTargetTransform("RightLimbTarget");

            //Child of position target already created by CreateNewTargetTransform
            m_LeftLegIKPosRotTarget = m_LeftLegIKPositionTarget.transform.GetChild(0);
            // GetChild(0) relies on CreateNewTargetTransform adding exactly one child.
            m_RightLegIKPosRotTarget = m_RightLegIKPositionTarget.transform.GetChild(0);

            //Setting to limbIKs
            m_LeftLimbIK.solver.target = m_LeftLegIKPosRotTarget;
            // The solver aims at the child, whose position and rotation are both written every
            // frame.
            m_RightLimbIK.solver.target = m_RightLegIKPosRotTarget;

            m_LeftLegIKEndBone = m_LeftLimbIK.solver.bone3.transform;
            // bone3 is the limb's end bone, and its pose is what gets pinned.
            m_RightLegIKEndBone = m_RightLimbIK.solver.bone3.transform;

            //Saving LegIK End bone current position and rotation
            m_LeftLegSavedPosition = m_LeftLegIKEndBone.position;
            // Seeded with the starting pose so the first frames already have a lock point.
            m_RightLegSavedPosition = m_RightLegIKEndBone.position;
            m_LeftLegSavedRotation = m_LeftLegIKEndBone.rotation;
            m_RightLegSavedRotation = m_RightLegIKEndBone.rotation;

            // Update uses both every frame, so both must exist on this object or a parent.
            m_GrounderIK = GetComponentInParent<GrounderIK>();
            m_animator = GetComponentInParent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            // Both legs must update before the grounder weights, which read the weights stored
            // here.
            PerformSlidingCorrections(ANIMATOR_LEFT_FOOT_STICKY_PARAM, 
                ref m_LastLeftFootIKWeight, ref m_LeftLegSavedPosition,
                ref m_LeftLegSavedRotation, ref m_LeftLegIKPosRotTarget,
                ref m_LeftLegIKEndBone, ref m_LeftLimbIK);

            PerformSlidingCorrections(ANIMATOR_RIGHT_FOOT_STICKY_PARAM,
                ref m_LastRightFootIKWeight, ref m_RightLegSavedPosition,
                ref m_RightLegSavedRotation, ref m_RightLegIKPosRotTarget,
                ref m_RightLegIKEndBone, ref m_RightLimbIK);

            // Limb IK and grounder share each foot. A fully sticky foot (1) gives grounder weight
            // 0, and 0.3 gives 0.7.
            m_GrounderIK.weightLeft = 1 - m_LastLeftFootIKWeight;
            m_GrounderIK.weightRight = 1 - m_LastRightFootIKWeight;
        }

        /* 
         * If weight crosses the threshold from down to up save current position and rotation and update Limb IK weight
         * If weight crosses the threshold from up to down update Limb IK weight.
         * Else just update IK Limb Weight.
         */
        private void PerformSlidingCorrections(int footWeightParameterID, ref float lastFootIKWeight, 
                                                ref Vector3 savedIKTargetPosition, ref Quaternion savedIKRotation,
                                                ref Transform legIKTarget, ref Transform endBone, ref LimbIK limbIK)
        {
            // Read from an animator parameter, expected in 0..1.
            float currentFootWeight = m_animator.GetFloat(footWeightParameterID);

            // Only an upward crossing captures the pose. While the weight stays at or above the
            // threshold the saved pose is kept, which pins the foot.
            bool transitionUpThreshold = lastFootIKWeight < ENABLE_WEIGHT_THRESHOLD && currentFootWeight >= ENABLE_WEIGHT_THRESHOLD;
            bool transitionDownThreshold = lastFootIKWeight >= ENABLE_WEIGHT_THRESHOLD && currentFootWeight < ENABLE_WEIGHT_THRESHOLD;

            //Save position on Y up threshold crossings
            if (transitionUpThreshold)
            {
                savedIKTargetPosition = endBone.position;
                savedIKRotation = endBone.rotation;
            }
            else if (transitionDownThreshold)
            {
                //unlock position on down threshold crossings -  allow IK weight go down, but target wont be overwritten
                //IK target will not be overwritten until next threshold transition
                //either until end bone (foot) has yet position (like slopes where foot is aligned to ground) and never under the ground
            }
            else if(currentFootWeight < ENABLE_WEIGHT_THRESHOLD)
            {
                //update saved position if foot didnt reach position we would like to have while End Bone is above the ground.
                savedIKTargetPosition = endBone.position;
                savedIKRotation = endBone.rotation;
            }

            // Solver weights follow the raw animator weight, not the remapped factor.
            limbIK.solver.IKPositionWeight = currentFootWeight;
            limbIK.solver.IKRotationWeight = currentFootWeight;

            //Also ending position and rotation movement is smoothly
            //Easier and better way would be use animator layer removing position and rotation manipulation by IK. 
            //But IK is only needed for sliding correction.

            Vector3 newSmoothedPosition = Vector3.Lerp(endBone.position, savedIKTargetPosition, (currentFootWeight - ENABLE_WEIGHT_THRESHOLD) / ( 1 - ENABLE_WEIGHT_THRESHOLD));
            // Below 0.9 the factor is negative, and Lerp/Slerp clamp it to 0, so the target equals
            // the bone pose. At weight 1 it is exactly the saved pose.
            Quaternion newInterpolatedRotation = Quaternion.Slerp(endBone.rotation, savedIKRotation, (currentFootWeight - ENABLE_WEIGHT_THRESHOLD) / (1 - ENABLE_WEIGHT_THRESHOLD));

            legIKTarget.position = newSmoothedPosition;
            legIKTarget.rotation = newInterpolatedRotation;

            // Kept for next frame's crossing test and for the grounder weights.
            lastFootIKWeight = currentFootWeight;
        }

        /// <summary>
        /// Builds an empty target with one "_Rotation" child and returns the parent.
        /// </summary>
        private Transform CreateNewTargetTransform(string name)
        {
            // Initialize empty target objects and transforms
            GameObject _tmpobj = new GameObject(name);

            Transform t = _tmpobj.transform;
            // Requires three ancestors above this object, otherwise the parent access throws.
            t.parent = transform.parent.parent.parent;

            //---Create the positions
            _tmpobj = new GameObject(name + "_Rotation");
            Transform trot = _tmpobj.transform;
            trot.parent = t;

            return t;
        }
    }
}
