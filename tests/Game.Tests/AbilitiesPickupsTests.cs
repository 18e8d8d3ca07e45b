/*
 * Plays the game's level through the engine harness to check abilities, ability packs, pickups,
 * collection items, key parts and chests against the saved player data. Tests that need save data
 * seed Persistence before Play, and some build extra pickups or chests in Play's setup callback.
 * Each test then drives components directly: Touch fires a pickup's trigger, Shoot starts a roll,
 * Hit collides with a chest and Fire presses a button. Frames advances time between these steps.
 * Assertions read both the live components and the Persistence counters, so state set before Play
 * is what the level starts from.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LevelScene;

/// <summary>
/// Abilities, ability packs, pickups, collections and key parts, chests, in the host's level; a
/// test adds the pickups, collections and chests that it plays with.
/// </summary>
public class AbilitiesPickupsTests : EngineTestBase
{
    /// <summary>A pickup of the level: a trigger sphere the egg rolls through.</summary>
    static T Pickup<T>(Vector3 position, params object[] fields) where T : PickupScript
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.position = position;
        SphereCollider trigger = go.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        // Fields are passed to Scenes.Add as alternating names and values, for example "ability",
        // EAbility.Thrust, "count", 2 in the ability pickup test.
        return Scenes.Add<T>(go, fields);
    }

    static void Touch(Level level, Component pickup)
    {
        // Calls the pickup's OnTriggerEnter with the egg's collider instead of waiting for physics
        // to overlap them. DontRequireReceiver means no error is raised when nothing on the object
        // handles the message.
        pickup.gameObject.SendMessage("OnTriggerEnter", level.ball.collider, SendMessageOptions.DontRequireReceiver);
    }

    static void Shoot(Level level)
    {
        // A unit-strength shot straight ahead, followed by one frame so the egg is already rolling
        // when the test acts.
        level.ball.Shoot(Vector3.forward, 1f);
        Frames(1);
    }

    // ---- abilities ----

    [Fact]
    public void AbilityChosenInThePanelAndUsedWhileRollingSpendsOneUseAndActsOnTheEgg()
    {
        // Two saved uses let the test see exactly one being spent (2 → 1).
        Persistence.AddAbility(EAbility.Stop, 2);
        Level level = Play();
        Camera ui = level.game.Gui.UICamera;
        Frames(30);

        // The closed panel's toggle is tapped over the buttons parked under it; the open panel's Stop, then.
        Tap(ScreenPoint(ui, level.panel.GetTargetForTutorial(EAbility.None)));
        Assert.True(level.panel.IsOpen);
        // The wait lets the opened panel's buttons settle where the screen-point tap on Stop
        // expects them.
        Frames(30);
        Tap(ScreenPoint(ui, level.panel.GetTargetForTutorial(EAbility.Stop)));
        Assert.Equal(EAbility.Stop, level.abilities.selected);
        Assert.False(level.panel.IsOpen);

        Shoot(level);
        Assert.True(level.ball.IsRolling);
        // While Stop is selected and the egg is rolling, a tap on the egg uses the ability. The
        // tap point comes from the main camera, not the UI camera.
        Tap(ScreenPoint(Camera.main, level.ball.gameObject));

        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Stop));
        Assert.Equal(Vector3.zero, level.ball.rigidbody.velocity);
        Assert.Equal(EAbility.None, level.abilities.selected);
        // Nothing is selected any more, so a further press while rolling spends nothing and the
        // count stays at 1.
        level.abilities.FingerPressedWhileRolling();
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Stop));
    }

    [Fact]
    public void LockedOrUsedUpAbilityCannotBeChosenButTheTutorialsInfiniteOneIsNeverSpent()
    {
        Persistence.AddAbility(EAbility.Jump, 0);            // unlocked, no uses left
        Level level = Play();

        level.Choose(EAbility.Thrust);               // locked
        Assert.Equal(EAbility.None, level.abilities.selected);
        level.Choose(EAbility.Jump);
        Assert.Equal(EAbility.None, level.abilities.selected);

        // Setting InfiniteAbility lets the still-locked Thrust be chosen and used. Its saved uses
        // still read -1 afterwards.
        level.abilities.InfiniteAbility = EAbility.Thrust;
        level.Choose(EAbility.Thrust);
        Assert.Equal(EAbility.Thrust, level.abilities.selected);
        Shoot(level);
        // The speed just after the shot is the baseline that Thrust must exceed.
        float speed = level.ball.rigidbody.velocity.magnitude;
        level.abilities.FingerPressedWhileRolling();

        Assert.True(level.ball.rigidbody.velocity.magnitude > speed);
        Assert.Equal(-1, Persistence.GetAbilityUsesLeft(EAbility.Thrust));
    }

    [Fact]
    public void AnAbilityUsedOnAShotThatEndsInDeathIsChosenAgainWhileUsesAreLeft()
    {
        Persistence.AddAbility(EAbility.Jump, 2);
        Level level = Play();
        level.Choose(EAbility.Jump);
        Shoot(level);
        level.abilities.FingerPressedWhileRolling();
        Assert.True(level.ball.rigidbody.velocity.y > 0);

        // Sending the egg out of bounds starts a death; the 60 frames let the death finish and the
        // next shot be set up.
        level.game.OutOfBounds(EGameSound.None);
        Frames(60);

        // With one use left (2 → 1), Jump is selected again after the death, and the spent use is
        // not given back.
        Assert.False(level.game.IsDying);
        Assert.Equal(EAbility.Jump, level.abilities.selected);
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Jump));
    }

    [Fact]
    public void IronEggIsHeavyUntilItBreaksAWallAndIsSpentOnceForTheShot()
    {
        Persistence.AddAbility(EAbility.Iron, 3);
        Level level = Play();
        // The normal mass is kept so the test can check it is restored once the shot is over.
        float mass = level.ball.rigidbody.mass;

        level.Choose(EAbility.Iron);
        Assert.True(level.ball.IsIron);
        // Choosing Iron alone, before any shot, makes the egg heavy at mass 5.
        Assert.Equal(5f, level.ball.rigidbody.mass);
        Shoot(level);
        level.game.OnBreakWall();
        level.game.OnBreakWall();                            // a wall reports its break twice
        // Two break reports still spend only one use: 3 → 2.
        Assert.Equal(2, Persistence.GetAbilityUsesLeft(EAbility.Iron));

        level.game.SetupForShot(level.ball);                 // the egg has come to rest
        Assert.False(level.ball.IsIron);
        Assert.Equal(mass, level.ball.rigidbody.mass);
    }

    [Fact]
    public void FloatIsSpentWhenTheArmedEggDipsIntoWaterAndEndsWhenItRestsOnLand()
    {
        Persistence.AddAbility(EAbility.Float, 1);
        Level level = Play();
        level.Choose(EAbility.Float);
        Assert.True(level.abilities.IsFloat);
        // Arming Float spends nothing; the one use remains until the egg touches water.
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Float));

        Shoot(level);
        level.ball.OnStayInWater(1f);                        // what the water reports
        Assert.True(level.ball.isFloatingNow);
        // Dipping spends the use (1 → 0) and sets the mass to 0.5.
        Assert.Equal(0, Persistence.GetAbilityUsesLeft(EAbility.Float));
        Assert.Equal(0.5f, level.ball.rigidbody.mass);

        Frames(10);                                          // out of the water
        // The egg stopping on land ends Float.
        level.game.BallStoppedRolling(level.ball);
        Assert.False(level.abilities.IsFloat);
    }

    [Fact]
    public void MagnetIsUsedAsSoonAsChosenStaysOnGrowsWithEachUseAndComesBackAfterAReel()
    {
        Persistence.AddAbility(EAbility.Magnet, 2);
        Level level = Play();
        // Unlike the other abilities, choosing Magnet spends a use at once (2 → 1), leaves nothing
        // selected and turns the effect on.
        level.Choose(EAbility.Magnet);
        Assert.Equal(1, level.abilities.MagnetLevel);
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Magnet));
        Assert.Equal(EAbility.None, level.abilities.selected);
        Assert.True(level.ball.character.magnetEffect.activeSelf);

        // A second choice raises the magnet level to 2 instead of replacing it.
        level.Choose(EAbility.Magnet);
        Assert.Equal(2, level.abilities.MagnetLevel);

        // The state is saved at level 2 and then cleared. Rewinding and loading it brings back
        // both the level and the visible effect.
        ResetableObjectState saved = new ResetableObjectState();
        level.abilities.SaveState(saved);
        level.abilities.ClearMagnet();
        Assert.False(level.ball.character.magnetEffect.activeSelf);
        saved.Rewind();
        level.abilities.LoadState(saved);
        Assert.Equal(2, level.abilities.MagnetLevel);
        Assert.True(level.ball.character.magnetEffect.activeSelf);
    }

    // ---- ability packs bought with coins ----

    static List<AbilityElement> Tiers(AbilityBuySetupable window)
    {
        // The window's tiers are read by field name through Engine.Get, because the pack is held
        // in its "pack" field.
        return ((PackAbilityUI)Engine.Get(window, "pack")).Items;
    }

    [Fact]
    public void AbilityWithNoUsesLeftOpensItsBuyWindowWhereTwoTapsOnAPackBuyIt()
    {
        Persistence.AddAbility(EAbility.Float, 0);           // unlocked, no uses left
        Level level = Play();
        Persistence.SetMoney(250);

        // Choosing an unlocked ability that has 0 uses opens its buy window and pauses the game,
        // instead of selecting the ability.
        level.Choose(EAbility.Float);
        AbilityBuySetupable window = UnityEngine.Object.FindObjectOfType<AbilityBuySetupable>();
        Assert.NotNull(window);
        Assert.True(GameTime.isPaused);
        Assert.Equal(0, Persistence.GetAbilityUsesLeft(EAbility.Float));
        List<AbilityElement> tiers = Tiers(window);
        Assert.Equal(3f, tiers[0].CostInfo.amount);          // the balance config: 3 uses for 150 coins
        Assert.Equal(150f, tiers[0].CostInfo.Cost);

        // A tier's first Fire only arms it and the second one buys: uses go 0 → 3 and coins go 250
        // − 150 = 100.
        tiers[0].SendMessage("Fire");
        Assert.Equal(0, Persistence.GetAbilityUsesLeft(EAbility.Float));
        tiers[0].SendMessage("Fire");
        Assert.Equal(3, Persistence.GetAbilityUsesLeft(EAbility.Float));
        Assert.Equal(100, Persistence.GetMoney());
        tiers[1].SendMessage("Fire");                        // the next pack: arming only
        tiers[1].SendMessage("Fire");                        // not enough coins
        Assert.Equal(3, Persistence.GetAbilityUsesLeft(EAbility.Float));
        Assert.Equal(100, Persistence.GetMoney());
        // The attempt on the second tier leaves both uses and coins unchanged.
        Assert.Equal(AbilityElement.EAbilityElementState.Default, tiers[0].State);

        ((ButtonEvent)Engine.Get(window, "buttonClose")).SendMessage("Fire");
        // Once closed, the panel's Count label shows the 3 uses just bought.
        Frames(2);
        Assert.False(WindowBase.AnyWindowActive());
        Assert.False(GameTime.isPaused);
        Assert.Equal("3", level.panel.GetTargetForTutorial(EAbility.Float).transform.Find("Count").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void PacksOfALockedAbilityCannotBeBought()
    {
        Level level = Play();
        Persistence.SetMoney(1000);
        level.Choose(EAbility.Stop);
        Assert.Null(UnityEngine.Object.FindObjectOfType<AbilityBuySetupable>());

        // The same packs as the shop shows them for the locked ability.
        AbilityBuySetupable window = null;
        // The window is built from the panel's own "buySetupablePrefab" and filled with Stop's
        // shop entry, the same packs the shop shows.
        Engine.Build(() => window = (AbilityBuySetupable)UnityEngine.Object.Instantiate((UnityEngine.Object)Engine.Get(level.panel, "buySetupablePrefab")));
        ((PackAbilityUI)Engine.Get(window, "pack")).Initialize(ShopItemManager.Instance.ShopItemDatabase.GetAbility(EAbility.Stop));
        List<AbilityElement> tiers = Tiers(window);
        // The arm-then-buy pair that buys an unlocked pack leaves this tier Locked, Stop still
        // locked and all 1000 coins in place.
        tiers[0].SendMessage("Fire");
        tiers[0].SendMessage("Fire");
        Assert.Equal(AbilityElement.EAbilityElementState.Locked, tiers[0].State);
        Assert.True(Persistence.AbilityIsLocked(EAbility.Stop));
        Assert.Equal(1000, Persistence.GetMoney());
    }

    // ---- pickups ----

    [Fact]
    public void FeathersTouchedOrPulledInByTheMagnetAreCountedForTheLevelAndTheCombo()
    {
        Level level = Play();
        StarPickupScript near = GameObject.Find("Feather0").GetComponent<StarPickupScript>();   // 2 ahead of the egg
        StarPickupScript far = GameObject.Find("Feather5").GetComponent<StarPickupScript>();
        Shoot(level);
        // Touching the far feather directly hides it and counts it as the first one collected.
        Touch(level, far);
        Assert.False(far.gameObject.activeSelf);
        Assert.Single(level.game.CurrentPlayer.collectedFeathers);

        level.abilities.ActivateMagnet(1);                   // radius 2 around the egg
        // Over 15 frames the magnet pulls in the near feather, 2 ahead of the egg. Both feathers
        // count for the level and for this shot, at 200 points in all, so 100 each.
        Frames(15);
        Assert.False(near.gameObject.activeSelf);
        Assert.Equal(2, level.game.CurrentPlayer.collectedFeathers.Count);
        Assert.Equal(2, level.game.FeatherTakenThisShot);
        Assert.Equal(200, level.game.PointsForFeathers);
        // Touching the already-taken far feather again adds nothing; the count stays at 2.
        Touch(level, far);
        Assert.Equal(2, level.game.CurrentPlayer.collectedFeathers.Count);
    }

    [Fact]
    public void AbilityPickupUnlocksAndAddsUsesAndComesBackWhenTheShotIsUndone()
    {
        AbilityPickup pickup = null;
        // The pickup is built in Play's setup callback, 3 ahead of the egg, and gives 2 uses of
        // Thrust.
        Level level = Play(l => pickup = Pickup<AbilityPickup>(new Vector3(0, 0, 3), "ability", EAbility.Thrust, "count", 2));
        Shoot(level);
        Touch(level, pickup);
        // Touching unlocks Thrust with 2 uses; a repeat touch on the hidden pickup adds none.
        Assert.Equal(2, Persistence.GetAbilityUsesLeft(EAbility.Thrust));
        Assert.False(pickup.gameObject.activeSelf);
        Touch(level, pickup);
        Assert.Equal(2, Persistence.GetAbilityUsesLeft(EAbility.Thrust));

        // Rolling the level back makes the taken pickup active again.
        ResetableObject.UndoLevelState();
        Assert.True(pickup.gameObject.activeSelf);
    }

    [Fact]
    public void InstantAbilityPickupActsOnTheEggWithoutSpendingAndBonusFeatherScores()
    {
        AbilityPickup jump = null;
        BonusPickup bonus = null;
        Level level = Play(l =>
        {
            // With isInstant set, the pickup pushes the egg along its direction (up) at once and
            // leaves Jump locked, so nothing is stored or spent.
            jump = Pickup<AbilityPickup>(new Vector3(0, 0, 3), "ability", EAbility.Jump, "isInstant", true, "direction", Vector3.up);
            bonus = Pickup<BonusPickup>(new Vector3(0, 0, 6));
        });
        Shoot(level);
        Touch(level, jump);
        Assert.True(level.ball.rigidbody.velocity.y > 0);
        Assert.True(Persistence.AbilityIsLocked(EAbility.Jump));

        // The bonus feather marks the superfeather as collected, and its score makes up the whole
        // level total here.
        Touch(level, bonus);
        Assert.True(level.game.CurrentPlayer.IsSuperfeatherCollected);
        Assert.Equal(Profile.GetScoreForSuperfeather(), level.game.PointsTotal);
    }

    // ---- collections and key parts ----

    [Fact]
    public void OneCollectionItemIsPlacedOnASpotNotYetPickedAndPickingItSavesIt()
    {
        // The level number under which picked collection spots are saved.
        int levelNumber = Text.LevelNumberSequentially(0, 0);
        Persistence.PickupCollectionItem(0, 2, true, 0, levelNumber);   // spot 0 was picked on an earlier play
        Level level = Play(l =>
        {
            // The unknown-item prefab and item 3 of tier 0 each get a trigger collider and a
            // CollectionItem. The manager offers item 3 for levels up to 100.
            GameObject unknown = Engine.CreatePrefab("Unknown");
            Scenes.Add<SphereCollider>(unknown).isTrigger = true;
            Scenes.Add<CollectionItem>(unknown);
            GameObject item = Engine.CreatePrefab("Item_0_3");
            Scenes.Add<SphereCollider>(item).isTrigger = true;
            Scenes.Add<CollectionItem>(item, "tier", 0, "item", 3);
            CollectionManager.CollectionDescription description = new CollectionManager.CollectionDescription();
            description.prefabs = new[] { item };
            description.maxLevel = 100;
            Scenes.Add<CollectionManager>(new GameObject("CollectionManager"), "collectionItemPrefabs",
                new List<CollectionManager.CollectionDescription> { description }, "unknownItemPrefab", unknown);

            // Spot0 and Spot1 are the only places the item can go.
            GameObject spots = new GameObject("CollectionSpots");
            for (int i = 0; i < 2; i++) new GameObject("Spot" + i).transform.parent = spots.transform;
            Scenes.Add<CollectionItemPositions>(spots, "possibleTransforms", new List<Transform>());
        });
        CollectionItem placed = GameObject.FindObjectOfType<CollectionItem>();   // placed by GameScript.Start
        // Spot 0 was taken on the earlier play, so the item goes to spot 1, the one left.
        Assert.Equal(1, placed.positionNumber);
        Assert.Equal("Spot1", placed.transform.parent.name);
        Assert.Equal(3, placed.item);

        Touch(level, placed);
        // Picking saves item 3 of tier 0 and adds spot 1 to the level's picked spots, giving {0,
        // 1}.
        Assert.True(Persistence.CollectionItemPicked(0, 3));
        Assert.Equal(new List<int> { 0, 1 }, Persistence.CollectionItemPickedAt(levelNumber));
        Assert.True(level.game.CurrentPlayer.IsCollectionItemCollected);
    }

    [Fact]
    public void KeyPartPickedIsSavedAndAnUndoneShotGivesItBack()
    {
        CollectableKeyPart part = null;
        Level level = Play(l =>
        {
            part = Pickup<CollectableKeyPart>(new Vector3(0, 0, 3), "key", "skinGold", "index", 1);
            Scenes.Drawn(part.gameObject);
        });
        // The skinGold key is set to have 3 parts, and this level holds one of them (index 1).
        DataScript.KeyPartCounts["skinGold"] = 3;
        Assert.Equal(1, level.game.TotalKeyPartsOnThisLevel);

        Shoot(level);
        Touch(level, part);
        // Touching saves part 1 as picked and counts it for the level.
        Assert.True(Persistence.KeyPartIsPicked("skinGold", 1));
        Assert.Equal(1, level.game.CollectedKeyPartsOnThisLevel);

        // Undoing the shot brings the part back and removes it from the saved picks.
        ResetableObject.UndoLevelState();
        Assert.True(part.gameObject.activeSelf);
        Assert.False(Persistence.KeyPartIsPicked("skinGold", 1));
    }

    [Fact]
    public void TheLastPartOfASkinsKeyUnlocksTheSkinAndTheMessageCloudSaysSo()
    {
        bool all;
        Persistence.KeyPartOnPickup("skinrambo", 0, 3, out all);     // picked on earlier plays
        Persistence.KeyPartOnPickup("skinrambo", 1, 3, out all);
        CollectableKeyPart part = null;
        Level level = Play(l =>
        {
            // Index 2 is the third of the key's three parts.
            part = Pickup<CollectableKeyPart>(new Vector3(0, 0, 3), "key", "skinrambo", "index", 2);
            Scenes.Drawn(part.gameObject);
        });
        Frames(30);                                          // the egg has opened: it is idle

        Touch(level, part);
        // The third part completes the key: the skin is saved as bought and the message cloud
        // shows the skin-unlocked title.
        Assert.True(Persistence.IsShopItemPurchased("skinrambo"));
        Assert.True(level.game.Gui.IsMessageCloudActive());
        Assert.Equal(Text.Get(EText.SkinUnlockedTitle), ((TextMesh)Engine.Get(level.game.Gui, "messageCloudTitle")).text);
    }

    // ---- chests ----

    /// <summary>A chest of the rank with its window (frame and contents) as prefabs.</summary>
    static Coffer Chest(ERank rank, RewardRandom reward)
    {
        GameObject windowPrefab = Engine.CreatePrefab("Window");
        WindowBase window = windowPrefab.AddComponent<WindowBase>();

        GameObject contents = Engine.CreatePrefab("CofferWindow");
        GameObject rewardsRoot = Engine.CreatePrefab("Rewards");
        rewardsRoot.transform.parent = contents.transform;
        GameObject element = Engine.CreatePrefab("RewardElement");
        Scenes.Add<RewardElement>(element, "usePosition", false, "amountLabel", Scenes.Add<TextMesh>(Scenes.Child(element, "Amount")),
            "coinsIcon", Scenes.Child(element, "Coins"), "abilityIcon", Scenes.Child(element, "Ability"), "collectionItemIcon", Scenes.Child(element, "Item"));
        // The contents get Ok and Cancel buttons, the picture and key movers, a reward element
        // prefab with its root, and the single reward entry passed in.
        CofferWindowSetupable setupable = Scenes.Add<CofferWindowSetupable>(contents,
            "buttonOk", Scenes.Add<ButtonEvent>(Scenes.Child(contents, "Ok")), "buttonCancel", Scenes.Add<ButtonEvent>(Scenes.Child(contents, "Cancel")),
            "cofferPicture", Scenes.Mover(contents, "Picture"),
            "keyOnButton", Scenes.Mover(contents, "Key"),
            "rewardElementPrefab", element, "rewardsRoot", rewardsRoot.transform,
            "rewards", new List<RewardRandom> { reward });

        GameObject chest = new GameObject("Chest");
        chest.AddComponent<BoxCollider>();
        // The Coffer gets the frame and the contents as prefabs, plus its rank.
        return Scenes.Add<Coffer>(chest, "windowPrefab", window, "windowContensPrefab", setupable, "cofferType", rank);
    }

    static void Hit(Level level, Coffer chest)
    {
        // Calls OnCollisionEnter with a collision built from the egg's collider, with one contact
        // at the chest's position facing back toward the egg. The following frame lets the chest
        // respond.
        chest.gameObject.SendMessage("OnCollisionEnter",
            new Collision(level.ball.collider, Vector3.forward, new ContactPoint(chest.transform.position, -Vector3.forward, level.ball.collider)));
        Frames(1);
    }

    static void Tap(ButtonEvent button)
    {
        // Presses a button through its Fire handler rather than through a screen tap as the base
        // Tap does.
        button.gameObject.SendMessage("Fire");
    }

    [Fact]
    public void ChestOpenedWithAKeyOfItsRankGivesARewardAndUsesTheKey()
    {
        // Stop is unlocked so the reward's abilities can go to it; money starts at 0 so the coins
        // paid out are easy to read.
        Persistence.UnlockAbility(EAbility.Stop);
        Persistence.SetMoney(0);
        RewardRandom silver = new RewardRandom();
        silver.chestRank = ERank.Silver;
        silver.coinsMin = silver.coinsMax = 50;
        silver.abilitiesMin = silver.abilitiesMax = 2;
        // The coin and ability ranges are pinned (min equals max) so the reward is fixed, and the
        // collection-item chance is set below zero.
        silver.collectionItemChance = -1f;
        CofferKey key = null;
        Coffer chest = null;
        Level level = Play(l =>
        {
            key = Pickup<CofferKey>(new Vector3(0, 0, 2), "keyType", ERank.Silver);
            chest = Chest(ERank.Silver, silver);
        });
        Shoot(level);
        Touch(level, key);
        Assert.Equal(1, Persistence.GetKeysCount(ERank.Silver));

        // Hitting the chest opens its window and pauses the game; Ok then tries a key.
        Hit(level, chest);
        CofferWindowSetupable window = GameObject.FindObjectOfType<CofferWindowSetupable>();
        Assert.True(WindowBase.AnyWindowActive());
        Assert.True(GameTime.isPaused);
        Tap((ButtonEvent)Engine.Get(window, "buttonOk"));
        Frames(30);                                          // the key turns: 0.5 s of real time

        // The silver key is used up (1 → 0) and 50 coins are paid out; the rewards root holds two
        // reward elements.
        Assert.Equal(0, Persistence.GetKeysCount(ERank.Silver));
        Assert.Equal(50, Persistence.GetMoney());
        Assert.Equal(3, Persistence.GetAbilityUsesLeft(EAbility.Stop));
        Assert.Equal(2, ((Transform)Engine.Get(window, "rewardsRoot")).childCount);

        Frames(120);                                         // 3 s later the window closes, the chest is taken
        Assert.False(WindowBase.AnyWindowActive());
        Assert.False(GameTime.isPaused);
        Assert.False(chest.gameObject.activeSelf);
    }

    [Fact]
    public void ChestStaysShutWithoutAKeyOfItsRank()
    {
        // Only a bronze key is held, so Ok on the gold chest changes neither keys nor money.
        Persistence.AddKey(ERank.Bronze);
        RewardRandom gold = new RewardRandom();
        gold.chestRank = ERank.Gold;
        gold.coinsMin = gold.coinsMax = 500;
        Coffer chest = null;
        Level level = Play(l => chest = Chest(ERank.Gold, gold));
        int money = Persistence.GetMoney();
        Shoot(level);

        Hit(level, chest);
        CofferWindowSetupable window = GameObject.FindObjectOfType<CofferWindowSetupable>();
        Tap((ButtonEvent)Engine.Get(window, "buttonOk"));
        Frames(30);
        Assert.Equal(1, Persistence.GetKeysCount(ERank.Bronze));
        Assert.Equal(money, Persistence.GetMoney());

        // Cancel closes the window, and the chest stays in the level.
        Tap((ButtonEvent)Engine.Get(window, "buttonCancel"));
        Frames(30);
        Assert.False(WindowBase.AnyWindowActive());
        Assert.True(chest.gameObject.activeSelf);
    }

    [Fact]
    public void ChestOfARankWithNoRewardEntryStillClosesAndResumesTheGameWhenOpened()
    {
        Persistence.AddKey(ERank.Gold);
        // The chest is gold, but its only reward entry is for silver.
        RewardRandom silver = new RewardRandom();
        silver.chestRank = ERank.Silver;
        Coffer chest = null;
        Level level = Play(l => chest = Chest(ERank.Gold, silver));
        Shoot(level);

        Hit(level, chest);
        Tap((ButtonEvent)Engine.Get(GameObject.FindObjectOfType<CofferWindowSetupable>(), "buttonOk"));
        Frames(150);                                         // the key turns, then 3 s later the window closes
        Assert.False(WindowBase.AnyWindowActive());
        Assert.False(GameTime.isPaused);
    }
}
