/*
 * Counts a coin display up from -1 toward collected once an action message arrives, one step per
 * 0.05 s of real time, refreshing the text and sending Reset to the coin object at each step.
 */
using UnityEngine;

public class UICollectCoins : MonoBehaviour
{
    public TextMesh textCount;
    public Transform coin;
    int collected;
    int current;
    float timeToNext;
    bool doUpdate = false;

    // Use this for initialization
    void Start()
    {
        collected = 0;
        current = -1;
        UpdateUI();
        coin.gameObject.SetActive(false);
    }

    void OnAction(ActionType a)
    {
        coin.gameObject.SetActive(true);
        doUpdate = true;
    }

    void Update()
    {
        if (!doUpdate) return;

        if (current >= collected) return;

        if (timeToNext > 0)
        {
            timeToNext -= TimeManager.Instance.DeltaRealTime;
            return;
        }
        // timeToNext starts at 0, so the first step happens on the first frame after OnAction.
        current++;
        UpdateUI();
        timeToNext = 0.05f;
    }

    void UpdateUI()
    {
        textCount.text = current.ToString();
        coin.gameObject.SendMessage("Reset");
    }
}
