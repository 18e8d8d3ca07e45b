/*
 * Sample driver for the game wall. On Awake it keeps itself across scenes, registers as the
 * plugin's listener and initializes the plugin with fixed values. Each frame, Escape forwards a
 * back press. The GUI offers a button to open the wall only while the plugin reports it enabled,
 * and the listener callbacks only log.
 */
using System;
using UnityEngine;


namespace Bee7
{
public class Bee7Main : MonoBehaviour, Bee7GameWallPlugin.IEventListener
{
    private static String BEE7_API_KEY = "YOUR_BEE7_API_KEY";
        private static String BEE7_VENDOR_ID = "bee7";
        private static bool BEE7_SHOW_REWARDS = true;

        public Bee7GameWallPlugin Bee7GameWall
        {
            get; set;
        }

        // Use this for initialization
        private void Awake()
        {
            DontDestroyOnLoad(this);
            
            Bee7GameWall = Bee7GameWallPlugin.SharedInstance;
            // The listener is set before Initialize, so any notifications sent after
            // initialization can reach this object.
            Bee7GameWall.SetEventListener(this);
            Bee7GameWall.Initialize(BEE7_API_KEY, BEE7_VENDOR_ID, BEE7_SHOW_REWARDS);
        }

        // Update is called once per frame
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Bee7GameWall.onBackPressed();
            }
        }

        void OnGUI()
        {
            GUI.Box(new Rect(0, 0, 320, 350), "Bee7 Publisher Game - Wall");
            
            // The flag starts false and turns true only after an availability notification of
            // exactly "true", so the button stays hidden until then.
            if (Bee7GameWall.isGameWallEnabled()) 
            {
                if (GUI.Button(new Rect(10, 20, 300, 100), "Show app offers"))
                {
                    
                    Bee7GameWall.showGameWall();
                }
            }

        }

        public void onBee7GameWallAvailable(bool available)
        {
            Debug.Log("Bee7 game-wall available: " + available);
        }

        public void onBee7Reward(string reward)
        {
            Debug.Log("Bee7 reward received: " + reward);
        }

        public void onBee7GameWallVisible(bool visible)
        {
            Debug.Log("Bee7 game-wall visible: " + visible);
        }

}
}
