/*
 * On Start, shows the intro comic if Persistence has not recorded it as played; the context menu
 * can reset that flag or show the intro by hand.
 */
using UnityEngine;

public class StartPageInitializer : MonoBehaviour
{
    [ContextMenu("Reset intro")]
    private void ResetIntro()
    {
        Persistence.SetComicsPlayed(EComics.Start, false);
    }

    void Start()
    {
        if (!Persistence.IsComicsPlayed(EComics.Start))
        {
            PlayFirstComics();
            return;
        }
    }

    [ContextMenu("Show intro")]
    private void PlayFirstComics()
    {
        ComicsController.ShowIntro();
    }

}
