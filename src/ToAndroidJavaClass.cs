/*
 * Calls named methods on the current Unity Android activity through a lazily created singleton,
 * caching the UnityPlayer class after the first call.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ToAndroidJavaClass
{
    private static ToAndroidJavaClass m_Instance;
    private AndroidJavaClass m_AndroidJavaClass;

    public static ToAndroidJavaClass Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ToAndroidJavaClass();
            }

            return m_Instance;
        }
    }


    public void CallJavaFunction(string funcName, params object[] parms)
    {
        if (m_AndroidJavaClass == null)
        {
            m_AndroidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        // The activity is fetched on every call rather than cached, so calls reach whichever
        // activity is current.
        AndroidJavaObject jo = m_AndroidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
            jo.Call(funcName, parms);
        }
    }
    public T CallJavaFunction<T>(string funcName, params object[] parms)
    {
        if (m_AndroidJavaClass == null)
        {
            m_AndroidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        AndroidJavaObject jo = m_AndroidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
            return jo.Call<T>(funcName, parms);
        }

        // With no current activity, the generic form returns default(T), such as null or 0, and
        // the void form does nothing.
        return default(T);
    }
}
