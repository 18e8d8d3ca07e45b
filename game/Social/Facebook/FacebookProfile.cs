/*
 * Holds the logged-in player's id, name, picture and friends, and posts Open Graph stories for
 * game events. Each public static method formats a title and image URL and hands them to
 * PostOpenGraph, which sends one POST per event.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

namespace Social.Facebook
{
    /// <summary>
    /// The logged-in player. The static methods post the player's deeds to the Facebook timeline as
    /// Open Graph stories of the edition's namespace; they do nothing while not logged in.
    /// </summary>
    public class FacebookProfile
    {
        public string id;
        public string name;
        // null until the picture has loaded
        public Texture2D picture;
        /// <summary>
        /// Each profile owns its own friend manager, so a new login starts with a new one.
        /// </summary>
        public FacebookFriendProfileManager friendManager = new FacebookFriendProfileManager();

        public FacebookProfile(string id)
        {
            this.id = id;
        }

        public static void PostOpenGraph_FinishedLevel(int tier, int level)
        {
            // Tier and level are zero-based and shown one-based: tier 0, level 2 gives the title
            // "Level 1-3".
            PostOpenGraph("complete", "level", "Level " + (tier + 1) + "-" + (level + 1), ConfigGroup.GetLevelImageUrl(tier, level));
        }

        public static void PostOpenGraph_BuySkin(string skinId)
        {
            PostOpenGraph("buy", "skin", skinId, ConfigGroup.GetSkinImageUrl(skinId));
        }

        public static void PostOpenGraph_OpenLocation(int tier)
        {
            // Tier 1 gives the title "Location 2".
            PostOpenGraph("open", "location", "Location " + (tier + 1), ConfigGroup.GetCloudLocationImageUrl(tier));
        }

        static void PostOpenGraph(string action, string objectType, string title, string imageUrl)
        {
            // Without a session no story is built or sent, and no warning is logged.
            if (!FB.IsLoggedIn)
            {
                return;
            }
            string ns = AppConfig.FacebookOpenGraphNamespace;
            Hashtable story = new Hashtable();
            story.Add("og:type", ns + ":" + objectType);
            story.Add("og:title", title);
            story.Add("og:image", imageUrl);
            story.Add("og:url", AppConfig.GAME_WEB_PAGE);
            Dictionary<string, string> form = new Dictionary<string, string>();
            // The story goes as JSON in one form field named after the object type, e.g. "level",
            // matching its og:type "<ns>:level".
            form.Add(objectType, MiniJSON.jsonEncode(story));
            FB.API("/me/" + ns + ":" + action, HttpMethod.POST, (result) =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    // A failed post is only logged; it is not retried.
                    Debug.LogWarning("Open Graph " + action + " " + objectType + " not posted: " + result.Error);
                }
            }, form);
        }
    }
}
