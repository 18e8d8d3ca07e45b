/*
 * Static wrapper over a separate Java entry point. The static constructor fetches a singleton Java
 * object only on Android. Init and ShowWall return early on other platforms and forward their
 * calls to that object otherwise.
 */
using UnityEngine;

public class Bee7Plugin
{
    private readonly static AndroidJavaObject _plugin;

    static Bee7Plugin()
        {
            if (Application.platform != RuntimePlatform.Android) return;

            using (var unityPlayerClass = new AndroidJavaClass("com.bee7unity.MainClass"))
            {
                _plugin = unityPlayerClass.CallStatic<AndroidJavaObject>("instance");
            }
        }

        /// <summary>
        /// The params array is passed through as the Java method's argument list; a missing Java
        /// object makes every call a no-op.
        /// </summary>
        private static void Bee7Call(string methodName, params object[] args)
        {
            if (_plugin != null)
            {
                _plugin.Call(methodName, args);
            }
        }
    

    public static void Init(string appKey, string vendorKey)
    {
        if (Application.platform != RuntimePlatform.Android) return;

        Bee7Call("Init",appKey,vendorKey);
    }


    public static void ShowWall()
    {
        if (Application.platform != RuntimePlatform.Android) return;
        
        Bee7Call("showGameWall");
    }

}
