/*
 * The last UIBlocker to awake becomes the static target of SetState, which toggles its obj. With
 * none awake, SetState does nothing.
 */
using UnityEngine;

public class UIBlocker : MonoBehaviour
{
    private static UIBlocker Instance { get; set; }

    [SerializeField]
    GameObject obj;
    
    void Awake()
    {
        Instance = this;
    }

    public static void SetState(bool state)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.obj.SetActive(state);
    }
}
