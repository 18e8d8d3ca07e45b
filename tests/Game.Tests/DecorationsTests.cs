/*
 * Covers three scene decorations. Several random spawn points together produce a single prefab. A
 * timed destroyer can be scheduled to end its object before its lifetime runs out. A texture
 * scroller moves the offset of its renderer's own material copy over time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DecorationsTests : EngineTestBase
{
    [Fact]
    public void OneRandomSpawnPointOfTheSceneSpawnsItsPrefabThere()
    {
        GameObject prefab = Engine.CreatePrefab("Mushroom");
        Vector3[] points = { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0) };
        Engine.Build(() =>
        {
            foreach (Vector3 point in points)
            {
                // Every entry has probability 1, so the single spawn asserted below cannot come
                // from chance. It comes from the scene's points yielding only one spawn between
                // them.
                RandomSpawnObjectParams entry = Engine.Set(Engine.Set(new RandomSpawnObjectParams(), "prefab", prefab), "probability", 1f);
                RandomSpawnObject spawner = new GameObject("Spawn point").AddComponent<RandomSpawnObject>();
                spawner.transform.position = point;
                Engine.Set(spawner, "objects", new[] { entry });
            }
        });
        Frames(2);

        // Instantiate names each copy "Mushroom(Clone)", which is how the spawned objects are told
        // apart from the prefab.
        GameObject[] spawned = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == "Mushroom(Clone)").ToArray();
        Assert.Single(spawned);
        Assert.Contains(spawned[0].transform.position, points);
    }

    [Fact]
    public void DestroyAfterEndsItsObjectAtTheEarlierOfLifeTimeAndSchedule()
    {
        DestroyAfter keeps = Engine.Set(new GameObject("Smoke").AddComponent<DestroyAfter>(), "lifeTime", 1f);
        DestroyAfter scheduled = Engine.Set(new GameObject("Spark").AddComponent<DestroyAfter>(), "lifeTime", 1f);
        Frames(1, 0.1f);
        // Scheduled at 0.1 s with a 0.3 s delay, Spark ends at about 0.4 s. Five more frames reach
        // 0.6 s, still short of the 1 s lifetime that Smoke keeps.
        scheduled.SheduleDestuction(0.3f);
        Frames(5, 0.1f);
        // A destroyed Unity object converts to false, so these check whether each object still
        // exists.
        Assert.True(keeps);
        Assert.False(scheduled);
        // Six more frames reach 1.2 s, past Smoke's lifetime.
        Frames(6, 0.1f);
        Assert.False(keeps);
    }

    [Fact]
    public void TextureScrollerMovesItsOwnMaterialsOffsetBySpeedTimesTime()
    {
        Material shared = new Material((Shader)null);
        GameObject water = new GameObject("Water", typeof(MeshRenderer));
        water.renderer.sharedMaterial = shared;
        texturescroller scroller = water.AddComponent<texturescroller>();
        scroller.speed = 0.5f;
        Frames(20, 0.1f);

        // Twenty frames of 0.1 s at speed 0.5 move the main texture's y offset to 1.0.
        Assert.Equal(1f, water.renderer.sharedMaterial.GetTextureOffset("_MainTex").y, 3);
        // The renderer now holds its own material, so the originally shared one keeps a zero
        // offset.
        Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));
    }
}
