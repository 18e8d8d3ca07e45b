using System;
using UnityEngine;
using Prime31;

namespace Bee7
{
/// <summary>
/// Turns the listener callbacks into static events, so game code can subscribe without holding a
/// reference to the plugin.
/// </summary>
public class Bee7Manager : AbstractManager, Bee7GameWallPlugin.IEventListener
{
    
    #region Events

    /// <summary>
    /// Fires when a Bee7 reward is received. The listener gets the reward string
    /// </summary>
    public static event Action<string> giveRewardEvent;

    /// <summary>
    /// Fires when the isBee7Available status changes i.e. the Bee7 Wall state (enabled/disabled) has changed. The listener will get 1 parameter. The described condition that lead to the event
    /// </summary>
    public static event Action<bool> gameWallEnableChangedEvent;

    /// <summary>
    /// Fires when the Bee7 wall is shown or hide. The listener gets 1 parameter. The descibed action that lead to the event
    /// </summary>
    public static event Action<bool> gameWallVisibleChangedEvent;

    #endregion
    
    // Automatically creates a GameObject and attaches the class when accessed
    static Bee7Manager()
    {
        initialize(typeof(Bee7Manager));
    }
    
     /// <summary>
     /// Registering here replaces any earlier listener, including a Bee7Main.
     /// </summary>
     void Awake()
        {
            Bee7GameWallPlugin.SharedInstance.SetEventListener(this);
        }


         #region Bee7GameWallPlugin.IEventListener Members
        public void onBee7GameWallAvailable(bool available)
        {
            Debug.Log("Bee7 game-wall available: " + available);
            if (gameWallEnableChangedEvent != null)
            {
                gameWallEnableChangedEvent(available);
            }
        }

        public void onBee7Reward(string reward)
        {
            Debug.Log("Bee7 reward received: " + reward);
            if (giveRewardEvent != null)
            {
                // The reward goes through the Prime31 fire helper. The two bool events below are
                // called directly.
                giveRewardEvent.fire(reward);
            }
            
        }

        public void onBee7GameWallVisible(bool visible)
        {
            Debug.Log("Bee7 game-wall visible: " + visible);

            if (gameWallVisibleChangedEvent != null)
            {
                gameWallVisibleChangedEvent(visible);
            }
            
           
        }
        #endregion


}
}
