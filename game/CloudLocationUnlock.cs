/*
 * Shows the panel for unlocking a map location, either with stars or by an in-app purchase. Awake
 * registers the scene's instance so that the static Init can reach it. InitAndStart decides which
 * unlock item to show, fills the description and the localized price, then opens the panel, fades
 * the background, blocks the UI and stops book swipes until Hide reverses this. Unlocking by stars
 * goes straight to PurchaseSuccess. Unlocking by purchase reaches PurchaseSuccess as the
 * InappController callback. PurchaseSuccess records the unlock, closes the panel and refreshes the
 * book page.
 */
using UnityEngine;

public class CloudLocationUnlock : MonoBehaviour
{
    [SerializeField]
    TextMesh            labelDescription;
    [SerializeField]
    TextMesh            labelPrice;

    [SerializeField]
    GameObject          itemUnlockByStars;
    [SerializeField]
    GameObject          itemUnlockByReal;
    [SerializeField]
    ShowHideObjectSpecial   mover;

    int locationIndex;

    string              inappID;
    
    bool unlocked;

    static CloudLocationUnlock      instance;

    void Awake()
    {
        instance   =   this;
    }

    /// <summary>
    /// Does nothing when no instance has run Awake, so callers need no null check.
    /// </summary>
    internal static void Init( int starsHave, int starsNeeded, int locationIndex )
    {
        if ( instance )
            instance.InitAndStart( starsHave, starsNeeded, locationIndex );
    }

    internal  void InitAndStart( int starsHave, int starsNeeded, int locationIndex )
    {
        this.locationIndex   =   locationIndex;
        // The location counts as unlocked when enough stars are collected (12 of 10 needed gives
        // true). It also counts as unlocked when the location has no in-app ID, so there is
        // nothing to sell.
        unlocked        =   starsHave >= starsNeeded;
        inappID         =   Profile.GetUnlockLocationInAppID( locationIndex );
        if ( string.IsNullOrEmpty(inappID) )
            unlocked    =   true;

        InappController.onReceiveError   +=  onError;
        Initialize();
        Text.GetText( EText.LocationUnlockDesc_0_1 ).FormatText(
            labelDescription,
            starsHave,
            starsNeeded
        );
        mover           .Show( true,    false );
        BackgroundFade  .Show(true);
        UIBlocker.SetState(true);
        MainMenuController.SetActiveGesture(false);
    }

    public void Hide()
    {
        mover           .Show( false,   false );
        BackgroundFade  .Show(false);
        UIBlocker.SetState(false);
        MainMenuController.SetActiveGesture(true);
    }

    private void InitPriceForLocale( string text )
    {
        // The price arrives through a callback, possibly after this component has been destroyed;
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        if ( this == null ) return;
        labelPrice.text =   text;
    }

    void OnDestroy()
    {
        InappController.onReceiveError   -=  onError;
    }

    protected void Initialize()
    {
        itemUnlockByStars.SetActive( unlocked );
        itemUnlockByReal .SetActive( !unlocked  );
        if ( !unlocked  )
        {
            InappController
                .GetFormattedPrice( inappID, InitPriceForLocale );
        }
    }

    /// <summary>
    /// Both branches end in PurchaseSuccess. An unlocked location skips the store; a locked one
    /// reaches it only through the purchase callback.
    /// </summary>
    protected void ClickItem ()
    {
        if ( unlocked )
        {
            PurchaseSuccess( inappID );
        }else{
            InappController.Purchase( inappID, PurchaseSuccess );
        }
    }

    private void PurchaseSuccess(string id)
    {
        Social.Facebook.FacebookProfile.
            PostOpenGraph_OpenLocation( locationIndex );
        Persistence.BuyTierUnlock( locationIndex );

        Hide();
        BookMesh.RefreshAllStandsOnCurrentPage();

        // The analytics parameter records the unlock source as Level, with the location index as
        // its value; the bought object is identified by the hash of the in-app ID.
        var p   =   new System.Collections.Generic.Dictionary<int, float>();
        p.Add( (int)Statistics.Parameters.ELocationUnlockSource.Level, locationIndex );
        Statistics.Analytics.BuyObject(
            Statistics.Parameters.EObjectType.Location,
            inappID.GetHashCode(),
            1,
            p
        );
    }

    private void onError( string obj )
    {
        AndroidNativeDialog.showAlertDialog( 
                Text.Get( EText.DialogNoInternetTitle ), 
                Text.Get( EText.DialogNoInternetText ) + "\n\n" + obj, 
                Text.Get( EText.Ok ) 
            );
    }
}
