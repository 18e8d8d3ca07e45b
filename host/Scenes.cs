// The scenes, as the engine's loader would build them from the scene files (which did not ship): the objects
// and the serialized fields that the game's scripts expect.
using Statistics.Utility;
using UnityEngine;

internal static class Scenes
{
    /// <summary>The project's layers (the names Constants.Layers and LayerManager use).</summary>
    internal const int UILayer = 5, BallLayer = 8, BallInputLayer = 9, FeatherLayer = 10, VisualGroundLayer = 11,
        MenuBookUILayer = 12, MenuBookRenderTextureLayer = 13, IgnoreCollisionWithBallLayer = 14, FakeBallLayer = 15;

    /// <summary>The project's settings (its layer names) and every scene the game loads.</summary>
    public static void Register()
    {
        Engine.SetLayerName(UILayer, Constants.Layers.UI);
        Engine.SetLayerName(BallLayer, Constants.Layers.BALL);
        Engine.SetLayerName(BallInputLayer, Constants.Layers.BALL_INPUT_COLLIDER);
        Engine.SetLayerName(FeatherLayer, Constants.Layers.FEATHER);
        Engine.SetLayerName(VisualGroundLayer, Constants.Layers.VISUAL_GROUND);
        Engine.SetLayerName(MenuBookUILayer, Constants.Layers.MENU_BOOK_UI);
        Engine.SetLayerName(MenuBookRenderTextureLayer, Constants.Layers.MENU_BOOK_RENDER_TEXTURE);
        Engine.SetLayerName(IgnoreCollisionWithBallLayer, Constants.Layers.IGNORE_COLLISION_WITH_BALL);
        Engine.SetLayerName(FakeBallLayer, "FakeBall");
        Engine.RegisterScene(FirstScene, First);
        Engine.RegisterScene("Boot", Boot);
        Engine.RegisterScene("FlippyBook", BookScene.Build);
        LevelScenes.Register();
        MinigameScenes.Register();
    }

    /// <summary>The scene the player starts in: the check of the expansion data, which then loads "Boot".</summary>
    internal const string FirstScene = "ObbCheck";

    static void First()
    {
        new GameObject("ObbDowloaderManager").AddComponent<ObbDowloaderManager>();
    }

    /// <summary>The boot scene: the initializer whose manager prefab carries the persistent managers.</summary>
    static void Boot()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        new GameObject("InputDirector", typeof(InputDirector));
        AppInitializator initializator = new GameObject("AppInitializator").AddComponent<AppInitializator>();
        Engine.Set(initializator, "managerPrefab", ManagerPrefab());
    }

    static GameObject ManagerPrefab()
    {
        GameObject manager = Engine.CreatePrefab("ApplicationManager");
        manager.AddComponent<TimeManager>();
        manager.AddComponent<ConfigGroup>();
        manager.AddComponent<ApplicationManager>();
        manager.AddComponent<StatSender>();
        manager.AddComponent<AudioManager>();
        ShopDatabase(manager.AddComponent<ShopItemDatabase>());
        manager.AddComponent<ShopItemManager>();
        manager.AddComponent<AchievementWindowManager>().achievementWindowTemplate = AchievementWindow();
        SceneManager scenes = manager.AddComponent<SceneManager>();
        GameObject screen = Child(manager, "LoadingScreen");
        ProgressQuadController bar = Child(screen, "Bar").AddComponent<ProgressQuadController>();
        foreach (string part in new[] { "back", "border", "progressLine" })
        {
            GameObject quad = Child(bar.gameObject, part);
            quad.AddComponent<MeshFilter>();
            Drawn(quad);
            Engine.Set(bar, part, quad);
        }
        Engine.Set(bar, "textMesh", Label(bar.gameObject, "Text"));
        screen.SetActive(false);
        Engine.Set(scenes, "loadingScreen", screen);
        Engine.Set(scenes, "loadingBar", bar);
        Engine.Set(scenes, "windowPrefab", Engine.CreatePrefab("Window").AddComponent<WindowBase>());
        Engine.Set(scenes, "messageWindowPrefab", MessageWindow());
        manager.AddComponent<InappController>();
        return manager;
    }

    /// <summary>
    /// The shop's catalogue: the skins (their locks as the shipped configuration has them, with tiers and levels
    /// counted from 0) and the activated abilities, by the identifiers that the configuration prices. Extras stay
    /// empty: the configuration prices no passive item, and nothing in the game buys one.
    /// </summary>
    static void ShopDatabase(ShopItemDatabase database)
    {
        object[] skins =
        {
            "skin0", ESkinLockType.None, 0, 0, "skin1", ESkinLockType.None, 0, 0, "skin2", ESkinLockType.None, 0, 0,
            "skin3", ESkinLockType.None, 0, 0, "skin8ball", ESkinLockType.LevelPassed, 0, 11,
            "skinBlackBird", ESkinLockType.LevelPassed, 1, 11, "skinrambo", ESkinLockType.KeyPartsCollected, 0, 0,
            "skinzombie", ESkinLockType.KeyPartsCollected, 0, 0, "skin4", ESkinLockType.None, 0, 0,
            "skinBarbie", ESkinLockType.None, 0, 0, "skineplacebo", ESkinLockType.None, 0, 0,
            "skinsmiley", ESkinLockType.CollectionCompleted, 0, 0, "skinpurpledino", ESkinLockType.AchievementUnlocked, (int)EAchievement.Rikochet, 10,
            "skingreendino", ESkinLockType.AchievementUnlocked, (int)EAchievement.FeathersCollected, 300, "skinSingleStar", ESkinLockType.None, 0, 0,
            "skinfootball", ESkinLockType.None, 0, 0, "skinSunFlower", ESkinLockType.None, 0, 0, "skinPlay", ESkinLockType.None, 0, 0,
            "skinbluestarcloud", ESkinLockType.None, 0, 0, "skinblush", ESkinLockType.None, 0, 0, "skinPeach", ESkinLockType.None, 0, 0,
            "skinrogers", ESkinLockType.None, 0, 0, "skinOrganic", ESkinLockType.None, 0, 0,
            "skinCristmassball", ESkinLockType.None, 0, 0, "skinCristmassballRed", ESkinLockType.None, 0, 0,
        };
        for (int i = 0; i < skins.Length; i += 4)
        {
            ShopSkinData data = new ShopSkinData { material = new Material((Shader)null), lockType = (ESkinLockType)skins[i + 1] };
            // An achievement lock names its achievement in the tier's place.
            if (data.lockType == ESkinLockType.AchievementUnlocked) data.lockAchievement = (EAchievement)(int)skins[i + 2];
            else data.lockTier = (int)skins[i + 2];
            data.lockLevel = (int)skins[i + 3];
            database.skins.Add(new ShopItem { uniqueIdentifier = (string)skins[i], type = ShopItemDatabase.ShopItemType.Skin, skinData = data });
        }
        foreach (EAbility ability in new[] { EAbility.Stop, EAbility.Thrust, EAbility.Float, EAbility.Iron, EAbility.Magnet })
            database.abilities.Add(new ShopItem { uniqueIdentifier = ability.ToString(), type = ShopItemDatabase.ShopItemType.ActivatedAbility, ability = ability });
    }

    /// <summary>The contents of the scene manager's modal windows: title, text, an OK and a Cancel button.</summary>
    static MessageWindowSetupable MessageWindow()
    {
        GameObject go = Engine.CreatePrefab("MessageWindow");
        go.layer = UILayer;
        MessageWindowSetupable window = go.AddComponent<MessageWindowSetupable>();
        Engine.Set(window, "title", Label(go, "Title"));
        Engine.Set(window, "text", Label(go, "Text"));
        float x = -3;
        foreach (string button in new[] { "Ok", "Cancel" })
        {
            GameObject b = Child(go, button);
            b.transform.localPosition = new Vector3(x, 0, 0);
            b.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
            Engine.Set(window, "button" + button, b.AddComponent<ButtonEvent>());
            Engine.Set(window, button.ToLower() + "Caption", Label(b, "Caption"));
            x += 6;
        }
        return window;
    }

    static WindowAchievement AchievementWindow()
    {
        GameObject window = Engine.CreatePrefab("AchievementWindow");
        WindowAchievement achievement = window.AddComponent<WindowAchievement>();
        foreach (string label in new[] { "titleLabel", "nameLabel", "coinsLabel" }) Engine.Set(achievement, label, Label(window, label));
        return achievement;
    }

    /// <summary>A scene object under a parent, at the parent's place (as a scene file's child without an offset).</summary>
    internal static GameObject SceneChild(GameObject parent, string name)
    {
        return Placed(new GameObject(name), parent);
    }

    /// <summary>A child of a prefab: part of the prefab, outside the scene, at the parent's place.</summary>
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.layer = UILayer;
        return Placed(go, parent);
    }

    /// <summary>The engine keeps an object's place in the world when it is given a parent; the scene file's don't.</summary>
    static GameObject Placed(GameObject go, GameObject parent)
    {
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    /// <summary>A label as the scenes have it: a text mesh with its font, drawn by a mesh renderer.</summary>
    internal static TextMesh Label(GameObject parent, string name)
    {
        return Lettered(Child(parent, name));
    }

    /// <summary>The object made a label: a text mesh with its font, drawn by a mesh renderer.</summary>
    internal static TextMesh Lettered(GameObject go)
    {
        Drawn(go);
        TextMesh text = go.AddComponent<TextMesh>();
        text.font = new Font("Arial");
        return text;
    }

    /// <summary>A script with its serialized fields, given as name, value pairs.</summary>
    internal static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Engine.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    internal static MeshRenderer Drawn(GameObject go)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }

    /// <summary>The camera that the HUD and the modal windows are seen and tapped through, looking down z at the UI layer.</summary>
    internal static Camera UICamera(GameObject go)
    {
        go.tag = "UICamera";
        Camera camera = Add<Camera>(go, "ortho", true);
        camera.orthographicSize = 10;
        camera.cullingMask = 1 << UILayer;
        return camera;
    }

    /// <summary>A show/hide mover that only tracks its state (no poses to move).</summary>
    internal static ShowHideObject Mover(GameObject parent, string name)
    {
        return Add<ShowHideObject>(Child(parent, name), "usePosition", false);
    }
}
