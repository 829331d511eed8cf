// Stand-in for the Android player's Java bridge: no Java side exists here, so calls are printed.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) => Console.WriteLine($"java: {methodName}({string.Join(", ", args.Select(a => a?.ToString()))})");
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        /// <summary>UnityPlayer's currentActivity is the one static field here.</summary>
        public T GetStatic<T>(string fieldName)
        {
            object activity = className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? new AndroidJavaObject() : null;
            return (T)activity;
        }
    }
}
