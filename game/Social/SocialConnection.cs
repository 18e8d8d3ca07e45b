/*
 * Static entry point that combines the Facebook and Game Center integrations. Init creates both
 * and waits for the Facebook init callback before setting IsInited; Login and GetResultForLevel
 * refuse to work until then. Login starts Facebook login and Game Center authentication together;
 * a successful Facebook login raises OnFacebookLoggedIn, and a Facebook logout raises
 * OnFacebookLoggedOut. Profile picture and name fall back to local defaults when the Facebook
 * profile is unavailable. Friend results come from the server for friends marked as playing and
 * are mapped back to FacebookFriend objects; the nested PostAchievement class forwards Game Center
 * achievement ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Social.Facebook;
using Facebook;
using Social.GameCenter;
using System.Linq;
using ServerInteraction;

namespace Social
{
    public static class SocialConnection
    {
        public static bool isDebug;

        /// <summary>
        /// Raised after the caller's logout callback, only when a Facebook logout actually ran.
        /// </summary>
        public static event Action OnFacebookLoggedOut;
        /// <summary>
        /// Raised after the onLogin callback, only when Facebook login succeeds.
        /// </summary>
        public static event Action OnFacebookLoggedIn;

        /// <summary>
        /// Both integrations stay null until Init runs.
        /// </summary>
        static FacebookIntegration fb;
        static GameCenterIntegration gc;
        static Func<FacebookFriend, string> li;

        // texture2D from Facebook profile picture or default texture if we can't get it
        public static Texture Picture
        {
            // Looks in three places, in order: the in-memory Facebook picture, the picture saved
            // to file for FB.UserId, and the "defaultAvatar" resource.
            get
            {
                if (fb != null && fb.me != null && IsFacebookLoggedIn)
                {
                    Texture2D tx = fb.me.picture;
                    // if we can get picture from facebook then we return it
                    if (tx != null)
                        return fb.me.picture;
                    // reading from file otherwise
                    tx = FacebookUtil.GetPictureFromFile(FB.UserId);
                    if (tx != null)
                        return tx;
                }
                return Resources.Load<Texture>("defaultAvatar");
            }
        }

        public static string Name
        {
            // Each missing precondition is logged before the name stored under "FacebookName" is
            // returned, or the fixed default if none is stored.
            get
            {
                if (fb != null && fb.me != null && IsFacebookLoggedIn)
                {
                    return fb.me.name;
                }
                if (fb == null)
                    Debug.LogWarning("fb is null");
                else if (fb.me == null)
                    Debug.LogWarning("fb.me is null");
                if (!IsFacebookLoggedIn)
                {
                    Debug.LogWarning("You can't get name without loggin to facebook");
                }
                return PlayerPrefs.GetString("FacebookName", "Mr Chicken");
            }
        }

        public static string GameCenterId
        {
            get
            {
                // Null before Init or while Game Center is not authenticated.
                return gc != null && gc.IsLoggedIn ? UnityEngine.Social.localUser.id : null;
            }
        }

        public static bool IsFacebookLoggedIn
        {
            get
            {
                return FB.IsLoggedIn;
            }
        }

        public static bool IsGameCenterLoggedIn
        {
            get
            {
                // False before Init because gc is still null.
                return gc != null && gc.IsLoggedIn;
            }
        }

        public static bool IsInited { get; set; }

        public static void Login(Action<bool> onLogin)
        {
            // Before Init, onLogin is never invoked.
            if (!IsInited)
            {
                Debug.Log("You should call Init() before Login()");
                return;
            }
            fb.Login((x) =>
            {
                // The caller's callback runs before the OnFacebookLoggedIn event fires.
                if (onLogin != null)
                    onLogin(x);
                else
                    Debug.LogWarning("onLogin is null!");
                if (x)
                    OnFacebookLogin();
            });
            // Game Center authentication starts at once, without waiting for the Facebook result;
            // gc.Login does nothing if already authenticated.
            gc.Login();
        }

        public static int GetFriendCount()
        {
            int friendCount = 0;
            // Returns 0 when not logged in, and also when friend details are still loading.
            if (!FB.IsLoggedIn)
            {
                return friendCount;
            }

            if (fb.me != null && fb.me.friendManager.detailedInfoLoadedForAllFriends)
            {
                var facebookFriendProfileManager = fb.me.friendManager;
                friendCount = facebookFriendProfileManager.facebookFriends.Count;
            }
            return friendCount;
        }

        static void LoadFriendsDetailDescription(Action<bool> onFriendLoaded)
        {
            fb.LoadDetailedFriendsDescription(onFriendLoaded);
        }

        public static void GetResultForLevel(int tier, int level, System.Action<Dictionary<FacebookFriend, int>> onGetResultForLevel)
        {
            if (onGetResultForLevel == null)
            {
                // Every other path reports its outcome through the callback, so there is no way to
                // answer without one.
                Debug.LogWarning("Callback onGetResultForLevel is null. You will not get any results if callback is null");
                return;
            }
            // Reporting an empty dictionary lets callers treat "not ready" like "no results".
            if (!IsInited)
            {
                Debug.Log("You should call Init() before Login");
                onGetResultForLevel(new Dictionary<FacebookFriend, int>());
                return;
            }
            if (!IsFacebookLoggedIn)
            {
                Debug.Log("You should call Login to facebook before trying to get friend results");
                onGetResultForLevel(new Dictionary<FacebookFriend, int>());
                return;
            }
            if (fb.me == null)
            {
                Debug.Log("You should load your profile");
                return;
            }
            if (fb.me.friendManager.detailedInfoLoadedForAllFriends)
            {
                var fpm = fb.me.friendManager;
                var playingFriends = fpm.PlayingFriends;
                // Only friends marked as playing are sent to the server.
                var playingFriendsIds = playingFriends.Select(fId => fId.facebookId).ToArray();
                if (playingFriendsIds.Length > 0)
                {
                    Server.GetFriendResultsForLevel(tier, level, playingFriendsIds, (score) =>
                    {
                        Dictionary<FacebookFriend, int> answer = new Dictionary<FacebookFriend, int>();
                        foreach (var s in score)
                        {
                            // Server keys with no matching known friend are dropped from the
                            // answer.
                            var friend = fpm.GetById(s.Key);
                            if (friend != null)
                                answer[friend] = s.Value;
                        }
                        onGetResultForLevel(answer);
                    });
                }
            }
            else
            {
                // Loads friend details and then retries itself once all are loaded; otherwise the
                // callback gets an empty dictionary.
                LoadFriendsDetailDescription((x) =>
                {
                    // Checking detailedInfoLoadedForAllFriends again stops an endless cycle: if a
                    // load reports success but details are still incomplete, the caller gets an
                    // empty result instead of another reload.
                    if (x && fb.me != null && fb.me.friendManager.detailedInfoLoadedForAllFriends)
                        GetResultForLevel(tier, level, onGetResultForLevel);
                    else
                        onGetResultForLevel(new Dictionary<FacebookFriend, int>());
                });
            }
        }

        public static void Init(Action onInit)
        {
            // A repeated call invokes onInit at once and keeps the existing integrations.
            if (IsInited)
            {
                if (onInit != null)
                    onInit();
                return;
            }

            fb = new FacebookIntegration();
            // Creating gc here loads the saved achievement cache before Facebook init finishes.
            gc = new GameCenterIntegration();
            fb.Init(() =>
            {
                // Set before onInit runs, so code inside onInit sees IsInited as true.
                IsInited = true;
                if (onInit != null)
                    onInit();
            });
        }

        public static void InviteFriends()
        {
            fb.InviteFriends();
        }

        public static void Logout(Action logout)
        {
            // The logout callback runs in both branches; in the logged-in branch it runs before
            // OnFacebookLoggedOut.
            if (IsFacebookLoggedIn)
            {
                fb.Logout(() =>
                {
                    if (logout != null)
                        logout();
                    OnFacebookLogout();
                });
            }
            else
            {
                if (logout != null)
                    logout();
            }
        }

        static void OnFacebookLogin()
        {
            if (OnFacebookLoggedIn != null)
            {
                OnFacebookLoggedIn();
            }
        }

        static void OnFacebookLogout()
        {
            if (OnFacebookLoggedOut != null)
            {
                OnFacebookLoggedOut();
            }
        }

        public static class OpenGraph
        {
            public static void PostLevelComplete(int tier, int level)
            {
            }


            public static void PostBuySkin(string skinId)
            {
            }
            public static void PostCollectionComplete(string collectionId)
            {
            }

            public static void PostNewMiniGameHighScore(int miniGameNumber, int score)
            {

            }

            public static void PostNewLocationOpened(int tier)
            {

            }
        }

        public static class PostAchievement
        {
            /// <summary>
            /// Only the Game Center id takes effect, and PostAchievement's default progress of 100
            /// reports the achievement as complete.
            /// </summary>
            static void Post(string facebookAchievementId, string gamecenterAchievementId)
            {
                // Before Init, gc is null, so the achievement is neither posted nor cached.
                if (gc != null)
                    gc.PostAchievement(gamecenterAchievementId);
            }

            /// <summary>
            /// Each public wrapper below just forwards its Game Center id through Post.
            /// </summary>
            public static void TotalDistance(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void Rikochet(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void Skins(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void Deaths(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void Drown(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void WaterBounces(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void FeathersCollected(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void CollectionItems(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void LocationsOpen(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void Tricker(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void OneHitPass(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void EpicSpeed(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void LongShot(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }

            public static void AirDistance(string gamecenterAchievementId)
            {
                Post("facebookAchievementId", gamecenterAchievementId);
            }
        }


        public static class Share
        {
            static void ShareFB()
            {
                Statistics.Analytics.Share(Statistics.Analytics.ShareType.AchievementReceive, string.Empty);
            }


            public static void NewRecordInMiniGame(int miniGame, int score)
            {
            }


            public static void NewTierOpened(int tier)
            {
            }


            public static void BuySkin(string skinId)
            {
            }


            public static void CompleteLevel3Star(int tier, int level)
            {
            }
        }
    }

}
