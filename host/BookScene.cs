// The book menu's scene ("FlippyBook"), as the engine's loader would build it from the scene file (which did not
// ship): the book, its spreads and what stands on them.
using UnityEngine;

internal static class BookScene
{
    /// <summary>The book menu: the book resting on the main menu, a spread a section, turned by a swipe.</summary>
    internal static void Build()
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
        EBookSection[] sections = { EBookSection.ComicsIntro, EBookSection.MainMenu, EBookSection.Yard, EBookSection.Park,
            EBookSection.ShopSkins, EBookSection.ShopAbilities, EBookSection.ShopCoins, EBookSection.ProfileInvitation, EBookSection.ProfileAchievements };
        for (int i = 0; i < sections.Length; i++)
        {
            GameObject go = Scenes.SceneChild(root, "spread " + i);
            PageSpreadSetup spread = go.AddComponent<PageSpreadSetup>();
            spread.section = sections[i];
            spread.left = Scenes.SceneChild(go, "left").AddComponent<PageSpreadSide>();
            spread.right = Scenes.SceneChild(go, "right").AddComponent<PageSpreadSide>();
            BookPages.Fill(spread);
        }
        Engine.Set(spreads, "spreadsRoot", root.transform);
        Engine.Set(spreads, "defaultMaterial", new Material((Shader)null));
        Engine.Set(spreads, "defaultChildMaterial", new Material((Shader)null));
        Engine.Set(mesh, "pageSpread", new CurrentPageSpread(1));
        Engine.Set(mesh, "defaultPageMaterial", new Material((Shader)null));
        Engine.Set(mesh, "bookCover", Scenes.SceneChild(book, "cover").AddComponent<BookCoverMesh>());
        Engine.Set(mesh, "bookEdge", Scenes.SceneChild(book, "edge").AddComponent<BookEdgeMesh>());
        BookPages.Build(book);
        Decorations.Build();
    }

}
