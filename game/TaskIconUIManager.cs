/*
 * Builds the in-game task icons once the first frame ends. It adds a superfeather icon only if the
 * scene has a BonusPickup, and a collection-item icon only if it has a CollectionItem, then lays
 * out the icons through the VisualListController base. Afterwards, SetIcon marks those icons
 * collected or not for each mission, and the shot methods forward to shotsCounter when it is set.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

class TaskIconUIManager : VisualListController {
    
    List<Transform> icons;

    GameHUDCollectionItem superfeather;
    GameHUDCollectionItem collectionItem;
    GameHUDIcon keyIcon;
    GameHUDIcon cofferIcon;

    [SerializeField]
    GameObject shotsCountIconPrefab;
    [SerializeField]
    GameObject collectionItemIconPrefab;
    [SerializeField]
    GameObject superfeatherIconPrefab;
    GameShotsCounter shotsCounter;

    [SerializeField]
    private Texture hideCollectionItem;

    void Start(){
        StartCoroutine(CreateIcons());
    }


    System.Collections.IEnumerator CreateIcons()
    {
        // Runs the scene searches below only after the end of the first frame, once Start has run
        // for the objects already in the scene.
        yield return new WaitForEndOfFrame();

        bool createSuperfeather = FindObjectOfType(typeof(BonusPickup)) != null;

        if (createSuperfeather)
        {
            superfeather = AddFromPrefab(superfeatherIconPrefab).GetComponent<GameHUDCollectionItem>();
            superfeather.SetCollected(false);
            superfeather.Init();
        }

        var targetCollectionItem = FindObjectOfType<CollectionItem>();

        if (targetCollectionItem)
        {
            collectionItem = AddFromPrefab(collectionItemIconPrefab).GetComponent<GameHUDCollectionItem>();

            var tier = targetCollectionItem.tier;
            var index = targetCollectionItem.item;

            var unCollectedTexture = GameCollectionIcons.GetUnCollectedTexture(tier, index);
            // A hidden item shows the shared placeholder texture instead of its own uncollected
            // art until it is collected.
            if (targetCollectionItem.isHide)
            {
                unCollectedTexture = hideCollectionItem;
            }

            var collectedTexture = GameCollectionIcons.GetCollectedTexture(tier, index);
            collectionItem.Init(collectedTexture, unCollectedTexture);
        }
        
        // Layout runs once, after every icon has been added.
        SetItemsPositions();
    }

    /// <summary>
    /// Changes the number of already releases shots
    /// </summary>
    /// <param name="amount">Amount of changes or absolute number of releases</param>
    /// <param name="isRelative">Should amount be perceived as change amount or as absolute</param>
    public void ChangeShotNumber(int amount, bool isRelative = true)
    {
        // Without a counter, shot changes are silently ignored.
        if(!shotsCounter){
            return;
        }
        
        if (isRelative)
            shotsCounter.Change(amount);
        else
            shotsCounter.SetCount(amount);
    }

    public void SetShots(int shots)
    {
        if(shotsCounter){
            shotsCounter.SetCount(shots);
        }
    }

    public void SetIcon(EMission mission, bool completed)
    {
        // Missions that have no icon here are accepted and ignored. Only a value outside the
        // listed cases throws.
        switch (mission)
        {
            case EMission.FeathersMin:
                break;
                
            case EMission.TimeMax:
                break;
                
            case EMission.ShotsMax:
                break;
                
            case EMission.ItemCollect:
                if(collectionItem != null)
                {
                    collectionItem.SetCollected(completed);
                }
                break;
                
            case EMission.SuperfeatherCollect:
                if(superfeather != null)
                {
                    superfeather.SetCollected(completed);
                }
                break;
                
            case EMission.AbilityUse:
                break;
                
            default:
                throw new ArgumentOutOfRangeException("mission");
        }
    }

    internal void AddItem(GameObject go)
    {
        AddItem(go, 0);
    }
}
