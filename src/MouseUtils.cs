/*
 * Polling mouse listeners: each MouseUtil subclass expects execute() to be called every frame. It
 * reads the left mouse button through Input and raycasts from the main camera through the cursor
 * to decide whether to invoke its Action. The subclasses differ in the press, release or hold
 * pattern they wait for, and in whether they match the hit object by instance or by name. All
 * timing state lives in fields of the listener instance, so every call to execute() advances it.
 */
using System;
using UnityEngine;
/*
 * This script is for handling MouseClicks, only in PC because of MouseInput.
 */

namespace Util
{
    public abstract class MouseUtil
    {
        protected RaycastHit[] hits;
        protected float lastClickTime = 0;
        /// <summary>
        /// Greatest gap, in seconds, between two execute() calls that DoubleClickListener treats as
        /// a double click.
        /// </summary>
        protected float doubleClickGab = 1;

        /// <summary>
        /// Holds the measured press-to-release time, or the accumulated hold time in
        /// OnHoldListener; a value of 100 means no short click is pending.
        /// </summary>
        protected float deltaTime = -1;
        protected float mouseDownTime = 0;

        public abstract void execute();
        public abstract void execute(RaycastHit[] hits);

        public MouseUtil()
        {
        }

        public RaycastHit[] getRaycasterHits()
        {
            // RaycastAll returns every collider along the ray, so a target hidden behind another
            // object still counts as hit.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            return Physics.RaycastAll(ray);
        }

    }

    public class DoubleClickListener : MouseUtil
    {
        private Action action;

        public DoubleClickListener(Action action)
        {
            this.action = action;
        }

        public override void execute()
        {
            // This method does no input check, so the caller decides what counts as a click. For
            // example, calls at 3.2 s and 3.9 s are 0.7 s apart, which is under 1, so the action
            // fires.
            if (Mathf.Abs(lastClickTime - Time.time) < doubleClickGab)
                action.Invoke();
            // The time is recorded on every call, so a third quick call fires again, measured
            // against the second.
            lastClickTime = Time.time;

        }

        public override void execute(RaycastHit[] hits)
        {
        }
    }

    public class OnClickedListener : MouseUtil
    {
        private GameObject target;
        private Action action;
        public OnClickedListener(GameObject target, Action action)
        {
            this.target = target;
            this.action = action;
            // Starting at 100 keeps the check in execute() false until a real release measures a
            // short press.
            deltaTime = 100;
        }

        public override void execute()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseDownTime = Time.time;
            }
            if (Input.GetMouseButtonUp(0))
            {
                deltaTime = Math.Abs(Time.time - mouseDownTime);
            }
            // Fires on the release frame when the press lasted under a second; for example, down
            // at 5.0 s and up at 5.4 s gives 0.4. Resetting to 100 afterwards means each release
            // is handled only once.
            if (deltaTime < 1)
            {
                RaycastHit[] hits = getRaycasterHits();
                foreach (RaycastHit h in hits)
                {
                    // Comparing instance IDs matches only the exact target GameObject, and the
                    // action runs once for each matching hit.
                    if (h.transform.gameObject.GetInstanceID() == target.transform.gameObject.GetInstanceID())
                        action.Invoke();
                }
                deltaTime = 100;
                mouseDownTime = 0;
            }
        }

        public override void execute(RaycastHit[] hits)
        {
            // The passed array is replaced by a fresh raycast; apart from that, this works like
            // execute() but logs the pending value on frames with no short click.
            hits = getRaycasterHits();
            if (Input.GetMouseButtonDown(0))
            {
                mouseDownTime = Time.time;
            }
            if (Input.GetMouseButtonUp(0))
            {
                deltaTime = Math.Abs(Time.time - mouseDownTime);
            }
            if (deltaTime < 1)
            {
                foreach (RaycastHit h in hits)
                {
                    if (h.transform.gameObject.GetInstanceID() == target.transform.gameObject.GetInstanceID())
                        action.Invoke();
                }
                deltaTime = 100;
                mouseDownTime = 0;
            }
            else
                Debug.Log("Nope " + deltaTime);
        }
    }

    public class OnHoldListener : MouseUtil
    {
        private GameObject target;
        private Action action;
        private bool once;
        private bool trigger = true;
        private bool hold = false;

        public OnHoldListener(GameObject target, Action action, bool once)
        {
            this.target = target;
            this.action = action;
            this.once = once;
            deltaTime = 0.0f;
        }

        public override void execute()
        {
            // When trigger is false, a once-only listener has already fired during the current
            // press.
            if (trigger)
            {
                if (!hold)
                {
                    // A hold starts only if the press begins over the target; pressing elsewhere
                    // and then moving onto the target does not count.
                    if (Input.GetMouseButtonDown(0))
                    {
                        RaycastHit[] hits = getRaycasterHits();
                        foreach (RaycastHit h in hits)
                        {
                            if (h.transform.gameObject.GetInstanceID() == target.transform.gameObject.GetInstanceID())
                                hold = true;
                        }
                    }
                }
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        // Time builds up while the button stays down, even if the cursor leaves
                        // the target.
                        deltaTime += Time.deltaTime;
                    }
                    // At 60 fps, holding for about 121 frames passes 2 s. When once is false, the
                    // count restarts at 0, so the action repeats about every two seconds.
                    if (deltaTime > 2.0f)
                    {
                        action.Invoke();
                        if (once) trigger = false;
                        deltaTime = 0;
                    }
                }
            }
            // This is checked on every call: releasing the button clears all hold state, so the
            // next press must start on the target again.
            if(Input.GetMouseButton(0) == false)
            {
                trigger = true;
                deltaTime = 0;
                hold = false;
            }
        }

        public override void execute(RaycastHit[] hits)
        {
        }
    }

    public class OnReleaseListener : MouseUtil
    {
        private GameObject target;
        private Action action;
        public OnReleaseListener(GameObject target, Action action)
        {
            this.target = target;
            this.action = action;
        }


        public override void execute()
        {
            // Fires when the button is released over the target, wherever the press began.
            if (Input.GetMouseButtonUp(0))
            {
                RaycastHit[] hits = getRaycasterHits();
                foreach (RaycastHit h in hits)
                {
                    if (h.transform.gameObject.GetInstanceID() == target.transform.gameObject.GetInstanceID())
                        action.Invoke();
                }
            }
        }

        public override void execute(RaycastHit[] hits)
        {
        }
    }

    public class OnAreaClickListener : MouseUtil
    {
        private GameObject target;
        private Action action;
        private String areaName;
        public OnAreaClickListener(GameObject target, String areaName, Action action)
        {
            this.target = target;
            this.action = action;
            this.areaName = areaName;
            // Same sentinel as in OnClickedListener: no completed short click is pending.
            deltaTime = 100;
        }

        public override void execute()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseDownTime = Time.time;
            }
            if (Input.GetMouseButtonUp(0))
            {
                deltaTime = Math.Abs(Time.time - mouseDownTime);
            }
            if (deltaTime < 1)
            {
                RaycastHit[] hits = getRaycasterHits();
                foreach (RaycastHit h in hits)
                {
                    // Matches by name, so any hit object whose transform has this name triggers
                    // the action.
                    if (h.transform.name == areaName)
                        action.Invoke();
                }
                deltaTime = 100;
                mouseDownTime = 0;
            }
        }

        public override void execute(RaycastHit[] hits)
        {
        }
    }
}
