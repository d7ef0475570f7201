// Stand-in for Android Native's SA.Common.Pattern.Singleton: a lazily created DontDestroyOnLoad component.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (!HasInstance)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { Object o = instance; return o != null; }
        }
    }
}
