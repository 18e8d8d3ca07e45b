/*
 * Bridges C# to a Java game-wall bridge object through a single persistent MonoBehaviour. Outgoing
 * calls pass through Bee7BridgeCall, which does nothing when the bridge object was not obtained,
 * as happens off Android. Incoming notifications arrive as strings on the public on* methods.
 * These turn the exact text "true" into a bool, cache the availability flag, and forward the
 * result to the one registered listener. Notifications received before a listener is set are
 * dropped, except that availability is still cached for isGameWallEnabled.
 */
using System;
using UnityEngine;

namespace Bee7
{
public class Bee7GameWallPlugin : MonoBehaviour
{
    public interface IEventListener
        {
            void onBee7GameWallAvailable(bool available);
            void onBee7Reward(string reward);
            void onBee7GameWallVisible(bool visible);
        }

    private IEventListener eventListener;

    private static Bee7GameWallPlugin instance;

    private readonly AndroidJavaObject bee7BridgeObject;

    private bool gameWallEnabled;

    /// <summary>
    /// Runs when AddComponent creates the component; off Android the bridge stays null, so every
    /// later bridge call is a no-op.
    /// </summary>
    private Bee7GameWallPlugin()
        {
            if (Application.platform != RuntimePlatform.Android) return;

            using (var unityPlayerClass = new AndroidJavaClass("com.bee7.gamewall.unity.Bee7GameWallUnityBridge"))
            {
                bee7BridgeObject = unityPlayerClass.CallStatic<AndroidJavaObject>("getInstance");
            }
        }


     public void SetEventListener(IEventListener listener)
        {
            // Null is ignored, so passing null cannot clear a listener once one has been set.
            if (listener != null) this.eventListener = listener;

        }

    public static Bee7GameWallPlugin SharedInstance
        {
            get
            {
                if (instance == null)
                {
                    // The first access creates the GameObject and keeps it across scene loads;
                    // later accesses return the same component.
                    instance = new GameObject("Bee7GameWallPlugin").AddComponent<Bee7GameWallPlugin>();
                     DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

     private void Bee7BridgeCall(String methodName, params object[] args)
        {
            if (bee7BridgeObject != null)
            {
                bee7BridgeObject.Call(methodName, args);
            }
        }

     public void Initialize(string bee7ApiKey, string bee7VendorId, bool showRewards)
        {
            Bee7BridgeCall("init", bee7ApiKey, bee7VendorId, showRewards);
        }

     public bool isGameWallEnabled()
        {
            return gameWallEnabled;
        }

     public void onAvailableChange(string message)
        {

            // String.Equals compares ordinally and is case-sensitive, so "True", null or any other
            // text sets the wall to disabled.
            if (String.Equals(message, "true"))
            {
                gameWallEnabled = true;
            }
            else
            {
                gameWallEnabled = false;
            }
            if (eventListener != null)
            {
                eventListener.onBee7GameWallAvailable(gameWallEnabled);
            }
        }

     public void onReward(string reward)
        {
            if (eventListener != null)
            {
                eventListener.onBee7Reward(reward);
            }
        }

     public void onVisibleChange(string message)
        {
            bool showWall = false;

            if (String.Equals(message, "true"))
            {
                showWall = true;
            }
            else
            {
                showWall = false;
            }
            if (eventListener != null)
            {
                eventListener.onBee7GameWallVisible(showWall);
            }

        }

     public void showGameWall()
        {
            Bee7BridgeCall("showGameWall");
        }

     public void onBackPressed()
        {
            Bee7BridgeCall("onBackPressed");
        }

     /// <summary>
     /// Only the return from a pause is forwarded as resume; going into a pause sends nothing to
     /// the bridge.
     /// </summary>
     void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {

                Bee7BridgeCall("resume");
            }
        }

}
}
