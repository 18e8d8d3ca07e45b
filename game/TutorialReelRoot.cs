using UnityEngine;

/// <summary>
/// The root of an ability's tutorial reel scene, loaded over the level while the reel plays
/// (its BallHitReplayManager plays the recorded shots). It gives the game camera the reel's
/// background; the game puts its own back and removes the reel when the replays are done.
/// </summary>
public class TutorialReelRoot : MonoBehaviour
{
    private static TutorialReelRoot instance;

    [SerializeField]
    private Color backgroundColor = Color.black;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GameScript.Instance.GameCamera.camera.backgroundColor = backgroundColor;
    }

    public static void Destroy()
    {
        if (instance != null)
            Destroy(instance.gameObject);
        instance = null;
    }
}
