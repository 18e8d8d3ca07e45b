// The scenes, as the engine's loader would build them from the scene files (which did not ship): the objects
// and the serialized fields that the game's scripts expect.
using Statistics.Utility;
using UnityEngine;

static class Scenes
{
    const int UILayer = 5;

    public static void Register()
    {
        Engine.RegisterScene("Boot", Boot);
        Engine.RegisterScene("FlippyBook", Book);
    }

    /// <summary>The first scene: the initializer whose manager prefab carries the persistent managers.</summary>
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
        manager.AddComponent<ShopItemDatabase>();
        manager.AddComponent<ShopItemManager>();
        manager.AddComponent<AchievementWindowManager>().achievementWindowTemplate = AchievementWindow();
        SceneManager scenes = manager.AddComponent<SceneManager>();
        GameObject screen = Child(manager, "LoadingScreen");
        ProgressQuadController bar = Child(screen, "Bar").AddComponent<ProgressQuadController>();
        foreach (string part in new[] { "back", "border", "progressLine" })
        {
            GameObject quad = Child(bar.gameObject, part);
            quad.AddComponent<MeshFilter>();
            quad.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            Engine.Set(bar, part, quad);
        }
        Engine.Set(bar, "textMesh", Label(bar.gameObject, "Text"));
        screen.SetActive(false);
        Engine.Set(scenes, "loadingScreen", screen);
        Engine.Set(scenes, "loadingBar", bar);
        Engine.Set(scenes, "windowPrefab", Engine.CreatePrefab("Window").AddComponent<WindowBase>());
        return manager;
    }

    static WindowAchievement AchievementWindow()
    {
        GameObject window = Engine.CreatePrefab("AchievementWindow");
        WindowAchievement achievement = window.AddComponent<WindowAchievement>();
        foreach (string label in new[] { "titleLabel", "nameLabel", "coinsLabel" }) Engine.Set(achievement, label, Label(window, label));
        return achievement;
    }

    /// <summary>The book menu: the book resting on the main menu, a spread a section, turned by a swipe.</summary>
    static void Book()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        GameObject book = new GameObject("book");
        BookMesh mesh = book.AddComponent<BookMesh>();
        BookSpreadsSetup spreads = book.AddComponent<BookSpreadsSetup>();
        book.AddComponent<RandomSoundLoop>();
        book.AddComponent<SwipeRecognizer>();
        GameObject root = new GameObject("spreads");
        root.transform.parent = book.transform;
        EBookSection[] sections = { EBookSection.ComicsIntro, EBookSection.MainMenu, EBookSection.Yard, EBookSection.Park, EBookSection.Shop };
        for (int i = 0; i < sections.Length; i++)
        {
            GameObject go = SceneChild(root, "spread " + i);
            PageSpreadSetup spread = go.AddComponent<PageSpreadSetup>();
            spread.section = sections[i];
            spread.left = SceneChild(go, "left").AddComponent<PageSpreadSide>();
            spread.right = SceneChild(go, "right").AddComponent<PageSpreadSide>();
        }
        Engine.Set(spreads, "spreadsRoot", root.transform);
        Engine.Set(spreads, "defaultMaterial", new Material((Shader)null));
        Engine.Set(spreads, "defaultChildMaterial", new Material((Shader)null));
        Engine.Set(mesh, "pageSpread", new CurrentPageSpread(1));
        Engine.Set(mesh, "defaultPageMaterial", new Material((Shader)null));
        Engine.Set(mesh, "bookCover", SceneChild(book, "cover").AddComponent<BookCoverMesh>());
        Engine.Set(mesh, "bookEdge", SceneChild(book, "edge").AddComponent<BookEdgeMesh>());
        Decorations.Build();
    }

    static GameObject SceneChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>A child of a prefab: part of the prefab, outside the scene.</summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.layer = UILayer;
        go.transform.parent = parent.transform;
        return go;
    }

    static TextMesh Label(GameObject parent, string name)
    {
        TextMesh text = Child(parent, name).AddComponent<TextMesh>();
        text.font = new Font("Arial");
        return text;
    }
}
