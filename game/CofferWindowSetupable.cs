/*
 * Fills and runs the chest window. SetUp subscribes to the OK and Cancel buttons and hides the key
 * and chest pictures instantly. OK spends one key of the chest's rank, if any is held, and starts
 * the coroutine. It shows the opening pictures, hides both buttons, waits half a second, then
 * creates and gives the rewards rolled by GenerateReward and lays them out. After three more
 * seconds it closes the window and calls the open callback. Cancel hides the window without the
 * callback, and every exit unsubscribes the button handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class CofferWindowSetupable : WindowSetupable
{
    [SerializeField]
    private TextMesh title;
    [SerializeField]
    private Vector3 rewardElementOffset = new Vector3(0f, 2f, 0f);

    [SerializeField]
    private ButtonEvent buttonOk;
    [SerializeField]
    private ButtonEvent buttonCancel;
    [SerializeField]
    private ShowHideObject cofferPicture;
    [SerializeField]
    private ShowHideObject keyOnButton;
    [SerializeField]
    private GameObject rewardElementPrefab;
    [SerializeField]
    private Transform rewardsRoot;
    [SerializeField]
    private List<RewardRandom> rewards;

    private System.Action OnOpen;

    private ERank cofferType;

    public void SetUp(WindowBase window, ERank cofferType, System.Action OnOpen)
    {
        SetUp(window);

        this.cofferType = cofferType;

        buttonOk.OnButtonClicked += new Action<ButtonEvent>(buttonOk_OnButtonClicked);
        this.OnOpen = OnOpen;

        buttonCancel.OnButtonClicked += new Action<ButtonEvent>(buttonCancel_OnButtonClicked);

        keyOnButton.Show(false, true);
        cofferPicture.Show(false, true);
    }

    void Unsub()
    {
        // Removing with a new delegate works because delegates with the same target and method
        // compare equal, and removing a handler that is not subscribed does nothing.
        buttonOk.OnButtonClicked -= new Action<ButtonEvent>(buttonOk_OnButtonClicked);
        buttonCancel.OnButtonClicked -= new Action<ButtonEvent>(buttonCancel_OnButtonClicked);
    }

    void buttonCancel_OnButtonClicked(ButtonEvent obj)
    {
        this.window.Hide();
        Unsub();
    }

    private void buttonOk_OnButtonClicked(ButtonEvent obj)
    {
        // With no key of this rank, OK does nothing and the window stays open.
        if (Persistence.GetKeysCount(cofferType) > 0)
        {
            Persistence.AddKey(cofferType, -1);
            StartCoroutine(OpenAnimationCoroutine());
        }
    }

    void CloseWindow()
    {
        if (OnOpen != null)
            OnOpen();
        window.Hide();
        Unsub();
    }
    IEnumerator OpenAnimationCoroutine()
    {
        keyOnButton.Show(true, false);
        cofferPicture.Show(true, false);

        buttonOk.gameObject.SetActive(false);
        buttonCancel.gameObject.SetActive(false);

        // Waits in real seconds, so the animation runs even when game time is scaled.
        yield return StartCoroutine(WaitFor.RealSeconds(0.5f));

        // GenerateReward returns null when no entry matches this rank, and this loop is then skipped.
        var rewards = GenerateReward(cofferType);
        if (rewards != null)
        foreach(var rew in rewards)
        {
            InstantiateElement(rew);
            rew.Give();
        }
        PositionElements();

        yield return StartCoroutine(WaitFor.RealSeconds(3f));
        CloseWindow();
    }

    void PositionElements()
    {
        var count = rewardsRoot.childCount;
        // Centres the row on the root: with 3 children and an offset of (0,2,0), the start is
        // (0,-2,0), so the children sit at -2, 0 and 2.
        Vector3 correctionOffset = -rewardElementOffset * (float)(count - 1) * 0.5f;

        for (int i = 0; i < count; ++i)
        {
            var child = rewardsRoot.GetChild(i);
            child.transform.localPosition = correctionOffset + rewardElementOffset * (float)i;
            child.transform.localRotation = Quaternion.identity;
        }
    }

    private void InstantiateElement(Reward reward)
    {       
        GameObject go = Instantiate(rewardElementPrefab) as GameObject;
        go.transform.parent = rewardsRoot;
        RewardElement element = go.GetComponent<RewardElement>();
        element.HideInstant();
        element.Show(true, false);
        element.Set(reward);
    }

    void OnDestroy()
    {
        Unsub();
    }

    /// <summary>
    /// Uses the first entry whose rank matches. Coin and ability entries are always added, even
    /// when their rolled count is 0.
    /// </summary>
    public List<Reward> GenerateReward(ERank chestRank)
    {
        var results = new List<Reward>();

        RewardRandom reward = null;
        foreach (var g in rewards)
            if (g.chestRank == chestRank)
            {
                reward = g;
                break;
            }
        
        if (reward == null)
        {
            Debug.Log("Reward info not found for " + chestRank);
            return null;
        }

        // Integer Random.Range excludes its upper bound, so the +1 makes coinsMax reachable:
        // 10..20 yields 10 to 20.
        int total = UnityEngine.Random.Range(reward.coinsMin, reward.coinsMax + 1);
        results.Add(Reward.Coins(total));

        int totalAbilities = UnityEngine.Random.Range(reward.abilitiesMin, reward.abilitiesMax + 1);
        results.Add(Reward.Ability(totalAbilities));

        // The float range includes 1, so a chance of 1 always adds the item.
        if (UnityEngine.Random.Range(0f, 1f) <= reward.collectionItemChance)
        {
            results.Add(Reward.CollectionItem());
        }

        return results;
    }
}
