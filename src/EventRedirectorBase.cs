/*
 * Base for components that send input events to an EventRedirectionReceiver. It holds that
 * receiver and one parameter object, which subclasses fill before each dispatch.
 */
using UnityEngine;

namespace Util
{
    public class EventRedirectorBase : MonoBehaviour
    {
        [SerializeField]
        protected EventRedirectionReceiver m_eventReceiver;
        public EventRedirectionReceiver EventReceiver { get{ return m_eventReceiver; } set{ m_eventReceiver = value; } }

        /// <summary>
        /// A single instance is reused for every event, so a receiver that keeps it will see the
        /// next event's values overwrite the current ones.
        /// </summary>
        protected EventRedirectionReceiver.AdditionalInputParameters m_AdditionalInputParams = new EventRedirectionReceiver.AdditionalInputParameters();

        protected virtual void Awake()
        {
            if (m_eventReceiver == null)
            {
                // Used only when nothing was assigned in the inspector; the search covers this
                // object and its parents, and the field stays null if none is found.
                m_eventReceiver = GetComponentInParent<EventRedirectionReceiver>();
            }
        }

        //Click position may be useful not to set only mouse, but also multiTouch position
        protected virtual void FillAdditionalInputParams()
        {
            m_AdditionalInputParams.m_ClickPosition = GetClickPosition();
        }

        /// <summary>
        /// Screen-space mouse position; subclasses can override this to report a touch position
        /// instead.
        /// </summary>
        protected virtual Vector2 GetClickPosition()
        {
            return Input.mousePosition;
        }
    }
}
