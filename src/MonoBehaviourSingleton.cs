/*
 * Gives each component type T one shared instance, found or created lazily. The first access to
 * Instance searches the loaded scene for a T, and if none exists it creates a new GameObject with
 * a T attached.
 */
using UnityEngine;

namespace Util
{
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// The static field exists once per closed generic type, so each T caches its own instance.
        /// </summary>
        private static T m_Instance = default(T);

        public static T Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so the
                // next access searches again or creates a replacement.
                if (m_Instance == null)
                {
                    EnsureSingletonExists();
                }

                return m_Instance;
            }
        }
        
        private static void EnsureSingletonExists()
        {
            m_Instance = FindObjectOfType<T>();

            //If it doesnt exist create new empty GameObject and add component to it
            if (m_Instance == null)
            {
                GameObject SingleInstanceHolder = new GameObject("MultiSceneReferenceSingleton");
                m_Instance = SingleInstanceHolder.AddComponent<T>();
            }
        }
    }
}
