// Part of the host's book scene: the decorations and effects, as the scene file held them.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a grid of decoration objects under one root and sets each one's scripts and fields. Decor
/// makes a named child of the root at local (x, 0, z). Its generic form can also add an Animation
/// whose looping clips are named by a space-separated list, each clip as long as the matching
/// number, and then adds the component T. Shown gives an object an empty mesh and its own
/// shaderless material so a renderer exists for scripts that need one. Build assigns the root
/// before any Decor call, so that order must stay.
/// </summary>
static class Decorations
{
    /// <summary>
    /// Parent of every Decor object; assigned at the start of Build.
    /// </summary>
    static Transform root;

    public static void Build()
    {
        root = new GameObject("decorations").transform;
        // Moves the whole grid 100 along x; every Decor position below is local to this root.
        root.position = new Vector3(100f, 0f, 0f);

        // Two clips, "sideLook" lasting 2 and "idle" lasting 1; the first becomes the default
        // clip.
        Decor<Belka_animation>("belka", 0, 0, "sideLook idle", 2f, 1f);

        GameObject crab = Decor<krabik_move_animation>("krabik", 3, 0, "move hide", 1f, 1f).gameObject;
        Scenes.SceneChild(crab, "ps").AddComponent<ParticleSystem>();
        // The crab's target is an empty object five units to its right (x 3 to 8) on the same row.
        crab.GetComponent<krabik_move_animation>().toMove = Decor("krabik target", 8, 0).transform;

        Transform lake = Decor("lake", 0, 10).transform;
        // The clip lengths pair with the names in order: "swim" 1 and "dive" 4.733334.
        lebed_animation swan = Decor<lebed_animation>("lebed", 3, 10, "swim dive", 1f, 4.733334f);
        swan.speed = 6f;
        swan.target = lake;
        swan.minTime2dive = 2;
        swan.maxTime2dive = 6;
        // Three clips, so three lengths: idle 1, swim 1, turn 0.7.
        utka_animation duck = Decor<utka_animation>("utka", -3, 10, "idle swim turn", 1f, 1f, 0.7f);
        duck.speed = 20f;
        duck.target = lake;

        GameObject butterfly = Decor<butterFly_anim>("butterfly", 0, 4, "idle", 1f).gameObject;
        // Shown returns the renderer on the object it was given, so butterfly_color lands on the
        // butterfly itself.
        Shown(butterfly).gameObject.AddComponent<butterfly_color>();

        leaf_path leaves = Decor<ParticleSystem>("leaves", 6, 4).gameObject.AddComponent<leaf_path>();
        leaves.radius = 1f;
        leaves.angle = 50f;
        leaves.EmitterWave = true;
        emitter_rotation spinner = Decor<ParticleSystem>("emitter", 9, 4).gameObject.AddComponent<emitter_rotation>();
        spinner.speed = 2f;
        Scenes.SceneChild(spinner.gameObject, "upright").AddComponent<SetRotation>().eulerAngles = new Vector3(0f, 90f, 0f);

        float x = 0;
        // The pre-increment places the six objects at x = 2, 4, 6, 8, 10 and 12, and each gets a
        // renderer before its script is added.
        foreach (Type type in new[] { typeof(glow), typeof(glow_alpha), typeof(glow_offset), typeof(glow_offset_2), typeof(texturescroller), typeof(texturescrollerx) })
            Shown(Decor(type.Name, x += 2, 8)).gameObject.AddComponent(type);

        go_move_direction mover = Decor<go_move_direction>("mover", 0, -4);
        mover.X = 0.01f;
        Follow follow = Decor<Follow>("follower", 0, -4);
        follow.target = mover.transform;
        follow.followPosition = true;
        follow.positionOffset = Vector3.up;
        AnimateTrailRotation trail = Decor<AnimateTrailRotation>("trail rotation", 3, -4);
        trail.Z = 2;
        trail.destroyTime = -1;
        Renderer fade = Shown(Decor("fade", 6, -4));
        // Shown made a new material for this object, so the tint affects only this one.
        fade.sharedMaterial.SetColor("_TintColor", Color.white);
        fade.gameObject.AddComponent<AnimateFade>();
        Decor<ScalePulsator>("pulsator", 9, -4);
        ScaleExtender extender = Decor<ScaleExtender>("extender", 12, -4);
        Scenes.SceneChild(extender.gameObject, "part 1");
        Scenes.SceneChild(extender.gameObject, "part 2");
        // Engine.Set hands back the component it was given, so magnitude is set on the same
        // SinusRotate.
        Engine.Set(Decor<SinusRotate>("sinus", 15, -4), "frequency", new Vector3(0f, 0f, 2f)).magnitude = new Vector3(0f, 0f, 15f);

        InstanceColorScript tinted = Shown(Decor("instance color", 0, -8)).gameObject.AddComponent<InstanceColorScript>();
        tinted.color = Color.green;
        Shown(Scenes.SceneChild(tinted.gameObject, "part"));
        Shown(Decor("color to shader", 3, -8)).gameObject.AddComponent<ColorToShader>().col = Color.cyan;
        Engine.Set(Shown(Decor("render queue", 6, -8)).gameObject.AddComponent<MaterialRenderQueue>(), "renderQueue", 3100);
        GameObject combined = Decor<StaticCombiner>("combined", 9, -8).gameObject;
        Shown(Scenes.SceneChild(combined, "static 1"));
        Shown(Scenes.SceneChild(combined, "static 2"));

        GameObject body = Decor<Rigidbody>("moving body", 0, -12).gameObject;
        // With gravity off, the body keeps moving at the set velocity.
        body.rigidbody.useGravity = false;
        body.rigidbody.velocity = new Vector3(2f, 0f, 1f);
        Scenes.SceneChild(body, "trail").AddComponent<ParticleSystem>().gameObject.AddComponent<ChangeParticlesOnSpeed>();
        Decor<BoxCollider>("ground", 4, -12).size = new Vector3(4f, 1f, 4f);
        GameObject dust = Decor<EmitIf>("dust", 4, -12).gameObject;
        // Lifts the dust 0.8 above the ground collider that shares its x and z.
        dust.transform.localPosition += Vector3.up * 0.8f;
        Engine.Set(dust.GetComponent<EmitIf>(), "ifOnGround", true);
        // A mask of 1 selects only layer 0, Unity's Default layer.
        Engine.Set(dust.GetComponent<EmitIf>(), "groundMask", (LayerMask)1);

        GameObject spawned = Engine.CreatePrefab("spawned");
        spawned.AddComponent<SphereCollider>();
        spawned.AddComponent<ScalePulsator>();
        // Two spawn points at x = 8 and 10, each offered the one prefab with probability 1.
        for (int i = 0; i < 2; i++)
        {
            RandomSpawnObjectParams choice = new RandomSpawnObjectParams();
            Engine.Set(choice, "prefab", spawned);
            Engine.Set(choice, "probability", 1f);
            Engine.Set(Decor<RandomSpawnObject>("spawn point " + i, 8 + 2 * i, -12), "objects", new[] { choice });
        }
        SpawnAndIgnoreCollisions spawner = Decor<SpawnAndIgnoreCollisions>("spawner", 12, -12);
        spawner.gameObject.AddComponent<BoxCollider>();
        spawner.prefab = spawned;
        Decor<CreateGoFromPrefab>("creator", 14, -12).prefab = spawned;
        Engine.Set(Engine.Set(Decor<InstantiateAtAwake>("instantiator", 16, -12), "prefab", spawned), "setAsParent", true);

        Engine.Set(Decor<DestroyAfter>("short lived", 0, -16), "lifeTime", 3f);
        ParticleSystem burst = Decor<ParticleSystem>("burst", 4, -16);
        // Each Set returns the particle system, so the calls chain into a single burst that does
        // not loop and lasts 1.
        Engine.Set(Engine.Set(Engine.Set(burst, "m_Loop", false), "m_Duration", 1f), "m_StartLifetime", 1f);
        burst.gameObject.AddComponent<DestroyAfterParticlesEnded>();
        // Created directly, so unlike the rest it is not under the root.
        new GameObject("kept", typeof(DontDestroyThisOnLoad));
        CustomDecorZDepth depth = Decor<CustomDecorZDepth>("custom depth", 6, -16);
        depth.minZDepth = 2f;
        depth.maxZDepth = 6f;
        Decor<MeshGenerator>("mesh generator", 8, -16);
        Engine.Set(Decor<SplashScreenSize>("splash", 10, -16), "centerOffset", new Vector3(1f, 0f, 0f));
        // Disabled, so it draws nothing; it serves only as ScaleToScreen's camera.
        Camera view = Decor<Camera>("decor camera", 12, -20);
        view.enabled = false;
        GameObject screen = Decor("screen sized", 12, -16);
        screen.transform.localScale = new Vector3(4f, 3f, 1f);
        Engine.Set(screen.AddComponent<ScaleToScreen>(), "targetCamera", view);
        Decor<AspectPositionCacher>("aspect cacher", 14, -16);
        Decor<HUDFPS>("hud fps", 16, -16);
    }

    static GameObject Decor(string name, float x, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = root;
        go.transform.localPosition = new Vector3(x, 0f, z);
        return go;
    }

    /// <summary>
    /// lengths is read at the same index as each clip name, so fewer lengths than names throws
    /// IndexOutOfRangeException; with no clip list, only T is added.
    /// </summary>
    static T Decor<T>(string name, float x, float z, string clips = null, params float[] lengths) where T : Component
    {
        GameObject go = Decor(name, x, z);
        if (clips != null)
        {
            Animation animation = go.AddComponent<Animation>();
            string[] names = clips.Split(' ');
            for (int i = 0; i < names.Length; i++)
            {
                AnimationClip clip = new AnimationClip { name = names[i], wrapMode = WrapMode.Loop };
                // A flat curve holding localScale.y at 1 from 0 to the given length fixes the
                // clip's length without changing the object.
                clip.SetCurve("", typeof(Transform), "localScale.y", AnimationCurve.Linear(0f, 1f, lengths[i], 1f));
                animation.AddClip(clip, names[i]);
                if (i == 0) animation.clip = clip;
            }
        }
        return go.AddComponent<T>();
    }

    static Renderer Shown(GameObject go)
    {
        // An empty mesh, so the object has a renderer but no geometry.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }
}
