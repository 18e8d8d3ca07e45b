using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// Opens the Egg Run scene: fades in and prepares the run. A restart fades out and loads the
    /// scene again.
    /// </summary>
    public class EggRunInitializer : MonoBehaviour
    {
        [SerializeField]
        private FadeInController fadeController;

        private void Start()
        {
            fadeController.WhiteFadeOut();
            GameController.Instance.PrepareGame();
        }

        public void RestartGame()
        {
            fadeController.WhiteFadeIn(ReloadLevel);
        }

        private void ReloadLevel()
        {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }
}
