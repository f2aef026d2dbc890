using UnityEngine;

namespace Fillwords.Utils
{
    /// <summary>
    /// A MonoBehaviour with one instance: the scene's object of type T, active or not; where the
    /// scene has none, a new GameObject named after T carries a new T.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>(true);
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }
    }
}
