/*
 * Wraps the player's Facebook session over the FB SDK. Init and Login both end in LoadProfile
 * whenever the SDK reports a session. LoadProfile sets me at once, then fills its name, picture
 * and friends through separate Graph API calls that may finish in any order. Logout clears me, so
 * code reading me must expect null. Each request captures the profile it was started for, so a
 * late answer lands on that object and not on whatever me holds by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

namespace Social.Facebook
{
    /// <summary>
    /// The player's Facebook session over the FB SDK: login, the profile (me) with name, picture
    /// and friends, logout and invites.
    /// </summary>
    class FacebookIntegration
    {
        /// <summary>
        /// The scopes asked for at login, sent to FB.Login as one comma-separated string.
        /// </summary>
        const string PERMISSIONS = "public_profile,user_friends,publish_actions";
        /// <summary>
        /// PlayerPrefs key of the last name the Graph API returned; that name is shown until a
        /// fresh answer arrives.
        /// </summary>
        const string NAME_KEY = "FacebookName";
        /// <summary>
        /// Used as both width and height in pixels for every picture request, the player's and each
        /// friend's, e.g. "/&lt;id&gt;/picture?width=128&amp;height=128".
        /// </summary>
        const int PICTURE_SIZE = 128;

        // null while not logged in
        public FacebookProfile me;

        /// <summary>
        /// A session kept by the SDK from an earlier run loads the profile at once.
        /// </summary>
        public void Init(Action onInit)
        {
            FB.Init(() =>
            {
                // A session the SDK restored loads the profile before onInit runs, so me is
                // already set when the caller continues, though its name may still be the cached
                // one.
                if (FB.IsLoggedIn)
                    LoadProfile();
                onInit();
            });
        }

        public void Login(Action<bool> onLogin)
        {
            FB.Login(PERMISSIONS, (result) =>
            {
                if (FB.IsLoggedIn)
                    LoadProfile();
                else
                    Debug.LogWarning("Facebook login failed: " + result.Error);
                // The caller is told the SDK's session state rather than the result's error, so
                // any login that leaves no session reports false.
                onLogin(FB.IsLoggedIn);
            });
        }

        public void Logout(Action onLogout)
        {
            FB.Logout();
            // Cleared after the SDK call; requests still pending keep writing into the profile
            // they captured, not into me.
            me = null;
            onLogout();
        }

        /// <summary>
        /// Counts the friends invited in analytics once the request is sent.
        /// </summary>
        public void InviteFriends()
        {
            // The caller gets no callback; a successful send shows only as the analytics count.
            FB.AppRequest(Text.Get(EText.FBInviteFriends), callback: (result) =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogWarning("Facebook invite not sent: " + result.Error);
                    return;
                }
                Hashtable answer = MiniJSON.jsonDecode(result.Text) as Hashtable;
                // The invited ids are read from the "to" array; a failed parse or a missing field
                // gives null, and neither that nor an empty list reaches analytics.
                ArrayList invited = answer != null ? answer["to"] as ArrayList : null;
                if (invited != null && invited.Count > 0)
                    Statistics.Analytics.InviteFriends(invited.Count);
            });
        }

        /// <summary>
        /// Loads every friend with name, whether they play, and picture. The first load after login
        /// is counted in analytics.
        /// </summary>
        public void LoadDetailedFriendsDescription(Action<bool> onFriendLoaded)
        {
            // Captured before the request, so the answer updates the profile that asked even if
            // Logout or a new login replaces me meanwhile.
            FacebookProfile profile = me;
            FB.API("/me/friends?fields=id,name,installed", HttpMethod.GET, (result) =>
            {
                // An error, unparsable text or a missing data array all end in
                // onFriendLoaded(false) and leave the stored friend list as it was.
                Hashtable answer = string.IsNullOrEmpty(result.Error) ? MiniJSON.jsonDecode(result.Text) as Hashtable : null;
                ArrayList data = answer != null ? answer["data"] as ArrayList : null;
                if (data == null)
                {
                    Debug.LogWarning("Facebook friends not loaded: " + result.Error);
                    onFriendLoaded(false);
                    return;
                }
                List<FacebookFriend> friends = new List<FacebookFriend>();
                foreach (Hashtable f in data)
                {
                    FacebookFriend friend = new FacebookFriend()
                    {
                        facebookId = f["id"] as string,
                        name = f["name"] as string,
                        installed = f["installed"] is bool && (bool)f["installed"]
                    };
                    friends.Add(friend);
                    // Each picture loads on its own, so friend.picture stays null until its answer
                    // arrives, and for good if that request fails.
                    LoadPicture(friend.facebookId, (picture) => friend.picture = picture);
                }
                // Read before the flag is set, so only the first successful load per profile
                // reports to analytics.
                bool firstLoad = !profile.friendManager.detailedInfoLoadedForAllFriends;
                profile.friendManager.facebookFriends = friends;
                profile.friendManager.detailedInfoLoadedForAllFriends = true;
                if (firstLoad)
                    Statistics.Analytics.ConnectToFacebook(profile.id, friends.Count, profile.friendManager.PlayingFriends.Count);
                onFriendLoaded(true);
            });
        }

        void LoadProfile()
        {
            FacebookProfile profile = new FacebookProfile(FB.UserId);
            profile.name = PlayerPrefs.GetString(NAME_KEY, string.Empty);
            // Set before any request because LoadDetailedFriendsDescription, called last, reads me
            // to know which profile to fill.
            me = profile;
            FB.API("/me?fields=name", HttpMethod.GET, (result) =>
            {
                Hashtable answer = string.IsNullOrEmpty(result.Error) ? MiniJSON.jsonDecode(result.Text) as Hashtable : null;
                if (answer != null && answer["name"] is string)
                {
                    profile.name = (string)answer["name"];
                    PlayerPrefs.SetString(NAME_KEY, profile.name);
                }
            });
            LoadPicture(profile.id, (picture) =>
            {
                profile.picture = picture;
                // Kept on disk so the picture can still be shown when Facebook cannot be reached.
                FacebookUtil.SavePictureToFile(profile.id, picture);
            });
            LoadDetailedFriendsDescription((loaded) => { });
        }

        static void LoadPicture(string facebookId, Action<Texture2D> onLoaded)
        {
            FB.API(FacebookUtil.GetPictureURL(facebookId, PICTURE_SIZE, PICTURE_SIZE), HttpMethod.GET, (result) =>
            {
                // On error or a missing texture onLoaded is never called, so callers see no
                // failure and keep whatever picture they had.
                if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
                    onLoaded(result.Texture);
            });
        }
    }
}
