/*
 * Runs the game's statistics sender, server client and social sign-in against a local GameServer
 * that records each request by method. The tests check what is sent, in which batches and after
 * which waits. StatManager queues analytics messages and StatSender drains them. Without a
 * session, a send logs in first; after a failure, the sender waits its fail interval and resends
 * the failed batch ahead of new messages. The constructor clears the cached Facebook and Game
 * Center connections so each sign-in starts afresh, and Engine.Run and StepUntil advance game time
 * until the expected requests arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ServerInteraction;
using Social;
using Social.Facebook;
using Social.GameCenter;
using Statistics;
using Statistics.Utility;
using UnityEngine;
using Xunit;

public class AnalyticsServerTests : EngineTestBase
{
    public AnalyticsServerTests()
    {
        Engine.SetStatic(typeof(SocialConnection), "fb", null);
        Engine.SetStatic(typeof(SocialConnection), "gc", null);
        SocialConnection.IsInited = false;
    }

    static List<GameServer.Request> Arrived(GameServer server, string method)
    {
        // Recorded requests for one endpoint, in arrival order.
        return server.Received.Where(r => r.Method == method).ToList();
    }

    static StatSender StartSender()
    {
        StatSender sender = null;
        Engine.Build(() => sender = new GameObject("Managers").AddComponent<StatSender>());
        return sender;
    }

    static int Queued
    {
        // Messages still waiting in the statistics queue.
        get { return StatManager.Instance.messages.Count; }
    }

    [Fact]
    public void AnalyticsEventsReachTheServerAsOneBatchUnderTheirJsonNames()
    {
        using (GameServer server = StartServer())
        {
            StartSender();
            Analytics.StartLevel(1, 4);
            Analytics.Action(7, 9, new Dictionary<string, string> { { "button", "play" } });

            // No session yet: the first send waits the fail interval, then logs in.
            Engine.Run(9f, 0.1f);
            Assert.Equal(2, Queued);
            StepUntil(() => Arrived(server, "analytics").Count == 1);

            // One batch carries both events, after the login request, and empties the queue.
            Assert.Equal(0, Queued);
            Assert.Equal("login", server.Received[0].Method);
            GameServer.Request batch = Arrived(server, "analytics")[0];
            Assert.Equal(Server.Sid, batch.Sid);
            JsonElement[] events = JsonDocument.Parse(batch.Body).RootElement.EnumerateArray().ToArray();
            Assert.Equal(2, events.Length);
            // The events keep their order: the level start comes first with location 1 and level
            // 4, then the action with its button parameter.
            Assert.Equal(701, events[0].GetProperty("event_type").GetInt32());
            Assert.True(events[0].TryGetProperty("time", out _));
            JsonElement start = events[0].GetProperty("params");
            Assert.Equal(1, start.GetProperty("location").GetInt32());
            Assert.Equal(4, start.GetProperty("location_level").GetInt32());
            Assert.True(start.TryGetProperty("level", out _));
            Assert.Equal(Server.SessionNumber, start.GetProperty("session_number").GetString());
            Assert.Equal(20, events[1].GetProperty("event_type").GetInt32());
            Assert.Equal("play", events[1].GetProperty("params").GetProperty("target_params").GetProperty("button").GetString());
        }
    }

    [Fact]
    public void AfterAFailedSendTheNextComesAfterTheFailIntervalWithTheFailedBatchAhead()
    {
        StatSender sender = StartSender();
        GameServer first = StartServer();
        Analytics.LevelUp();
        StepUntil(() => Arrived(first, "analytics").Count == 1);
        first.Stop();

        // With the first server stopped, this send fails and sets wasFail.
        Analytics.LevelUp();
        StepUntil(() => (bool)Engine.Get(sender, "wasFail"));
        // After 1.2 s a new server starts; 8 s later both events are still queued, and then one
        // batch carries them.
        Engine.Run(1.2f, 0.1f);

        using (GameServer second = StartServer())
        {
            Analytics.GetDailyBonus(3, 50);
            Engine.Run(8f, 0.1f);
            Assert.Equal(2, Queued);
            StepUntil(() => Arrived(second, "analytics").Count == 1);

            JsonElement[] events = JsonDocument.Parse(Arrived(second, "analytics")[0].Body).RootElement.EnumerateArray().ToArray();
            // The failed batch's event comes ahead of the new one in a single request, after which
            // wasFail clears.
            Assert.Equal(new[] { 7, 710 }, events.Select(e => e.GetProperty("event_type").GetInt32()));
            StepUntil(() => !(bool)Engine.Get(sender, "wasFail"));
        }
    }

    [Fact]
    public void WithoutAServerRequestsFailAndTheNextOneLogsInAgain()
    {
        // A server that is started and then stopped leaves a URL with nothing behind it, so the
        // score send fails and no session is kept.
        GameServer gone = GameServer.Start();
        AppConfig.SERVER_URL = gone.BaseUrl;
        gone.Stop();
        bool? sent = null;
        Server.SendScore(1, 1, 10, 5, 1, ok => sent = ok);
        StepUntil(() => sent != null);
        Assert.False(sent.Value);
        Assert.False(Server.IsLogin);

        using (GameServer server = StartServer())
        {
            sent = null;
            // The send logs in first, then posts SendScore(2, 5, 1234, 40, 3) as tier 2, level 5,
            // score 1234, time 40, shots 3.
            Server.SendScore(2, 5, 1234, 40, 3, ok => sent = ok);
            StepUntil(() => sent != null);
            Assert.True(sent.Value);
            Assert.True(Server.IsLogin);
            Assert.Equal(new[] { "login", "score" }, server.Received.Select(r => r.Method));
            JsonElement score = JsonDocument.Parse(Arrived(server, "score").Single().Body).RootElement;
            Assert.Equal(2, score.GetProperty("tier").GetInt32());
            Assert.Equal(5, score.GetProperty("level").GetInt32());
            Assert.Equal(1234, score.GetProperty("score").GetInt32());
            Assert.Equal(40, score.GetProperty("time").GetInt32());
            Assert.Equal(3, score.GetProperty("shots").GetInt32());
        }
    }

    [Fact]
    public async Task FriendsResultsAreAskedInPartsAndJoined()
    {
        using (GameServer server = StartServer())
        using (HttpClient client = new HttpClient())
        {
            // Three results are posted under another session: f7 and f420 on tier 1 level 2, and
            // f8 on level 3.
            foreach (string friend in new[] { "{\"tier\":1,\"level\":2,\"score\":500,\"social_id\":\"f7\"}",
                                              "{\"tier\":1,\"level\":2,\"score\":900,\"social_id\":\"f420\"}",
                                              "{\"tier\":1,\"level\":3,\"score\":999,\"social_id\":\"f8\"}" })
            {
                (await client.PostAsync(server.BaseUrl + "/score?sid=other", new StringContent(friend, Encoding.UTF8))).Dispose();
            }
            // The 450 ids f0 to f449 are asked for in parts of at most 200, so 200, 200 and 50.
            // Only results on tier 1 level 2 come back, which leaves out f8's level-3 score.
            string[] ids = Enumerable.Range(0, 450).Select(i => "f" + i).ToArray();

            Dictionary<string, int> results = null;
            Server.GetFriendResultsForLevel(1, 2, ids, r => results = r);
            StepUntil(() => results != null);

            Assert.Equal(new Dictionary<string, int> { { "f7", 500 }, { "f420", 900 } }, results);
            int[] asked = Arrived(server, "friends_results")
                .Select(r => JsonDocument.Parse(r.Body).RootElement.GetProperty("ids").GetArrayLength()).ToArray();
            Assert.Equal(new[] { 200, 200, 50 }, asked);
        }
    }

    [Fact]
    public void FacebookLoginFailsAndTheCallbackIsTold()
    {
        List<bool> told = new List<bool>();
        int loggedIn = 0;
        Action onLoggedIn = () => loggedIn++;
        SocialConnection.OnFacebookLoggedIn += onLoggedIn;
        try
        {
            // Login fails in the harness. The callback gets false once, the logged-in event never
            // fires, and the Game Center sign-in fails too.
            SocialServerManager.LoginFacebook(told.Add);
        }
        finally
        {
            SocialConnection.OnFacebookLoggedIn -= onLoggedIn;
        }

        Assert.Equal(new[] { false }, told);
        Assert.Equal(0, loggedIn);
        Assert.False(SocialConnection.IsFacebookLoggedIn);
        Assert.Contains(Engine.Log, l => l.Contains("Facebook login failed"));
        Assert.Contains(Engine.Log, l => l.Contains("Failed to authenticate to gamecenter"));
    }

    [Fact]
    public void LoggedOutFacebookGivesNoFriendsAndInvitesNobody()
    {
        // After the failed sign-in, friend results come back empty, no friends are counted,
        // inviting queues no statistics, and logout still calls back.
        SocialServerManager.LoginFacebook();
        Dictionary<FacebookFriend, int> results = null;
        SocialConnection.GetResultForLevel(0, 1, r => results = r);
        SocialConnection.InviteFriends();
        bool loggedOut = false;
        SocialConnection.Logout(() => loggedOut = true);

        Assert.Empty(results);
        Assert.Equal(0, SocialConnection.GetFriendCount());
        Assert.Empty(StatManager.Instance.messages);
        Assert.True(loggedOut);
    }

    static IList CachedAchievements(GameCenterIntegration gc)
    {
        return (IList)Engine.Get(gc, "cachedAchievements");
    }

    static string[] Cached(GameCenterIntegration gc)
    {
        return CachedAchievements(gc).Cast<object>().Select(a => Engine.Get(a, "achievementId") + ":" + Engine.Get(a, "progress")).ToArray();
    }

    [Fact]
    public void AGameCenterAchievementIsCachedOfflineWhenSignInFails()
    {
        SocialServerManager.LoginFacebook();
        // Posting while Game Center is signed out keeps the achievement in the cache at progress
        // 100.
        SocialServerManager.PostAchievement(EAchievement.Rikochet, "rikochet_1");

        // The non-public static gc field is read by reflection to reach the cache.
        GameCenterIntegration gc = (GameCenterIntegration)typeof(SocialConnection).GetField("gc", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal(new[] { "rikochet_1:100" }, Cached(gc));
        Assert.Contains(Engine.Log, l => l.Contains("while not logged in"));
    }

    // Tiers reached while signed out are cached, and the cache is saved: the next start's sign-in has them back.
    [Fact]
    public void TheOfflineCacheIsSavedAndComesBackAtTheNextStart()
    {
        // One id for each achievement level from 0 to ACHIEVEMENT_LEVEL − 1, all posted while
        // signed out; Quit then saves the cache.
        string[] tiers = Enumerable.Range(0, AchievementPool.ACHIEVEMENT_LEVEL).Select(level => AppConfig.GamecenterAchievementId(EAchievement.Rikochet, level)).ToArray();
        foreach (string tier in tiers) SocialServerManager.PostAchievement(EAchievement.Rikochet, tier);
        Engine.Quit();

        // The next start: the save data as this run left them.
        Engine.Reset();
        // With the same data folder and fresh connections, the sign-in reads the cache back with
        // every tier at 100, in posting order.
        Engine.SetDataPath(DataFolder);
        Engine.SetStatic(typeof(SocialConnection), "gc", null);
        SocialConnection.IsInited = false;
        SocialServerManager.LoginFacebook();

        GameCenterIntegration gc = (GameCenterIntegration)typeof(SocialConnection).GetField("gc", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal(tiers.Select(t => t + ":100"), Cached(gc));
    }
}
