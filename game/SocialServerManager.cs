/*
 * Routes the game's social calls through SocialConnection, calling its Init before each request. A
 * Facebook login is attempted only once SocialConnection reports it is inited, otherwise the
 * caller hears false at once. Achievements are passed on without that check. Each EAchievement
 * value maps to the SocialConnection.PostAchievement method of the same name, together with its
 * Game Center id.
 */
using System;
using Social;

/// <summary>
/// The game's way to its social services: the Facebook login its windows offer, and achievements
/// posted to Game Center. SocialConnection is set up on first use.
/// </summary>
public static class SocialServerManager
{
    /// <summary>
    /// Tells onLogin about a failure at once when Facebook has not finished starting.
    /// </summary>
    public static void LoginFacebook(Action<bool> onLogin = null)
    {
        // Runs on every call, and the login is then gated by IsInited, so a call made before setup
        // has finished reports false instead of waiting.
        Init();
        if (SocialConnection.IsInited)
        {
            // onLogin is handed on as given, null included.
            SocialConnection.Login(onLogin);
        }
        else if (onLogin != null)
        {
            // With a null callback a login that is not ready ends silently.
            onLogin(false);
        }
    }

    public static void PostAchievement(EAchievement achievement, string gamecenterAchievementId)
    {
        Init();
        // Fourteen values are mapped; any other value falls out of the switch and posts nothing.
        switch (achievement)
        {
            case EAchievement.TotalDistance:
                SocialConnection.PostAchievement.TotalDistance(gamecenterAchievementId);
                break;
            case EAchievement.Rikochet:
                SocialConnection.PostAchievement.Rikochet(gamecenterAchievementId);
                break;
            case EAchievement.Skins:
                SocialConnection.PostAchievement.Skins(gamecenterAchievementId);
                break;
            case EAchievement.Deaths:
                SocialConnection.PostAchievement.Deaths(gamecenterAchievementId);
                break;
            case EAchievement.Drown:
                SocialConnection.PostAchievement.Drown(gamecenterAchievementId);
                break;
            case EAchievement.WaterBounces:
                SocialConnection.PostAchievement.WaterBounces(gamecenterAchievementId);
                break;
            case EAchievement.FeathersCollected:
                SocialConnection.PostAchievement.FeathersCollected(gamecenterAchievementId);
                break;
            case EAchievement.CollectionItems:
                SocialConnection.PostAchievement.CollectionItems(gamecenterAchievementId);
                break;
            case EAchievement.LocationsOpen:
                SocialConnection.PostAchievement.LocationsOpen(gamecenterAchievementId);
                break;
            case EAchievement.Tricker:
                SocialConnection.PostAchievement.Tricker(gamecenterAchievementId);
                break;
            case EAchievement.OneHitPass:
                SocialConnection.PostAchievement.OneHitPass(gamecenterAchievementId);
                break;
            case EAchievement.EpicSpeed:
                SocialConnection.PostAchievement.EpicSpeed(gamecenterAchievementId);
                break;
            case EAchievement.LongShot:
                SocialConnection.PostAchievement.LongShot(gamecenterAchievementId);
                break;
            case EAchievement.AirDistance:
                SocialConnection.PostAchievement.AirDistance(gamecenterAchievementId);
                break;
        }
    }

    /// <summary>
    /// Shared by both public entry points, so neither can skip setup.
    /// </summary>
    static void Init()
    {
        // No callback is passed, so nothing here waits for setup to finish.
        SocialConnection.Init(null);
    }
}
