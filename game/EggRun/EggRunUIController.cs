using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// The Egg Run's mini-game screen: its buttons start, pause and restart the run.
    /// </summary>
    public class EggRunUIController : AMiniGameConnector
    {
        /// <summary>
        /// The screen's controls; off until the run is prepared.
        /// </summary>
        [SerializeField]
        private GameObject gui;

        public void GuiEnabled(bool isEnabled)
        {
            gui.SetActive(isEnabled);
        }

        public void ShowUI(bool show)
        {
            ShowHud(show);
        }

        protected override void OnStarted()
        {
            GameController.Instance.StartGame();
        }

        protected override void OnPaused(bool isPause)
        {
            GameController.Instance.SetPauseState(isPause);
        }

        protected override void OnRestarted()
        {
            GameController.Instance.RestartGame();
        }
    }
}
