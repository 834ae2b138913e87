using UnityEngine;

namespace Scripts.Utilities
{
    /// <summary>
    /// Gives a scene component a static Instance: the one found in the scene, cached until destroyed.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
