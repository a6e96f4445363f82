/*
 * Drives a Final IK LookAtIK through a proxy transform that glides after the real target, which
 * smooths head turns in both position and weight. Each Update moves the proxy with SmoothDamp and
 * applies a smoothstepped weight. It then steps the end timer and ramps the weight factor up or
 * down over m_LookAtSmoothingSeconds. A new target stretches the glide time in proportion to the
 * angle the head must turn. Awake must run before any Start call, because it creates the proxy and
 * caches the head bone that the angle calculation uses.
 */
using UnityEngine;
using RootMotion.FinalIK;

namespace Util
{
    //IK LookAt behaviour is timed.
    public class LookAtUsingFinalIK : MonoBehaviour
    {
        /// <summary>
        /// The real target that the proxy chases; while this is null the proxy stays where it is.
        /// </summary>
        protected Transform m_NextPositionTarget = null;

        [SerializeField]
        protected bool m_EnableLookAt = false;
        /// <summary>
        /// When Step reports true in Update, the look-at is disabled; StartTimedLookAt sets the
        /// duration and resets the timer.
        /// </summary>
        [SerializeField]
        protected CountDownTimer m_EndLookAtTimer = new CountDownTimer(0f, false);

        //0 means no smoothing, 1 - means good smoothing.
        [SerializeField]
        protected float m_LookAtSmoothingSeconds = 0.3f;
        //execute smoothing more during big rotations
        [SerializeField]
        protected float m_SmoothTimeScalePerDegree = 1.0f / 90.0f;

        /// <summary>
        /// Smoothing time passed to SmoothDamp; it is recomputed only when the target changes.
        /// </summary>
        protected float m_TimeForTargetChange = 0.3f;

        /// <summary>
        /// Velocity state that SmoothDamp reads and updates from frame to frame; it must persist
        /// between calls.
        /// </summary>
        protected Vector3 m_CurrentVelocityForPosInterpolation = Vector3.zero;

        /// <summary>
        /// Linear ramp kept in 0..1; Update passes it through SmoothStep before using it as the IK
        /// weight.
        /// </summary>
        [SerializeField]
        protected float m_WeightTFactor;

        protected Transform m_LookAtPositionTarget;
        protected LookAtIK m_LookAtIk;

        protected Transform m_HeadBone = null;

        protected void Awake()
        {
            m_LookAtIk = GetComponent<LookAtIK>();

            // The solver is aimed at this proxy instead of the real target, so switching targets
            // moves the gaze smoothly rather than snapping.
            GameObject targetTmpObj = new GameObject("SmoothLookAtTarget");
            m_LookAtPositionTarget = targetTmpObj.transform;
            m_LookAtPositionTarget.parent = transform.parent;

            m_NextPositionTarget = null;

            //Head Position is first of orientation bones, when head bone is chosen on FullBody LookAt
            m_HeadBone = m_LookAtIk.solver.head.transform;
        }

        protected void Update()
        {
            SmoothlyMoveLookAtPositionToNextTarget();

            // SmoothStep eases the ramp at both ends: for example, a factor of 0.25 gives a weight
            // of about 0.156, while 0.5 stays 0.5.
            float weightFactor = Mathf.SmoothStep(0, 1, m_WeightTFactor);
            m_LookAtIk.solver.IKPositionWeight = weightFactor;
            m_LookAtIk.solver.target = m_LookAtPositionTarget;

            // The weight set above uses the factor from before this frame's ramp step, so the
            // fade-out only shows up in the weight on the next frame.
            if (m_EndLookAtTimer.Step())
            {
                m_EnableLookAt = false;
            }

            UpdateWeightTFactor();
        }

        public void StartTimedLookAt(Transform target, float secondsToLookAtTarget)
        {
            m_EndLookAtTimer.Duration = secondsToLookAtTarget;
            m_EndLookAtTimer.Reset();

            StartLookAt(target);
        }

        public void StartLookAt(Transform target)
        {
            // A null target behaves like EndLookAt, so the weight fades out and the proxy stops
            // moving.
            if (target == null)
            {
                EndLookAt();
                return;
            }

            // Same target: smoothing time and velocity are left unchanged, but a look-at that
            // timed out is enabled again.
            if (m_NextPositionTarget == target)
            {
                m_EnableLookAt = true;
                return;
            }

            // This must be assigned before SetSmoothTimeForTargetChange, which reads the new
            // target's position.
            m_NextPositionTarget = target;

            SetSmoothTimeForTargetChange();
            
            m_EnableLookAt = true;
        }

        public void EndLookAt()
        {
            m_EnableLookAt = false;
            m_NextPositionTarget = null;
        }

        protected void SetSmoothTimeForTargetChange()
        {
            Vector3 pos = m_LookAtPositionTarget.position;
            Vector3 posNext = m_NextPositionTarget.position;
            Vector3 head = m_HeadBone.position;

            // With the defaults (0.3 s, 1/90 per degree), a 45 degree turn gives max(1, 0.5) = 1,
            // so 0.3 s; a 180 degree turn gives 2, so 0.6 s. Turns under 90 degrees never shorten
            // the time below the base value.
            float angle = Vector3.Angle(pos - head, posNext - head);
            float angleFactor = Mathf.Max(1.0f, angle * m_SmoothTimeScalePerDegree);
            m_TimeForTargetChange = m_LookAtSmoothingSeconds * angleFactor;
        }

        protected void SmoothlyMoveLookAtPositionToNextTarget()
        {
            if (m_NextPositionTarget == null)
            {
                return;
            }

            Vector3 pos = m_LookAtPositionTarget.position;
            Vector3 posNext = m_NextPositionTarget.position;

            // SmoothDamp takes about m_TimeForTargetChange seconds to reach the target, and it
            // keeps following if the target moves.
            m_LookAtPositionTarget.position = Vector3.SmoothDamp(pos, posNext, ref m_CurrentVelocityForPosInterpolation, m_TimeForTargetChange);
        }

        protected void UpdateWeightTFactor()
        {
            // With 0.3 s of smoothing at 60 fps, each frame adds or removes about 0.056, so a full
            // fade takes roughly 18 frames.
            float weight = Time.deltaTime / m_LookAtSmoothingSeconds;

            if (m_EnableLookAt)
            {
                m_WeightTFactor += weight;
            }
            else
            {
                m_WeightTFactor -= weight;
            }

            m_WeightTFactor = Mathf.Clamp01(m_WeightTFactor);
        }
    }
}
