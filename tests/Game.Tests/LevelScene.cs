using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's scene as the level tests build it: the level's GameScript with its ball, ball control, HUD (with
/// the abilities panel) and their parts, as the scene's prefabs hold them.
/// </summary>
internal static class LevelScene
{
    internal class Level
    {
        public GameScript game;
        public BallBehavior ball;
        public AbilitiesPanel panel;
        public AbilitiesController abilities { get { return game.abilitiesController; } }
    }

    internal static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Engine.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    /// <summary>A part of a prefab.</summary>
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>A label as the scene has it: a text mesh with its font, drawn by a mesh renderer.</summary>
    internal static TextMesh Label(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        Drawn(go);
        TextMesh text = go.AddComponent<TextMesh>();
        text.font = new Font("HUD");
        return text;
    }

    internal static MeshRenderer Drawn(GameObject go)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }

    internal static GameObject Icon(string name)
    {
        GameObject icon = Engine.CreatePrefab(name);
        Add<GameHUDCollectionItem>(icon, "icon", Drawn(Child(icon, "Quad")));
        return icon;
    }

    /// <summary>The HUD's pictures of tier 0's collection.</summary>
    internal static GameObject CollectionIcons()
    {
        GameObject go = Engine.CreatePrefab("CollectionIcons");
        GameCollectionIcons.TierIcons tier = new GameCollectionIcons.TierIcons();
        for (int i = 0; i < 5; i++)
        {
            tier.collected.Add(new Texture2D(1, 1));
            tier.unCollected.Add(new Texture2D(1, 1));
        }
        Add<GameCollectionIcons>(go, "tiers", new List<GameCollectionIcons.TierIcons> { tier });
        return go;
    }

    /// <summary>A show/hide mover that only tracks its state (no poses to move).</summary>
    internal static ShowHideObject Mover(GameObject parent, string name)
    {
        return Add<ShowHideObject>(Child(parent, name), "usePosition", false);
    }

    internal static FillStarUI Star(GameObject parent, string name)
    {
        GameObject star = Child(parent, name);
        return Add<FillStarUI>(star, "fill", Add<GuiSlicedTexture>(Child(star, "Fill")));
    }

    internal static GameObject BallPrefab()
    {
        GameObject model = Engine.CreatePrefab("Model");
        Drawn(Child(model, "egg_bottom003"));
        Drawn(Child(model, "egg_top003"));
        Child(model, "bird003");
        Child(model, "bird_shadow");

        GameObject lifebuoy = Engine.CreatePrefab("Lifebuoy");
        Add<LifebuoyController>(lifebuoy, "model", Child(lifebuoy, "Ring"));
        GameObject iron = Engine.CreatePrefab("IronEgg");
        Drawn(Child(iron, "Shell"));
        Add<IronEggController>(iron);

        GameObject ball = Engine.CreatePrefab("Ball");
        ball.AddComponent<Rigidbody>();
        Add<SphereCollider>(ball).radius = 0.5f;
        ball.AddComponent<AudioSource>();
        GameObject characterGo = Child(ball, "Character");
        var idle = new[] { new AnimationNameAndSound("idle", null) };
        BallCharacter character = Add<BallCharacter>(characterGo, "modelPrefab", model, "LifebuoyPrefab", lifebuoy,
            "IronEggPrefab", iron, "magnetEffectPrefab", Engine.CreatePrefab("MagnetEffect"),
            "animIdle", idle, "animOutIdle", idle);
        Add<BallBehavior>(ball, "character", character, "touchCollider", ball.GetComponent<SphereCollider>());
        Add<CharacterAbilityEffects>(ball, "ironMass", 5f, "floatMass", 0.5f);
        Add<FeatherMagnet>(Child(ball, "FeatherMagnet"));
        return ball;
    }

    internal static GameObject PanelPrefab()
    {
        GameObject panel = Engine.CreatePrefab("AbilitiesPanel");
        GameObject springRoot = Child(panel, "Buttons");
        Add<ButtonAbility>(Child(springRoot, "OpenClose"), "ability", EAbility.None);
        foreach (EAbility a in new[] { EAbility.Jump, EAbility.Stop, EAbility.Thrust, EAbility.Float, EAbility.Iron, EAbility.Magnet })
        {
            GameObject b = Child(springRoot, ((int)a) + a.ToString());
            Add<ButtonAbility>(b, "ability", a, "countLabel", Label(b, "Count"));
        }
        GameObject background = Child(panel, "Background");
        background.AddComponent<MeshFilter>();
        Add<AbilitiesPanel>(panel, "usePosition", false, "show", Child(panel, "Shown").transform, "springRoot", springRoot.transform,
            "backgroundWhite", Add<GUITextureStretched>(background),
            "helpsButtonShowHide", Mover(panel, "Helps"),
            "helpsButton", Add<ButtonMessage>(Child(panel, "HelpsButton")));
        return panel;
    }

    internal static GameObject HudPrefab()
    {
        GameObject hud = Engine.CreatePrefab("HUD");
        CollectionIcons().transform.parent = hud.transform;
        Camera uiCamera = Add<Camera>(Child(hud, "UICamera"));

        GameObject points = Child(hud, "Points");
        PointsUIManager pointsUI = Add<PointsUIManager>(points, "pointsLabel", Label(points, "Label"),
            "finalPointsTransform", Child(points, "Final").transform,
            "star1", Star(points, "Star1"), "star2", Star(points, "Star2"), "star3", Star(points, "Star3"));

        GameObject ui = Child(hud, "InGameUI");
        InGameUIController inGame = Add<InGameUIController>(ui, "abilityPanelPrefab", PanelPrefab(),
            "pauseButton", Mover(ui, "Pause"),
            "featherLabel", Label(ui, "Feathers").gameObject.AddComponent<TextMeshFormatter>(),
            "keyPartLabel", Label(ui, "KeyParts").gameObject.AddComponent<TextMeshFormatter>(),
            "keyPartsRoot", Child(ui, "KeyPartsRoot"),
            "pointsUIManager", pointsUI,
            "taskIconUIManager", Add<TaskIconUIManager>(Child(ui, "Tasks"),
                "collectionItemIconPrefab", Icon("CollectionIcon"), "superfeatherIconPrefab", Icon("SuperfeatherIcon")));

        GameObject tip = Child(hud, "ToolTip");
        GameObject combo = Child(hud, "Combo");
        Add<GameHUD>(hud, "uiCamera", uiCamera, "inGameUI", inGame,
            "pauseMenu", Mover(hud, "PauseMenu"), "levelTitle", Mover(hud, "LevelTitle"),
            "levelTitleLabel", Label(hud, "LevelTitleLabel"),
            "toolTip", Add<ToolTipController>(tip, "tooltip", Label(tip, "Text"), "shadowTooltip", Label(tip, "Shadow")),
            "combo", Add<ComboAnimation>(combo, "comboLabel", Label(combo, "Label"),
                "comboTickSource", Add<AudioSource>(Child(combo, "Tick")), "comboToPointSource", Add<AudioSource>(Child(combo, "ToPoint"))),
            "messageCloud", Mover(hud, "MessageCloud"));
        return hud;
    }

    /// <summary>The managers the boot scene leaves alive, the level's camera and its start point.</summary>
    internal static void ManagersCameraAndStart()
    {
        new GameObject("TimeManager").AddComponent<TimeManager>();
        new GameObject("InputDirector").AddComponent<InputDirector>();
        new GameObject("SceneManager").AddComponent<SceneManager>();
        new GameObject("Director").tag = "Director";
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraScript>();
        new GameObject("Start").tag = "Respawn";
    }
}
