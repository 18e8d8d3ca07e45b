using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One ability of AbilitiesPanel2: it flies in and out with iTween, shows its count and an info
/// cloud, and reports taps on itself and on its info button (sent to it by its buttons as the
/// Click and InfoClick messages).
/// </summary>
internal class UIAbilityItem : MonoBehaviour
{
    [SerializeField]
    private EAbility ability;
    [SerializeField]
    private TextMesh countLabel;
    [SerializeField]
    private GameObject counter;
    [SerializeField]
    private ShowHideObject info;

    public EAbility Ability { get { return ability; } }

    public event Action OnMoveComplete;
    public event Action<EAbility> OnClick;
    public event Action<EAbility> OnClickInfo;

    /// <summary>
    /// Moves with the given iTween arguments; the counter shows while the item is out.
    /// </summary>
    public void Move(Hashtable hash, bool show)
    {
        ShowCounter(show);
        iTween.Stop(gameObject);
        hash["oncomplete"] = "MoveComplete";
        hash["oncompletetarget"] = gameObject;
        iTween.MoveTo(gameObject, hash);
    }

    void MoveComplete()
    {
        if (OnMoveComplete != null)
            OnMoveComplete();
    }

    public void ShowInfo(bool show)
    {
        info.Show(show, false);
    }

    public void SetCount(int value)
    {
        countLabel.text = value.ToString(CultureInfo.InvariantCulture);
    }

    public void ShowCounter(bool show)
    {
        counter.SetActive(show);
    }

    void Click()
    {
        if (OnClick != null)
            OnClick(ability);
    }

    void InfoClick()
    {
        if (OnClickInfo != null)
            OnClickInfo(ability);
    }
}
