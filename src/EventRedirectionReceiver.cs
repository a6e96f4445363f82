/*
 * Collects callbacks for click, double-click, drag-start, drag-end and drag events, and forwards
 * each event to every one of them together with the sending EventRedirectorBase and a parameter
 * object. Subscribers register through the Add methods, and a sender invokes the matching On
 * method. When nothing is registered for an event, its On method does nothing.
 * AdditionalInputParameters travels with each event and carries the mouse button flags, a pinch
 * flag, the click position and an optional weakly held raycast hit.
 */
using UnityEngine;
using RootMotion.FinalIK;

namespace Util
{
    public class EventRedirectionReceiver : MonoBehaviour
    {
        public class AdditionalInputParameters
        {
            /// <summary>
            /// RaycastHit is a struct, so the reference holds it boxed as an object; the property
            /// below unboxes it again.
            /// </summary>
            public System.WeakReference m_RaycastHit = null;
            public RaycastHit RaycastHit
            {
                get
                {
                    // Falls back to a default RaycastHit when no reference is set or its target is
                    // gone, so a default hit is how callers see "no hit".
                    if (m_RaycastHit != null && m_RaycastHit.IsAlive && m_RaycastHit.Target != null)
                    {
                        return (RaycastHit)m_RaycastHit.Target;
                    }
                    else
                    {
                        return new RaycastHit();
                    }
                }
            }
            public bool m_LeftMouseButtonPressed = false;
            public bool m_RightMouseButtonPressed = false;
            public bool m_MiddleMouseButtonPressed = false;

            //For multitouch handling
            public bool m_IsPinch = false;

            /// <summary>
            /// EventRedirectorBase.FillAdditionalInputParams fills this; by default it is the mouse
            /// position in screen pixels.
            /// </summary>
            public Vector2 m_ClickPosition;
        }

        /// <summary>
        /// Every event signature starts with the sending redirector and ends with the shared
        /// parameters; only the drag signature adds a movement delta.
        /// </summary>
        public delegate void OnClickCallback(EventRedirectorBase sender, AdditionalInputParameters additionalParams);
        protected OnClickCallback m_OnClickCallbacks;

        public delegate void OnDoubleClickCallback(EventRedirectorBase sender, AdditionalInputParameters additionalParams);
        protected OnDoubleClickCallback m_OnDoubleClickCallbacks;

        public delegate void OnDragStartCallback(EventRedirectorBase sender, AdditionalInputParameters additionalParams);
        protected OnDragStartCallback m_OnDragStartCallbacks;

        public delegate void OnDragEndCallback(EventRedirectorBase sender, AdditionalInputParameters additionalParams);
        protected OnDragEndCallback m_OnDragEndCallbacks;

        public delegate void OnDragCallback(EventRedirectorBase sender, Vector2 delta, AdditionalInputParameters additionalParams);
        protected OnDragCallback m_OnDragCallbacks;

        public void AddOnClickCallback(OnClickCallback callback)
        {
            // Removing before adding means a second Add of the same delegate still leaves it
            // registered once, so it fires once per event; it also moves to the end of the
            // invocation order.
            m_OnClickCallbacks -= callback;
            m_OnClickCallbacks += callback;
        }

        public void AddOnDoubleClickCallback(OnDoubleClickCallback callback)
        {
            m_OnDoubleClickCallbacks -= callback;
            m_OnDoubleClickCallbacks += callback;
        }

        public void AddOnDragStartCallback(OnDragStartCallback callback)
        {
            m_OnDragStartCallbacks -= callback;
            m_OnDragStartCallbacks += callback;
        }

        public void AddOnDragEndCallback(OnDragEndCallback callback)
        {
            m_OnDragEndCallbacks -= callback;
            m_OnDragEndCallbacks += callback;
        }

        public void AddOnDragCallback(OnDragCallback callback)
        {
            m_OnDragCallbacks -= callback;
            m_OnDragCallbacks += callback;
        }

        /// <summary>
        /// Runs the registered click callbacks in registration order; the null check covers the
        /// case where nobody has subscribed.
        /// </summary>
        public void OnClick(EventRedirectorBase sender, AdditionalInputParameters additionalParams)
        {
            if (m_OnClickCallbacks != null)
            {
                m_OnClickCallbacks(sender, additionalParams);
            }
        }

        public void OnDoubleClick(EventRedirectorBase sender, AdditionalInputParameters additionalParams)
        {
            if (m_OnDoubleClickCallbacks != null)
            {
                m_OnDoubleClickCallbacks(sender, additionalParams);
            }
        }

        public void OnDragStart(EventRedirectorBase sender, AdditionalInputParameters additionalParams)
        {
            if (m_OnDragStartCallbacks != null)
            {
                m_OnDragStartCallbacks(sender, additionalParams);
            }
        }

        public void OnDragEnd(EventRedirectorBase sender, AdditionalInputParameters additionalParams)
        {
            if (m_OnDragEndCallbacks != null)
            {
                m_OnDragEndCallbacks(sender, additionalParams);
            }
        }

        /// <summary>
        /// The delta is passed through unchanged; its units depend on the sender that computes it.
        /// </summary>
        public void OnDrag(EventRedirectorBase sender, Vector2 delta, AdditionalInputParameters additionalParams)
        {
            if (m_OnDragCallbacks != null)
            {
                m_OnDragCallbacks(sender, delta, additionalParams);
            }
        }
    }
}
