/*
 * Covers the game's core data, mostly through the game's own static entry points and a few frames
 * of the engine: boot and session analytics, signed save records, translations, the balance
 * profile, the level catalogue, achievements and shop texts. Each test gets its own temporary data
 * folder, set after the base class's per-process folder and removed again in Dispose.
 * StatManager's queued messages serve as the analytics log, read in order through Analytics. Two
 * tests start the host twice over one folder, calling Engine.Reset and NewRun in between, so that
 * only what was written to disk carries over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Statistics.Utility;
using UnityEngine;
using Xunit;

/// <summary>
/// Boot, save data, localisation, balance configuration, level catalogue, achievements.
/// </summary>
public class CoreDataTests : EngineTestBase, IDisposable
{
    /// <summary>
    /// A new GUID per test instance, so no two tests share a folder even within one process, unlike
    /// the base class's DataFolder.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "core-data-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the base constructor, so this captures the path as it was
    /// before EngineTestBase points it at its own DataFolder.
    /// </summary>
    readonly string previousDataPath = Application.persistentDataPath;

    public CoreDataTests()
    {
        // Runs after the base constructor, replacing the base class's folder with this instance's
        // folder.
        Engine.SetDataPath(dataPath);
        // Translations are never fetched from a web page here.
        Application.internetReachability = NetworkReachability.NotReachable;
        AppConfig.GAME_WEB_PAGE = "http://127.0.0.1:9";
    }

    /// <summary>
    /// Each queued message's eventType cast to AnalyticEvent, in queue order, so assertions can
    /// compare exact sequences.
    /// </summary>
    static List<AnalyticEvent> Analytics()
    {
        return StatManager.Instance.messages.Select(m => (AnalyticEvent)m.eventType).ToList();
    }

    [Fact]
    public void BootInstantiatesTheManagersOnceAndReportsTheSessionToAnalytics()
    {
        Boot();

        // The boot parents ApplicationManager under the AppInitializator object.
        Assert.Same(UnityEngine.Object.FindObjectOfType<AppInitializator>().transform, ApplicationManager.Instance.transform.parent);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameTime>());
        Assert.True(PlayerPrefs.HasKey("installTime"));
        // Booting queues exactly these two events, in this order, and nothing else.
        Assert.Equal(new[] { AnalyticEvent.SessionStart, AnalyticEvent.RegisterDeviceInfo }, Analytics());
        Debug.LogWarning("written to the log file");
        // FileShare.ReadWrite lets this reader open the log even while another handle still has it
        // open for writing.
        using (var reader = new StreamReader(new FileStream(Path.Combine(dataPath, "log.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            Assert.Contains("Warning written to the log file", reader.ReadToEnd());

        // A Boot scene loaded again keeps the first managers.
        Application.LoadLevel("Boot");
        // Two frames let the reloaded scene's objects start before the count.
        Frames(2);
        // The second Boot scene must not leave a second ApplicationManager beside the first.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ApplicationManager>());

        // Update shows a pending achievement through the window manager.
        Achievement.ShowAchievement(EAchievement.Drown, 0);
        // One frame for Update to pick up the pending achievement.
        Frames(1);
        Assert.True(AchievementWindowManager.Instance.IsAchievementWindowActive);

        Engine.Pause(true);
        Engine.Pause(false);
        Engine.Quit();
        // Skip(2) drops the boot's SessionStart and RegisterDeviceInfo; showing the achievement
        // queues no event of its own here.
        Assert.Equal(new[] { AnalyticEvent.SessionPause, AnalyticEvent.SessionContinue, AnalyticEvent.SessionFinish }, Analytics().Skip(2));
    }

    [Fact]
    public void TheSessionStartTellsTheWholeHoursOfTheDevicesZone()
    {
        // Kept so the finally block can restore the process's zone for later tests.
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT-3");   // three hours east of UTC
        // TimeZoneInfo caches the local zone, so the cache is cleared for the new TZ to be read.
        TimeZoneInfo.ClearCachedData();
        try
        {
            Boot();
            // The first queued message is the session start; its parameters carry the offset as
            // whole hours, 3 here.
            Assert.Equal(3, ((Statistics.Parameters.SessionStartParameters)StatManager.Instance.messages[0].parameters).timezone);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    // A start of the host over the data folder, as the program runs it: the first scene, the boot's managers, the book.
    void HostStart()
    {
        Engine.SetDataPath(dataPath);
        Scenes.Register();
        Application.LoadLevel(Scenes.FirstScene);
        // Waits up to 100 frames for the first scene to create SceneManager; the next line needs
        // the instance.
        for (int i = 0; i < 100 && SceneManager.Instance == null; i++) Frames(1);
        SceneManager.Instance.LoadMainMenuAsync();
        Frames(2);
    }

    // The game saves coins, level scores and the comics seen without PlayerPrefs.Save: the engine writes them at quit.
    [Fact]
    public void WhatAStartEarnedIsThereAtTheNextStartOverTheSameDataFolder()
    {
        // On a first start over an empty folder the Start comic plays.
        HostStart();
        Assert.True(ComicsController.IsActive);
        // Steps up to 1000 frames until the comic ends, after which it counts as played.
        for (int i = 0; i < 1000 && ComicsController.IsActive; i++) Frames(1);
        Assert.True(Persistence.IsComicsPlayed(EComics.Start));
        // A level won, as its finish records it.
        Persistence.ImproveLevelStats(0, 0, 2100, false);
        Persistence.AddMoney(300);
        // Read back after adding, so the comparison below holds whatever the starting money was.
        int money = Persistence.GetMoney();
        Engine.Quit();

        // Reset clears the world and NewRun clears the game's statics; the data folder stays, so
        // only what Quit wrote survives.
        Engine.Reset();
        NewRun();
        HostStart();
        // The comic recorded as played is not shown at the second start.
        Assert.False(ComicsController.IsActive);
        Assert.Equal(money, Persistence.GetMoney());
        Assert.Equal(2100, Persistence.GetScoreStatus(0, 0).score);
    }

    [Fact]
    public void MoneyAndScoresAreSignedWithTheDeviceIdAndATamperedRecordIsRefused()
    {
        // Empty prefs give the profile's starting money.
        Assert.Equal(Profile.StartMoney, Persistence.GetMoney());
        Persistence.SetMoney(250);
        Assert.Equal(250, Persistence.GetMoney());
        // The money record keeps its value in plain digits at index 16, after a 16-character
        // prefix.
        string signed = PlayerPrefs.GetString("featherHash");
        Assert.Equal("250", signed.Substring(16, 3));

        // Only the digits change; prefix and tail are kept, so the rest of the record no longer
        // matches the value.
        PlayerPrefs.SetString("featherHash", signed.Substring(0, 16) + "999" + signed.Substring(19));
        // A refused record reads as 0, and a second read refuses it again.
        Assert.Equal(0, Persistence.GetMoney());
        Assert.Equal(0, Persistence.GetMoney());

        // A record signed on another device does not verify here.
        Engine.SetStatic(typeof(Persistence), "cachedDeviceIdentifier", "device-a");
        Persistence.SetMoney(500);
        Persistence.SetScoreStatus(0, 0, new ScoreStatus(2500, 40, false));
        // A score of 2500 on level 0-0 is worth two stars.
        Assert.Equal(2, Persistence.GetStars(0, 0));
        Engine.SetStatic(typeof(Persistence), "cachedDeviceIdentifier", "device-b");
        // Under the other id the money, the played mark and the stars all read as empty.
        Assert.Equal(0, Persistence.GetMoney());
        Assert.False(Persistence.IsLevelPlayed(0, 0));
        Assert.Equal(0, Persistence.GetStars(0, 0));

        Persistence.SetScoreStatus(0, 1, new ScoreStatus(3100, 40, true));
        Assert.Equal(3100, Persistence.GetScoreStatus(0, 1).score);
        // The level record's key is tier, colon, level, then "levelStatus".
        string key = "0:1levelStatus", stored = PlayerPrefs.GetString(key);
        // The score digits are changed only in front of the record's last 33 characters, which
        // stay as stored.
        PlayerPrefs.SetString(key, stored.Substring(0, stored.Length - 33).Replace("3100", "9100") + stored.Substring(stored.Length - 33));
        Assert.Equal(0, Persistence.GetScoreStatus(0, 1).score);
        Assert.Equal(0, Persistence.GetStars(0, 1));
    }

    [Fact]
    public void ImprovedLevelStatsKeepTheBestScoreAndTheOneHitFlag()
    {
        // The second call brings a lower score and no one-hit flag; the record keeps 2200 and
        // true.
        Persistence.ImproveLevelStats(0, 2, 2200, true);
        ScoreStatus status = Persistence.ImproveLevelStats(0, 2, 1200, false);

        Assert.Equal(2200, status.score);
        Assert.True(status.passedInOneHit);
        Assert.Equal(2, Persistence.GetStars(0, 2));
        // LastFinished names the level last passed to ImproveLevelStats.
        Assert.Equal(new LevelAndTier(0, 2), Persistence.LastFinished);
    }

    [Fact]
    public void BuiltInTextsAnswerPerLanguageAndAShippedOrSavedTranslationReplacesThem()
    {
        Text.InitTranslations();
        // The shipped English file replaced the built-in one: it also has the achievements' texts.
        Assert.Equal("Achievement unlocked!", Text.Get(EText.AchievementUnlocked));
        Assert.Equal("Long Shot II", Text.GetAchievement(EAchievement.LongShot, 1).text);
        // Loading the shipped English file stores its version, 1, under the file's name.
        Assert.Equal(1, PlayerPrefs.GetInt("English_version.txt"));
        // Tier and level indexes are zero-based; the label shows them one-based, so (0, 4) reads
        // "1-5".
        Assert.Equal("Level 1-5", Text.LevelNumberString(0, 4));
        Assert.Equal(string.Empty, Text.Get(EText.None));

        Engine.SetStatic(typeof(Text), "currLang", new Locale("Russian"));
        Assert.Equal("магазин", Text.Get(EText.MainMenuShop));
        Engine.SetStatic(typeof(Text), "currLang", new Locale("German"));
        Assert.Equal("Shop", Text.Get(EText.MainMenuShop));

        // A newer translation saved in the prefs wins over the shipped file.
        PlayerPrefs.SetString("English.txt", "__language=English\nOk=Okay then//sure\n");
        // Version 5 is above the shipped file's 1, so the saved text is loaded instead.
        PlayerPrefs.SetInt("English_version.txt", 5);
        Text.InitTranslations();
        Assert.Equal("Okay then\nsure", Text.Get(EText.Ok));
        // A key the saved file lacks answers with the key's own name, not with the shipped text.
        Assert.Equal("MainMenuShop", Text.Get(EText.MainMenuShop));

        // With the saved text and its version gone, the next load answers "Ok" again.
        PlayerPrefs.DeleteAll();
        Text.InitTranslations();
        Assert.Equal("Ok", Text.Get(EText.Ok));
    }

    [Fact]
    public void ASavedTranslationKeepsEachSizeWithItsTextAndEachDescriptionWithItsLevel()
    {
        // A "__size" line gives the size multiplier of the entry named before its suffix;
        // "__achievementdesc" entries are kept per tier index.
        PlayerPrefs.SetString("English.txt", "__language=English\nOk=Okay\n"
            + "__level_lite_00_04=Hill\n__level_lite_00_04__size=1.25\n"
            + "__comics_Start=Once\n__comics_Start__size=0.8\n"
            + "__achievement_Bouncy_0=Nobody\n__achievementdesc_Bouncy_0=Nothing\n"
            + "__achievementdesc_Rikochet_0=Bounce once\n__achievementdesc_Rikochet_1=Bounce more\n");
        PlayerPrefs.SetInt("English_version.txt", 5);
        Text.InitTranslations();

        Assert.Equal("Okay", Text.Get(EText.Ok));
        Assert.Equal("Hill", Text.Level(0, 4).text);
        Assert.Equal(1.25f, Text.Level(0, 4).sizeMultiplier);
        Assert.Equal(0.8f, Text.GetComics(EComics.Start).sizeMultiplier);
        Assert.Equal("Bounce once", Text.GetAchievementDesc(EAchievement.Rikochet, 0).text);
        Assert.Equal("Bounce more", Text.GetAchievementDesc(EAchievement.Rikochet, 1).text);
    }

    [Fact]
    public void LocalizedTextSetsItsLabelUnlessItHasNoText()
    {
        Text.InitTranslations();
        TextMesh play = null, own = null;
        // The LocalizedText on Play has its text field set to MainMenuPlay; the one on Own keeps
        // the default field and must leave the typed label alone.
        Engine.Build(() =>
        {
            play = new GameObject("Play", typeof(TextMesh)).GetComponent<TextMesh>();
            Engine.Set(play.gameObject.AddComponent<LocalizedText>(), "text", EText.MainMenuPlay);
            own = new GameObject("Own", typeof(TextMesh)).GetComponent<TextMesh>();
            own.text = "as typed";
            own.gameObject.AddComponent<LocalizedText>();
        });

        Assert.Equal("Play!", play.text);
        Assert.Equal("as typed", own.text);
    }

    [Fact]
    public void ProfileAnswersFromASavedConfigurationUnlessItDoesNotParse()
    {
        // A saved configuration under the cached key; Profile reads its startMoney in place of the
        // shipped value.
        ConfigGroup.ConfigGroupSerialized saved = new ConfigGroup.ConfigGroupSerialized { configName = "7", startMoney = 777 };
        PlayerPrefs.SetString(ConfigGroup.GetCachedKey(), saved.Serialize());
        Assert.Equal(777, Profile.StartMoney);

        // A saved configuration that does not parse falls back to the shipped one.
        Engine.Reset();
        PlayerPrefs.SetString(ConfigGroup.GetCachedKey(), "{ not json");
        Assert.Equal(100, Profile.StartMoney);
    }

    [Fact]
    public void LevelCatalogueListsTheFreeEditionsTiersWithFixedIndexes()
    {
        // Four tiers of twelve and one of six make the 54 levels below.
        Assert.Equal(new[] { 12, 12, 12, 12, 6 }, DataScript.Tiers.Select(t => t.levels.Count));
        Assert.Equal(54, DataScript.AllLevels.Count);
        // "t2-03" is tier index 1, level index 2.
        DataScript.LevelInfo level = DataScript.GetLevelInfo("t2-03");
        Assert.Equal(1, level.tierIndex);
        Assert.Equal(2, level.levelIndex);
        // The global index counts earlier tiers whole: 1 × 12 + 2 = 14.
        Assert.Equal(14, DataScript.GetGlobalLevelIndex(1, 2));
        // Index 53, the last level, falls in tier 4, which holds indexes 48 to 53.
        Assert.Equal(4, DataScript.GetTierIndexFromLevelIndex(53));
        Assert.Equal("RabbitFlight", DataScript.Tiers[3].miniGame.assetName);
        Assert.Null(DataScript.Tiers[0].miniGame);
        Assert.Equal(3, DataScript.KeyPartCounts["skinrambo"]);
        // The last suit-part threshold equals six per level over all 54 levels, 324.
        Assert.Equal(54 * 6, Persistence.SUIT_PART_THRESHOLDS.Last());
    }

    [Fact]
    public void LevelsOpenOneAfterAnotherAndTheFreeTiersWaitForTheFirstTier()
    {
        Assert.False(Persistence.IsLevelLocked(0, 0));
        // Each level opens only once the level before it has a score.
        Assert.True(Persistence.IsLevelLocked(0, 1));
        Persistence.SetScoreStatus(0, 0, new ScoreStatus(1000, 10, false));
        Assert.False(Persistence.IsLevelLocked(0, 1));
        Assert.True(Persistence.IsLevelLocked(0, 2));
        // Tier 2 stays locked until the last level of tier 0, index 11, has a score.
        Assert.True(Persistence.IsLevelLocked(2, 0));

        Persistence.SetScoreStatus(0, 11, new ScoreStatus(1000, 10, false));
        Assert.False(Persistence.IsLevelLocked(2, 0));
        // Opening tier 2 opens only its first level.
        Assert.True(Persistence.IsLevelLocked(2, 1));
    }

    [Fact]
    public void AnAchievementTierPaysCoinsTellsAnalyticsAndIsShownInItsWindow()
    {
        Boot();
        // Inside a level whose HUD shows no message.
        GameObject level = Engine.CreatePrefab("Level");
        // A GameScript and its GameHUD are set through their backing fields so the achievement
        // code finds a current level.
        GameScript game = level.AddComponent<GameScript>();
        Engine.Set(game, "<Gui>k__BackingField", level.AddComponent<GameHUD>());
        Engine.SetStatic(typeof(GameScript), "<Instance>k__BackingField", game);
        Persistence.SetMoney(40);
        // Cleared so Analytics below only sees what the achievement adds.
        StatManager.Instance.messages.Clear();

        Achievement.Add(EAchievement.Rikochet, 4);
        // A value of 4 reaches no tier, so no coins.
        Assert.Equal(40, Persistence.GetMoney());
        Achievement.Add(EAchievement.Rikochet, 2);
        Achievement.Add(EAchievement.Rikochet, 1);

        // The total of 7 reaches the first tier, which pays 10: 40 + 10 = 50.
        Assert.Equal(50, Persistence.GetMoney());
        Assert.Equal(7f, Persistence.AchievementValue(EAchievement.Rikochet));
        Assert.Equal(1, Achievement.Level(EAchievement.Rikochet));
        Assert.Contains(AnalyticEvent.GetAchievement, Analytics());

        // One frame for the pending achievement to open its window.
        Frames(1);
        WindowAchievement window = UnityEngine.Object.FindObjectOfType<WindowAchievement>();
        Assert.NotNull(window);
        Assert.Equal("Ricochet I", window.transform.Find("nameLabel").GetComponent<TextMesh>().text);
        Assert.Equal("+10", window.transform.Find("coinsLabel").GetComponent<TextMesh>().text);
        Assert.True(AchievementWindowManager.Instance.IsAchievementWindowActive);

        // The window goes after its time, freeing the manager for the next one.
        Frames(100, 0.05f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<WindowAchievement>());
        Assert.False(AchievementWindowManager.Instance.IsAchievementWindowActive);
        Assert.False(Achievement.IsUnlockedPending());

        // A value that crosses the two tiers left at once pays both.
        Achievement.Add(EAchievement.Rikochet, 8);
        Assert.Equal(70, Persistence.GetMoney());
        Assert.Equal(3, Achievement.Level(EAchievement.Rikochet));
    }

    // The profile's count: tiers reached of the achievements that have tiers (fourteen, three tiers each).
    [Fact]
    public void TheProfileCountsTheReachedTiersOfTheAchievementsWithTiers()
    {
        Text.InitTranslations();
        // Together these two values reach three tiers in all, counted against 14 × 3 = 42.
        Persistence.SetAchievementValue(EAchievement.Rikochet, 10);
        Persistence.SetAchievementValue(EAchievement.Drown, 3);
        GameObject label = new GameObject("Achievements", typeof(TextMesh));
        label.AddComponent<TextMeshFormatter>().charactersPerLine = 40;
        label.AddComponent<SetAmountAchievements>().text = EText.Achievements_0_1;
        // Two frames for the label's components to write the count.
        Frames(2);

        Assert.Equal("Achievements: 3/42", label.GetComponent<TextMesh>().text);
        Assert.DoesNotContain(Engine.Log, l => l.Contains("Achievement not found"));
    }

    // What the ability cloud and the skin unlock message show: the English name and description of each item of the host's shop.
    [Fact]
    public void EveryShopItemHasItsEnglishNameAndDescription()
    {
        // The boot creates ShopItemManager, whose database lists the skins and abilities.
        Boot();
        ShopItemDatabase database = ShopItemManager.Instance.ShopItemDatabase;
        TextMesh name = new GameObject("Name").AddComponent<TextMesh>(), description = new GameObject("Description").AddComponent<TextMesh>();
        foreach (ShopItem item in database.skins.Concat(database.abilities))
        {
            // Both labels are cleared before each item, so a filled label comes from this item
            // alone.
            name.text = description.text = null;
            Text.SetItemNameAndDesc(item.uniqueIdentifier, name, description);
            Assert.NotEmpty(name.text);
            Assert.NotEmpty(description.text);
        }

        // No log line mentioning a shop item may appear while the texts are looked up.
        Assert.DoesNotContain(Engine.Log, l => l.Contains("shop item"));
    }

    /// <summary>
    /// The class lists IDisposable again, so the interface call reaches this method and not the
    /// base one it hides; base.Dispose still runs first to reset the engine.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        Engine.SetDataPath(previousDataPath);
        // The folder is deleted with its contents; an IOException is ignored, leaving it in the
        // temp folder.
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
