/*
 * Reports achievement progress to the platform social API and keeps progress that could not be
 * sent in a cache, stored in PlayerPrefs as newline-separated "id:progress" records. The
 * constructor loads that cache. PostAchievement either reports progress or, when the user is not
 * logged in or the report fails, caches it and saves the cache. After a successful authentication,
 * the cached entries are posted again, and any that fail are cached again. The cache holds one
 * record per achievement id, keeping the highest progress seen.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using UnityEngine.SocialPlatforms;
using Social;
using System.Linq;

namespace Social.GameCenter
{
    // ********************************
    //          GameCenter
    // ********************************
    // This class is designed to work only with achievements now
    // ********************************
    class GameCenterIntegration
    {
        /// <summary>
        /// PlayerPrefs key that holds the serialized cache; SaveCachedToPersistance deletes it when
        /// the cache is empty.
        /// </summary>
        const string GCCACHEDACHIEVEMENTS_KEY = "GCCachedAchievements";
        /// <summary>
        /// Unsent progress, with at most one entry per achievement id (CacheAchievement enforces
        /// this).
        /// </summary>
        List<CachedAchievement> cachedAchievements = new List<CachedAchievement>();
        public GameCenterIntegration()
        {
            // The cache is saved whole, so it starts from the records the last run saved.
            LoadCachedFromPersistance();
        }

        public bool IsLoggedIn
        {
            get
            {
                return UnityEngine.Social.localUser.authenticated;
            }
        }
        public void Login()
        {
            if (!IsLoggedIn)
            {
                UnityEngine.Social.localUser.Authenticate(OnAuthentication);
            }
        }

        /// <summary>
        /// Callback given to Authenticate by Login; it runs once the platform answers.
        /// </summary>
        void OnAuthentication(bool success)
        {
            if (success)
            {
                UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
                // A copy is taken because PostAchievement can call CacheAchievement, which adds to
                // cachedAchievements, and changing a list while a foreach walks it throws.
                List<CachedAchievement> pending = new List<CachedAchievement>(cachedAchievements);
                cachedAchievements.Clear();
                // Saving the now-empty cache deletes the stored key, so posts that fail again are
                // the only records written back.
                SaveCachedToPersistance();
                foreach (CachedAchievement ach in pending)
                {
                    PostAchievement(ach.achievementId, ach.progress);
                }
            }
            else
            {
                Debug.LogWarning("Failed to authenticate to gamecenter");
            }
        }

        /// <summary>
        /// The default of 100 reports the achievement as fully complete, on the 0 to 100 scale
        /// ReportProgress uses.
        /// </summary>
        public void PostAchievement(string achievementId, float progress = 100)
        {
            if (!IsLoggedIn)
            {
                // Offline progress is cached, and the cache saved.
                CacheAchievement(achievementId, progress);
                SaveCachedToPersistance();
                Debug.LogWarning("Try post achievement progress to GameCenter while not logged in");
                return;
            }

            UnityEngine.Social.ReportProgress(achievementId, progress, (success) =>
            {
                if (success)
                {
                    Debug.Log("Achievement successfully reported: " + achievementId);
                }
                else
                {
                    // A failed report lands in the cache and is retried on the next successful
                    // authentication.
                    CacheAchievement(achievementId, progress);
                    SaveCachedToPersistance();
                    Debug.LogWarning("Achievements not reported: " + achievementId);
                }
            });
        }

        // save achievement progress so we could send it later when user got authorized
        void CacheAchievement(string achievementId, float progress)
        {
            CachedAchievement achievement = null;
            // Linear search by id; the list stays small because ids are never duplicated.
            foreach (CachedAchievement ach in cachedAchievements)
            {
                if (ach.achievementId == achievementId)
                {
                    achievement = ach;
                    break;
                }
            }

            if (achievement == null)
            {
                achievement = new CachedAchievement()
                {
                    achievementId = achievementId,
                    progress = progress
                };
                cachedAchievements.Add(achievement);
            }
            else
            {
                // Progress only grows: with 40 cached, a new 25 leaves 40, while a new 60 replaces
                // it.
                if (achievement.progress < progress)
                {
                    achievement.progress = progress;
                }
            }
        }

        /// <summary>
        /// Replaces the stored records with the cache, which holds them all since it loaded them at
        /// creation.
        /// </summary>
        public void SaveCachedToPersistance()
        {
            if (cachedAchievements.Any())
            {
                StringBuilder builder = new StringBuilder();
                foreach (CachedAchievement ach in cachedAchievements)
                {
                    // Each record becomes a line such as "someId:50", so the stored string ends
                    // with a newline.
                    builder.Append(ach.Save() + "\n");
                }
                PlayerPrefs.SetString(GCCACHEDACHIEVEMENTS_KEY, builder.ToString());
                PlayerPrefs.Save();
            }
            else
            {
                if (PlayerPrefs.HasKey(GCCACHEDACHIEVEMENTS_KEY))
                    PlayerPrefs.DeleteKey(GCCACHEDACHIEVEMENTS_KEY);
            }
        }

        public void LoadCachedFromPersistance()
        {
            if (PlayerPrefs.HasKey(GCCACHEDACHIEVEMENTS_KEY))
            {
                string temp = PlayerPrefs.GetString(GCCACHEDACHIEVEMENTS_KEY, string.Empty);
                // RemoveEmptyEntries drops the empty piece after the trailing newline.
                var lines = temp.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var l in lines)
                {
                    CachedAchievement ach = CachedAchievement.Load(l);
                    // Loading goes through CacheAchievement, so duplicate ids in storage collapse
                    // to the highest progress.
                    CacheAchievement(ach.achievementId, ach.progress);
                }
            }
        }

        class CachedAchievement
        {
            public string achievementId;
            public float progress;
            public string Save()
            {
                return achievementId + ":" + progress;
            }

            public static CachedAchievement Load(string str)
            {
                // The id is the text before the first ':' and the progress is the text after it.
                var split = str.Split(Convert.ToChar(":"));
                return new CachedAchievement()
                {
                    achievementId = split[0],
                    progress = string.IsNullOrEmpty(split[1]) ? 0 : (float)Convert.ToDouble(split[1])
                };
            }
        }

        public void ShowAchievements()
        {
            // When the user is not logged in, nothing is shown and nothing is queued.
            if (IsLoggedIn)
            {
                UnityEngine.Social.ShowAchievementsUI();
            }
        }

        void OnDestroy()
        {

        }
    }

}
