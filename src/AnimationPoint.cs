/*
 * Marks this object's position in the editor's scene view with a small blue wire sphere.
 */
using UnityEngine;

namespace Util
{
    public class AnimationPoint : MonoBehaviour
    {
        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, 0.25f);
        }
    }
}
