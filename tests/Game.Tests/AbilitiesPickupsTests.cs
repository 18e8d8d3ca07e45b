using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LevelScene;

/// <summary>
/// Area J: abilities, ability packs, pickups, collections and key parts, chests. The level is built
/// as its scene would be: a GameScript with its ball, HUD (and abilities panel) and camera.
/// </summary>
public class AbilitiesPickupsTests : EngineTestBase
{
    public AbilitiesPickupsTests()
    {
        Engine.SetStatic(typeof(WindowBase), "active", new List<WindowBase>());
        GameTime.Pause(false);
    }

    // ---- the level's scene (LevelScene holds its prefabs) ----
    /// <summary>
    /// The managers the boot scene leaves alive, the level's camera, start point and GameScript; the
    /// extra builder adds the level's own objects. The intro flyby is skipped by a tap, as a player
    /// does.
    /// </summary>
    static Level BuildLevel(Action<Level> extra = null)
    {
        Level level = new Level();
        Engine.Build(() =>
        {
            ManagersCameraAndStart();

            GameObject gameGo = new GameObject("Game");
            Add<GameScript>(gameGo, "ballPrefab", BallPrefab().GetComponent<BallBehavior>(),
                "ballControlPrefab", Engine.CreatePrefab("BallControl").AddComponent<BallControl>(),
                "gameHUDPrefab", HudPrefab().GetComponent<GameHUD>());
        });
        level.game = GameScript.Instance;
        level.ball = level.game.CurrentBall;
        level.panel = level.game.Gui.AbilitiesPanel;
        if (extra != null) Engine.Build(() => extra(level));
        Frames(2);
        level.game.FlybyTourEnded();
        Frames(2);
        return level;
    }

    /// <summary>A pickup of the level: a trigger sphere the egg rolls through.</summary>
    static T Pickup<T>(Vector3 position, params object[] fields) where T : PickupScript
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.position = position;
        SphereCollider trigger = go.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        return Add<T>(go, fields);
    }

    static void Touch(Level level, Component pickup)
    {
        pickup.gameObject.SendMessage("OnTriggerEnter", level.ball.collider, SendMessageOptions.DontRequireReceiver);
    }

    static void ChooseInPanel(Level level, EAbility ability)
    {
        level.panel.OnAbilityButtonPressed(EAbility.None);   // the toggle opens the panel
        level.panel.OnAbilityButtonPressed(ability);
    }

    static void Shoot(Level level)
    {
        level.ball.Shoot(Vector3.forward, 1f);
        Frames(1);
    }

    // ---- J1: abilities ----

    [Fact]
    public void AbilityChosenInThePanelAndUsedWhileRollingSpendsOneUseAndActsOnTheEgg()
    {
        Persistence.AddAbility(EAbility.Stop, 2);
        Level level = BuildLevel();

        ChooseInPanel(level, EAbility.Stop);
        Assert.Equal(EAbility.Stop, level.abilities.selected);
        Assert.False(level.panel.IsOpen);

        Shoot(level);
        Assert.True(level.ball.IsRolling);
        level.abilities.FingerPressedWhileRolling();

        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Stop));
        Assert.Equal(Vector3.zero, level.ball.rigidbody.velocity);
        Assert.Equal(EAbility.None, level.abilities.selected);
        level.abilities.FingerPressedWhileRolling();
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Stop));
    }

    [Fact]
    public void LockedOrUsedUpAbilityCannotBeChosenButTheTutorialsInfiniteOneIsNeverSpent()
    {
        Persistence.AddAbility(EAbility.Jump, 0);            // unlocked, no uses left
        Level level = BuildLevel();

        ChooseInPanel(level, EAbility.Thrust);               // locked
        Assert.Equal(EAbility.None, level.abilities.selected);
        ChooseInPanel(level, EAbility.Jump);
        Assert.Equal(EAbility.None, level.abilities.selected);

        level.abilities.InfiniteAbility = EAbility.Thrust;
        ChooseInPanel(level, EAbility.Thrust);
        Assert.Equal(EAbility.Thrust, level.abilities.selected);
        Shoot(level);
        float speed = level.ball.rigidbody.velocity.magnitude;
        level.abilities.FingerPressedWhileRolling();

        Assert.True(level.ball.rigidbody.velocity.magnitude > speed);
        Assert.Equal(-1, Persistence.GetAbilityUsesLeft(EAbility.Thrust));
    }

    [Fact]
    public void AnAbilityUsedOnAShotThatEndsInDeathIsChosenAgainWhileUsesAreLeft()
    {
        Persistence.AddAbility(EAbility.Jump, 2);
        Level level = BuildLevel();
        ChooseInPanel(level, EAbility.Jump);
        Shoot(level);
        level.abilities.FingerPressedWhileRolling();
        Assert.True(level.ball.rigidbody.velocity.y > 0);

        level.game.OutOfBounds(EGameSound.None);
        Frames(60);

        Assert.False(level.game.IsDying);
        Assert.Equal(EAbility.Jump, level.abilities.selected);
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Jump));
    }

    [Fact]
    public void IronEggIsHeavyUntilItBreaksAWallAndIsSpentOnceForTheShot()
    {
        Persistence.AddAbility(EAbility.Iron, 3);
        Level level = BuildLevel();
        float mass = level.ball.rigidbody.mass;

        ChooseInPanel(level, EAbility.Iron);
        Assert.True(level.ball.IsIron);
        Assert.Equal(5f, level.ball.rigidbody.mass);
        Shoot(level);
        level.game.OnBreakWall();
        level.game.OnBreakWall();                            // a wall reports its break twice
        Assert.Equal(2, Persistence.GetAbilityUsesLeft(EAbility.Iron));

        level.game.SetupForShot(level.ball);                 // the egg has come to rest
        Assert.False(level.ball.IsIron);
        Assert.Equal(mass, level.ball.rigidbody.mass);
    }

    [Fact]
    public void FloatIsSpentWhenTheArmedEggDipsIntoWaterAndEndsWhenItRestsOnLand()
    {
        Persistence.AddAbility(EAbility.Float, 1);
        Level level = BuildLevel();
        ChooseInPanel(level, EAbility.Float);
        Assert.True(level.abilities.IsFloat);
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Float));

        Shoot(level);
        level.ball.OnStayInWater(1f);                        // what the water reports
        Assert.True(level.ball.isFloatingNow);
        Assert.Equal(0, Persistence.GetAbilityUsesLeft(EAbility.Float));
        Assert.Equal(0.5f, level.ball.rigidbody.mass);

        Frames(10);                                          // out of the water
        level.game.BallStoppedRolling(level.ball);
        Assert.False(level.abilities.IsFloat);
    }

    [Fact]
    public void MagnetIsUsedAsSoonAsChosenStaysOnGrowsWithEachUseAndComesBackAfterAReel()
    {
        Persistence.AddAbility(EAbility.Magnet, 2);
        Level level = BuildLevel();
        ChooseInPanel(level, EAbility.Magnet);
        Assert.Equal(1, level.abilities.MagnetLevel);
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Magnet));
        Assert.Equal(EAbility.None, level.abilities.selected);
        Assert.True(level.ball.character.magnetEffect.activeSelf);

        ChooseInPanel(level, EAbility.Magnet);
        Assert.Equal(2, level.abilities.MagnetLevel);

        ResetableObjectState saved = new ResetableObjectState();
        level.abilities.SaveState(saved);
        level.abilities.ClearMagnet();
        Assert.False(level.ball.character.magnetEffect.activeSelf);
        saved.Rewind();
        level.abilities.LoadState(saved);
        Assert.Equal(2, level.abilities.MagnetLevel);
        Assert.True(level.ball.character.magnetEffect.activeSelf);
    }

    // ---- J2: ability packs bought with coins ----

    static AbilityElement PackElement(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        GameObject buyLabel = new GameObject("Buy");
        buyLabel.transform.parent = go.transform;
        GameObject value = new GameObject("Value");
        value.transform.parent = go.transform;
        GameObject lockIcon = new GameObject("Lock");
        lockIcon.transform.parent = go.transform;
        return Add<AbilityElement>(go, "priceLabel", new GameObject("Price").AddComponent<TextMesh>(),
            "itemValueLabel", value.AddComponent<TextMesh>(), "buyLabel", buyLabel, "lockIcon", lockIcon,
            "priceMover", Add<ShowHideObject>(new GameObject("PriceMover"), "usePosition", false),
            "buyLabelMover", Add<ShowHideObject>(new GameObject("BuyMover"), "usePosition", false));
    }

    /// <summary>The shop's abilities page: one pack panel for Stop with its three price tiers.</summary>
    static List<AbilityElement> BuildAbilityShop()
    {
        List<AbilityElement> elements = new List<AbilityElement>();
        Engine.Build(() =>
        {
            GameObject shop = new GameObject("ShopItemManager");
            ShopItemDatabase database = shop.AddComponent<ShopItemDatabase>();
            ShopItem stop = new ShopItem();
            stop.uniqueIdentifier = "ability_stop";
            stop.type = ShopItemDatabase.ShopItemType.ActivatedAbility;
            stop.ability = EAbility.Stop;
            database.abilities.Add(stop);
            shop.AddComponent<ShopItemManager>();

            GameObject pack = new GameObject("PackStop");
            for (int i = 0; i < 3; i++) elements.Add(PackElement(pack, "Tier" + i));
            Add<PackAbilityUI>(pack, "items", elements, "currentAbilityCount", new GameObject("Count").AddComponent<TextMesh>(),
                "abilityNameLabel", new GameObject("Name").AddComponent<TextMesh>(),
                "particlesPrefab", Engine.CreatePrefab("BuyParticles"));
            Add<AbilityElementsController>(new GameObject("AbilitiesPage"), "packAbility", new List<PackAbilityUI> { pack.GetComponent<PackAbilityUI>() });
        });
        Frames(1);
        return elements;
    }

    [Fact]
    public void PackBoughtWithTwoTapsAddsItsUsesAndTakesItsPrice()
    {
        Persistence.UnlockAbility(EAbility.Stop);            // 1 use
        Persistence.SetMoney(250);
        List<AbilityElement> tiers = BuildAbilityShop();
        Assert.Equal(3f, tiers[0].CostInfo.amount);          // the balance config: 3 uses for 100 coins

        tiers[0].gameObject.SendMessage("Click");
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Stop));
        tiers[0].gameObject.SendMessage("Click");
        Assert.Equal(4, Persistence.GetAbilityUsesLeft(EAbility.Stop));
        Assert.Equal(150, Persistence.GetMoney());

        tiers[1].gameObject.SendMessage("Click");            // 10 uses for 300: arming only
        tiers[1].gameObject.SendMessage("Click");            // not enough coins
        Assert.Equal(4, Persistence.GetAbilityUsesLeft(EAbility.Stop));
        Assert.Equal(150, Persistence.GetMoney());
        Assert.Equal(AbilityElement.EAbilityElementState.Default, tiers[0].State);
    }

    [Fact]
    public void PacksOfALockedAbilityCannotBeBought()
    {
        Persistence.SetMoney(1000);
        List<AbilityElement> tiers = BuildAbilityShop();
        tiers[0].gameObject.SendMessage("Click");
        tiers[0].gameObject.SendMessage("Click");
        Assert.Equal(AbilityElement.EAbilityElementState.Locked, tiers[0].State);
        Assert.True(Persistence.AbilityIsLocked(EAbility.Stop));
        Assert.Equal(1000, Persistence.GetMoney());
    }

    // ---- J3: pickups ----

    [Fact]
    public void FeathersTouchedOrPulledInByTheMagnetAreCountedForTheLevelAndTheCombo()
    {
        StarPickupScript near = null, far = null;
        Level level = BuildLevel(l =>
        {
            near = Pickup<StarPickupScript>(new Vector3(0, 0, 1.5f));
            far = Pickup<StarPickupScript>(new Vector3(0, 0, 20f));
        });
        Shoot(level);
        Touch(level, far);
        Assert.False(far.gameObject.activeSelf);
        Assert.Equal(1, level.game.CurrentPlayer.collectedFeathers.Count);

        level.abilities.ActivateMagnet(1);                   // radius 2 around the egg
        Frames(15);
        Assert.False(near.gameObject.activeSelf);
        Assert.Equal(2, level.game.CurrentPlayer.collectedFeathers.Count);
        Assert.Equal(2, level.game.FeatherTakenThisShot);
        Assert.Equal(200, level.game.PointsForFeathers);
        Touch(level, far);
        Assert.Equal(2, level.game.CurrentPlayer.collectedFeathers.Count);
    }

    [Fact]
    public void AbilityPickupUnlocksAndAddsUsesAndComesBackWhenTheShotIsUndone()
    {
        AbilityPickup pickup = null;
        Level level = BuildLevel(l => pickup = Pickup<AbilityPickup>(new Vector3(0, 0, 3), "ability", EAbility.Thrust, "count", 2));
        Shoot(level);
        Touch(level, pickup);
        Assert.Equal(2, Persistence.GetAbilityUsesLeft(EAbility.Thrust));
        Assert.False(pickup.gameObject.activeSelf);
        Touch(level, pickup);
        Assert.Equal(2, Persistence.GetAbilityUsesLeft(EAbility.Thrust));

        ResetableObject.UndoLevelState();
        Assert.True(pickup.gameObject.activeSelf);
    }

    [Fact]
    public void InstantAbilityPickupActsOnTheEggWithoutSpendingAndBonusFeatherScores()
    {
        AbilityPickup jump = null;
        BonusPickup bonus = null;
        Level level = BuildLevel(l =>
        {
            jump = Pickup<AbilityPickup>(new Vector3(0, 0, 3), "ability", EAbility.Jump, "isInstant", true, "direction", Vector3.up);
            bonus = Pickup<BonusPickup>(new Vector3(0, 0, 6));
        });
        Shoot(level);
        Touch(level, jump);
        Assert.True(level.ball.rigidbody.velocity.y > 0);
        Assert.True(Persistence.AbilityIsLocked(EAbility.Jump));

        Touch(level, bonus);
        Assert.True(level.game.CurrentPlayer.IsSuperfeatherCollected);
        Assert.Equal(Profile.GetScoreForSuperfeather(), level.game.PointsTotal);
    }

    // ---- J4: collections and key parts ----

    [Fact]
    public void OneCollectionItemIsPlacedOnASpotNotYetPickedAndPickingItSavesIt()
    {
        int levelNumber = Text.LevelNumberSequentially(0, 0);
        Persistence.PickupCollectionItem(0, 2, true, 0, levelNumber);   // spot 0 was picked on an earlier play
        Level level = BuildLevel(l =>
        {
            GameObject unknown = Engine.CreatePrefab("Unknown");
            Add<SphereCollider>(unknown).isTrigger = true;
            Add<CollectionItem>(unknown);
            GameObject item = Engine.CreatePrefab("Item_0_3");
            Add<SphereCollider>(item).isTrigger = true;
            Add<CollectionItem>(item, "tier", 0, "item", 3);
            CollectionManager.CollectionDescription description = new CollectionManager.CollectionDescription();
            description.prefabs = new[] { item };
            description.maxLevel = 100;
            Add<CollectionManager>(new GameObject("CollectionManager"), "collectionItemPrefabs",
                new List<CollectionManager.CollectionDescription> { description }, "unknownItemPrefab", unknown);

            GameObject spots = new GameObject("CollectionSpots");
            for (int i = 0; i < 2; i++) new GameObject("Spot" + i).transform.parent = spots.transform;
            Add<CollectionItemPositions>(spots, "possibleTransforms", new List<Transform>());
        });
        CollectionItem placed = GameObject.FindObjectOfType<CollectionItem>();   // placed by GameScript.Start
        Assert.Equal(1, placed.positionNumber);
        Assert.Equal("Spot1", placed.transform.parent.name);
        Assert.Equal(3, placed.item);

        Touch(level, placed);
        Assert.True(Persistence.CollectionItemPicked(0, 3));
        Assert.Equal(new List<int> { 0, 1 }, Persistence.CollectionItemPickedAt(levelNumber));
        Assert.True(level.game.CurrentPlayer.IsCollectionItemCollected);
    }

    [Fact]
    public void KeyPartPickedIsSavedAndAnUndoneShotGivesItBack()
    {
        CollectableKeyPart part = null;
        Level level = BuildLevel(l =>
        {
            part = Pickup<CollectableKeyPart>(new Vector3(0, 0, 3), "key", "skinGold", "index", 1);
            Drawn(part.gameObject);
        });
        DataScript.KeyPartCounts["skinGold"] = 3;
        Assert.Equal(1, level.game.TotalKeyPartsOnThisLevel);

        Shoot(level);
        Touch(level, part);
        Assert.True(Persistence.KeyPartIsPicked("skinGold", 1));
        Assert.Equal(1, level.game.CollectedKeyPartsOnThisLevel);

        ResetableObject.UndoLevelState();
        Assert.True(part.gameObject.activeSelf);
        Assert.False(Persistence.KeyPartIsPicked("skinGold", 1));
    }

    // ---- J5: chests ----

    /// <summary>A chest of the rank with its window (frame and contents) as prefabs.</summary>
    static Coffer Chest(ERank rank, RewardRandom reward)
    {
        GameObject windowPrefab = Engine.CreatePrefab("Window");
        WindowBase window = windowPrefab.AddComponent<WindowBase>();

        GameObject contents = Engine.CreatePrefab("CofferWindow");
        GameObject rewardsRoot = Engine.CreatePrefab("Rewards");
        rewardsRoot.transform.parent = contents.transform;
        GameObject element = Engine.CreatePrefab("RewardElement");
        Add<RewardElement>(element, "usePosition", false, "amountLabel", Add<TextMesh>(Child(element, "Amount")),
            "coinsIcon", Child(element, "Coins"), "abilityIcon", Child(element, "Ability"), "collectionItemIcon", Child(element, "Item"));
        CofferWindowSetupable setupable = Add<CofferWindowSetupable>(contents,
            "buttonOk", Add<ButtonEvent>(Child(contents, "Ok")), "buttonCancel", Add<ButtonEvent>(Child(contents, "Cancel")),
            "cofferPicture", Add<ShowHideObject>(Child(contents, "Picture"), "usePosition", false),
            "keyOnButton", Add<ShowHideObject>(Child(contents, "Key"), "usePosition", false),
            "rewardElementPrefab", element, "rewardsRoot", rewardsRoot.transform,
            "rewards", new List<RewardRandom> { reward });

        GameObject chest = new GameObject("Chest");
        chest.AddComponent<BoxCollider>();
        return Add<Coffer>(chest, "windowPrefab", window, "windowContensPrefab", setupable, "cofferType", rank);
    }

    static void Hit(Level level, Coffer chest)
    {
        chest.gameObject.SendMessage("OnCollisionEnter",
            new Collision(level.ball.collider, Vector3.forward, new ContactPoint(chest.transform.position, -Vector3.forward, level.ball.collider)));
        Frames(1);
    }

    static void Tap(ButtonEvent button)
    {
        button.gameObject.SendMessage("Fire");
    }

    [Fact]
    public void ChestOpenedWithAKeyOfItsRankGivesARewardAndUsesTheKey()
    {
        Persistence.UnlockAbility(EAbility.Stop);
        Persistence.SetMoney(0);
        RewardRandom silver = new RewardRandom();
        silver.chestRank = ERank.Silver;
        silver.coinsMin = silver.coinsMax = 50;
        silver.abilitiesMin = silver.abilitiesMax = 2;
        silver.collectionItemChance = -1f;
        CofferKey key = null;
        Coffer chest = null;
        Level level = BuildLevel(l =>
        {
            key = Pickup<CofferKey>(new Vector3(0, 0, 2), "keyType", ERank.Silver);
            chest = Chest(ERank.Silver, silver);
        });
        Shoot(level);
        Touch(level, key);
        Assert.Equal(1, Persistence.GetKeysCount(ERank.Silver));

        Hit(level, chest);
        CofferWindowSetupable window = GameObject.FindObjectOfType<CofferWindowSetupable>();
        Assert.True(WindowBase.AnyWindowActive());
        Assert.True(GameTime.isPaused);
        Tap((ButtonEvent)Engine.Get(window, "buttonOk"));
        Frames(30);                                          // the key turns: 0.5 s of real time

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
        Persistence.AddKey(ERank.Bronze);
        RewardRandom gold = new RewardRandom();
        gold.chestRank = ERank.Gold;
        gold.coinsMin = gold.coinsMax = 500;
        Coffer chest = null;
        Level level = BuildLevel(l => chest = Chest(ERank.Gold, gold));
        int money = Persistence.GetMoney();
        Shoot(level);

        Hit(level, chest);
        CofferWindowSetupable window = GameObject.FindObjectOfType<CofferWindowSetupable>();
        Tap((ButtonEvent)Engine.Get(window, "buttonOk"));
        Frames(30);
        Assert.Equal(1, Persistence.GetKeysCount(ERank.Bronze));
        Assert.Equal(money, Persistence.GetMoney());

        Tap((ButtonEvent)Engine.Get(window, "buttonCancel"));
        Frames(30);
        Assert.False(WindowBase.AnyWindowActive());
        Assert.True(chest.gameObject.activeSelf);
    }
}
