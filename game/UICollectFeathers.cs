/*
 * Clears the shots text on Start; its action message handler does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICollectFeathers : MonoBehaviour
{
    public List<UIVictoryFeather> feathers;
    public TextMesh numShotsText;
    // Use this for initialization
    void Start()
    {
        numShotsText.text = string.Empty;
    }

    void OnAction(ActionType a)
    {
    }
}
