// Stand-in for Noodle's shared plug-in code (singleton base and the Noodle News cross-promotion service, no server here).
using UnityEngine;

namespace Noodle
{
    /// <summary>One instance per type, kept across scenes. Instance finds the one in the scene or makes one;
    /// a second copy destroys itself in Awake and reports IsValidSingleton false.</summary>
    public class NoodleSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        public bool IsValidSingleton { get; private set; }

        protected virtual void Awake()
        {
            if (instance != null && instance != this) { IsValidSingleton = false; Destroy(gameObject); return; }
            instance = this as T;
            IsValidSingleton = true;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>Noodle News: device kind, support id and the "more games" page. Not a TV device; no news server, so no support id.</summary>
    public class NoodleNewsManager : NoodleSingleton<NoodleNewsManager>
    {
        public bool IsTV() => false;

        /// <summary>The id the news server hands out; null as no server answers.</summary>
        public string GetSupportID() => null;

        public void ShowMoreGames() => Debug.Log("ShowMoreGames");
    }
}
