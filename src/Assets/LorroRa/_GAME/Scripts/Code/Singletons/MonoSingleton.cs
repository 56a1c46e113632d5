/*
 * Keeps the first awakened instance of each subclass in Instance, destroys the GameObjects of
 * later duplicates, and keeps the object alive across scene loads.
 */
using UnityEngine;

namespace LorroRa
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        public static T Instance;
    
        protected virtual void Awake()
        {
            if (Instance == null)
                Instance = this as T;
            else if (Instance != this)
                Destroy(gameObject);

            DontDestroyOnLoad(gameObject);
        }
    }
}
