// Replacement for Stan's Assets' mobile plugin (SA.Common.Pattern.Singleton), written from the game's calls.
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>One MonoBehaviour of T, made on a new GameObject on first use and again once that object is destroyed.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }
    }
}
