using UnityEngine;

/// <summary>
/// The badge of a bookmark: how many page items behind it have something new not yet seen (a skin
/// unlocked, a location or minigame opened). Hidden at zero.
/// </summary>
public class ReconditionsCounter : MonoBehaviour
{
    [SerializeField]
    private GameObject badge;
    [SerializeField]
    private TextMesh label;

    private int count;

    private void Awake()
    {
        Refresh();
    }

    public void IncreaseCount()
    {
        count++;
        Refresh();
    }

    public void Decrease()
    {
        if (count > 0)
        {
            count--;
        }
        Refresh();
    }

    private void Refresh()
    {
        if (badge != null)
        {
            badge.SetActive(count > 0);
        }
        if (label != null)
        {
            label.text = count.ToString();
        }
    }
}
