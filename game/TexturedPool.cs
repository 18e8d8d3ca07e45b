/*
 * Loads comic page textures from Resources on demand and unloads them later, and holds the
 * achievement page layouts and materials for the scene. Awake creates one texture slot array per
 * comic tier, sized by that tier's name list, and publishes the instance. GetTextureComics then
 * fills a tier's slots from COMICS_PATH plus each name. UnloadComicsAfterTime waits the given
 * number of seconds and then unloads the loaded comic textures across all tiers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TexturedPool : MonoBehaviour 
{
    public Material achievementsDetailMaterial;
    public List<Material> itemMaterial = new List<Material>();

    [SerializeField]
    Material comicsMaterial;
    public static string COMICS_PATH = "comicses/";
    public static string ACHIEVEMENTS_PATH = "achievements/";
    private float timeUnloadComics;
    [SerializeField]
    NameCollectionTexture[] nameComices;
    private TextureCollection[] comicsPage;

    public List<TurnAchievementPagePool> achievementPages = new List<TurnAchievementPagePool>();

    public static TexturedPool Instance
    {
        get;
        private set;
    }
    public Texture GetTextureOnName(string name)
    {
        Texture texture;
        texture = Resources.Load(name) as Texture;
        return texture;
    }

    public void SetComicsMaterial(string textureName)
    {
        comicsMaterial.mainTexture = Resources.Load(COMICS_PATH + textureName) as Texture;
    }
    public Texture[] GetTextureComics(int indexTier)
    {
        int tCountPage = nameComices[indexTier].name.Length;
        for (int i = 0; i < tCountPage; ++i)
        {
            // Loads every page again on each call, overwriting the earlier references in the same
            // slots.
            comicsPage[indexTier].textures[i] = Resources.Load(COMICS_PATH + nameComices[indexTier].name[i]) as Texture;
        }

        return comicsPage[indexTier].textures;
    }

    public void UnloadAllTextures()
    {
        for (int i = 0; i < comicsPage.Length; i++)
        {
            if (comicsPage[i] != null)
            {
                if (comicsPage[i].textures != null)
                {
                    for (int j = 0; j < comicsPage[i].textures.Length; j++)
                    {
                        // The slot arrays keep their references after unloading; a later
                        // GetTextureComics call loads into them again.
                        Resources.UnloadAsset(comicsPage[i].textures[j]);
                    }
                }
            }
        }
    }

    public void UnloadComicsAfterTime(float time)
    {
        // The coroutine reads this field as soon as it starts, so each call keeps its own delay.
        timeUnloadComics = time;
       StartCoroutine(UnloadComics());
    }

    IEnumerator UnloadComics()
    {
        yield return new WaitForSeconds(timeUnloadComics);
        UnloadAllTextures();
        StopCoroutine("UnloadComics");
    }

    [Serializable]
    class TextureCollection
    {
        public Texture[] textures;
    }
    [Serializable]
    class NameCollectionTexture
    {
        public string[] name;
    }

    void Awake()
    {
        // Each Awake overwrites Instance, so the most recently awakened pool is the one returned.
        Instance = this;
       comicsPage = new TextureCollection[nameComices.Length];
       for (int i = 0; i < comicsPage.Length; i++)
       {
           comicsPage[i] = new TextureCollection();
           comicsPage[i].textures = new Texture[nameComices[i].name.Length];
       }
    }
}
