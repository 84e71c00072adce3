/*
 * Gives each subclass a single lazily resolved component through Ref. An existing instance
 * anywhere in the scene is reused; otherwise a new object named after the type is created under a
 * "System" root kept across scene loads. Ref does not call Init. On quit, Clear runs and the
 * cached reference is dropped.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T> 
{
    private static T m_rInstance;

    public static T Ref
    {
        get
        {
            if (m_rInstance == null)
            {
                GameObject rSystem = GameObject.Find("System");

                if (rSystem == null)
                {
                    rSystem = new GameObject("System");
                    DontDestroyOnLoad(rSystem);
                }

                m_rInstance = FindObjectOfType(typeof(T)) as T;
                if (m_rInstance == null)
                {
                    m_rInstance = new GameObject(typeof(T).ToString()).AddComponent(typeof(T)) as T;
                    m_rInstance.transform.parent = rSystem.transform;
                }
            }

            return m_rInstance;
        }
    }

    public virtual void Init() {}
    public virtual void Clear() {}

    private void OnApplicationQuit()
    {
        Clear();
        m_rInstance = null;
    }
}
