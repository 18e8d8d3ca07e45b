/*
 * Resolves per-build settings from the running app's bundle identifier, which covers six builds:
 * paid and free, each as a standard, an HD and an Android build. Most properties switch on that
 * identifier. Some read it straight from NSMainBundleBinding on every access, and others go
 * through GET_BUNDLE_ID, which caches the first non-empty value in a static field. IS_PAID feeds
 * LOCALIZATION_PREFIX, NUM_TIERS and NUM_LEVELS, so all three branch on the same paid check.
 * In-app product names are turned into full store ids and back with a build-specific prefix, and
 * achievement ids are built from the bundle id. Every switch has a default case for unrecognised
 * identifiers, and that default differs from property to property.
 */
using UnityEngine;
using System;


public class AppConfig
    {
        // -----
        // BUNDLEIS, WEBGROUNDS

        public const string BUNDLE_ID_PARK_ANDROID = "com.eggpunchandroid.eggpunch2park";
        /// <summary>
        /// Android ids use a different prefix from the others. They have their own cases in
        /// BUNDLE_URL, FacebookId, INAPP_PREFIX and the paid and HD checks, but not in
        /// ADVENTIZE_APPID, ADVENTIZE_SECRET or HOCKEYAPP_ID, where they reach the default.
        /// </summary>
        public const string BUNDLE_ID_FREE_ANDROID = "com.eggpunchandroid.eggpunch2";

        /// <summary>
        /// These are const rather than static so they can serve as case labels, since C# only
        /// accepts compile-time constants there.
        /// </summary>
        public const string BUNDLE_ID_PARK = "com.eggpunch.eggpunch2park";
        public const string BUNDLE_ID_FREE = "com.eggpunch.eggpunch2";
        public const string BUNDLE_ID_PARK_HD = "com.eggpunch.eggpunch2parkhd";
        public const string BUNDLE_ID_FREE_HD = "com.eggpunch.eggpunch2hd";


        /// <summary>
        /// Unlike the bundle ids, these are plain static fields, so code can reassign them at run
        /// time, but they cannot be used as case labels.
        /// </summary>
        public static string SERVER_URL = "http://app1.game-server.example:8080";



        public static string GAME_WEB_PAGE = "http://game-site.example";

        /// <summary>
        /// BUNDLE_URL appends to this with no separator of its own, so the value has to keep its
        /// trailing slash.
        /// </summary>
        public static string BUNDLE_URL_PREFIX = "http://cloudbundle.game-site.example/";

        public static string FACEBOOK_APP_ID_FREE = "YOUR_FACEBOOK_APP_ID_FREE";
        public static string FACEBOOK_APP_ID_PAID = "YOUR_FACEBOOK_APP_ID_PAID";
        public static string FACEBOOK_APP_ID_PAID_HD = "YOUR_FACEBOOK_APP_ID_PAID_HD";
        public static string FACEBOOK_APP_ID_FREE_HD = "YOUR_FACEBOOK_APP_ID_FREE_HD";


        public static string TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
        public static string TWITTER_CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";

        public const string BEE7_APPKEY_ANDROID = "YOUR_BEE7_APP_KEY";


        // -----
        // FACEBOOK

        public static string FACEBOOK_OPEN_GRAPH_FREE_APP_NAMESPACE = "egg_punch";
        public static string FACEBOOK_OPEN_GRAPH_PAID_APP_NAMESPACE = "egg_punch_full";
        public static string FACEBOOK_OPEN_GRAPH_PAID_HD_APP_NAMESPACE = "eggpunch_park_hd";
        public static string FACEBOOK_OPEN_GRAPH_FREE_HD_APP_NAMESPACE = "egg_punch_hd";

        public static string FACEBOOK_OPEN_GRAPH_DEFAULT_IMAGE_URL =
            "https://fbstatic-a.akamaihd.net/images/devsite/attachment_blank.png";

        /// <summary>
        /// Reads the identifier straight from NSMainBundleBinding on every access instead of using
        /// the cached GET_BUNDLE_ID. Any id without a case, including both Android ids, gets the
        /// free value.
        /// </summary>
        public static string ADVENTIZE_APPID
        {
            get
            {
                string bundleId = NSMainBundleBinding.getBundleIdentifier(); 
                switch (bundleId)
                {
                    case BUNDLE_ID_PARK_HD:                        
                        return "YOUR_ADVENTIZE_APP_ID_PAID_HD";
                    case AppConfig.BUNDLE_ID_PARK:                        
                        return "YOUR_ADVENTIZE_APP_ID_PAID";
                    case BUNDLE_ID_FREE_HD:
                        return "YOUR_ADVENTIZE_APP_ID_FREE_HD";
                    case AppConfig.BUNDLE_ID_FREE:
                    default:                        
                        return "YOUR_ADVENTIZE_APP_ID_FREE";
                }
            }
        }

        /// <summary>
        /// Mirrors ADVENTIZE_APPID case for case, so the id and secret returned for one build
        /// belong to the same tier; change both together.
        /// </summary>
        public static string ADVENTIZE_SECRET
        {
            get
            {
                string bundleId = NSMainBundleBinding.getBundleIdentifier();

                switch (bundleId)
                {
                    case BUNDLE_ID_PARK_HD:                        
                        return "YOUR_ADVENTIZE_SECRET_PAID_HD";
                    case AppConfig.BUNDLE_ID_PARK:                        
                        return "YOUR_ADVENTIZE_SECRET_PAID";
                    case BUNDLE_ID_FREE_HD:
                        return "YOUR_ADVENTIZE_SECRET_FREE_HD";
                    case AppConfig.BUNDLE_ID_FREE:
                    default:                        
                        return "YOUR_ADVENTIZE_SECRET_FREE";
                }
            }
        }

        public static int NUM_ITEM_LEVELS = 5;

        public static int NUM_COLLECTION_ITEMS_IN_COLLECTION = 5;

        public static string LOCALIZATION_PREFIX
        {
            // Yields "full" for paid builds and "lite" otherwise, which matches the last folder
            // BUNDLE_URL picks for the same id, unknown ids included.
            get { return AppConfig.IS_PAID ? "full" : "lite"; }
        }

        public static string[] ALL_BUNDLE_IDS
        {
            get
            {
                // Builds a new six-element array on each access, so a caller that edits the result
                // leaves later callers unaffected.
                return new string[]
                {
                    AppConfig.BUNDLE_ID_PARK, AppConfig.BUNDLE_ID_FREE, BUNDLE_ID_PARK_HD,
                    BUNDLE_ID_FREE_HD, BUNDLE_ID_FREE_ANDROID, BUNDLE_ID_PARK_ANDROID
                };
            }
        }

        public static bool IS_GENUINE
        {
            // Application.genuine is Unity's check that the installed app was not altered after it
            // was built.
            get { return Application.genuine; }
        }

        /// <summary>
        /// The URL is the prefix, then an "android/" segment for Android builds only, then the
        /// bundle version, then "full/" or "lite/" by tier. For BUNDLE_ID_PARK_ANDROID with version
        /// 2.1 that gives the prefix followed by "android/2.1/full/", while an unknown id with the
        /// same version gets the prefix followed by "2.1/lite/". The version is read afresh on each
        /// access.
        /// </summary>
        public static string BUNDLE_URL
        {
            get
            {
                string prefix = BUNDLE_URL_PREFIX;
                string url = string.Empty;
                string bundleId = NSMainBundleBinding.getBundleIdentifier();
                switch (bundleId)
                {
                    case BUNDLE_ID_PARK_ANDROID:
                        url = prefix + "android/" + NSMainBundleBinding.getBundleVersion() + "/full/";
                        break;
                    case AppConfig.BUNDLE_ID_PARK:
                        url = prefix + NSMainBundleBinding.getBundleVersion() + "/full/";
                        break;
                    case BUNDLE_ID_PARK_HD:
                        url = prefix + NSMainBundleBinding.getBundleVersion() + "/full/";
                        break;
                    case BUNDLE_ID_FREE_HD:
                        url = prefix + NSMainBundleBinding.getBundleVersion() + "/lite/";
                        break;
                    case BUNDLE_ID_FREE_ANDROID:
                        url = prefix + "android/" + NSMainBundleBinding.getBundleVersion() + "/lite/";
                        break;
                    case AppConfig.BUNDLE_ID_FREE:
                    default:
                        url = prefix + NSMainBundleBinding.getBundleVersion() + "/lite/";
                        break;
                }
                return url;
            }
        }

        /// <summary>
        /// Maps an explicit id to a display name. Any id not listed, null included, falls to the
        /// default and returns "Untitled".
        /// </summary>
        public static string GameName(string bundleId)
        {
            switch (bundleId)
            {
                case AppConfig.BUNDLE_ID_PARK:
                    return "EggPunch ll";
                case BUNDLE_ID_PARK_HD:
                    return "EggPunch ll HD";
                case BUNDLE_ID_FREE_HD:
                    return "EggPunch II HD";
                case AppConfig.BUNDLE_ID_FREE:
                    return "EggPunch II";
                case BUNDLE_ID_FREE_ANDROID:
                    return "EggPunch II";
                case BUNDLE_ID_PARK_ANDROID:
                    return "EggPunch ll";
                default:
                    return "Untitled";
            }
        }

        /// <summary>
        /// Reads the identifier directly. Each Android id shares the namespace of its non-Android
        /// counterpart, and an unknown id gets the free HD namespace.
        /// </summary>
        public static string FacebookOpenGraphNamespace
        {
            get
            {
                switch (NSMainBundleBinding.getBundleIdentifier())
				{
                    case AppConfig.BUNDLE_ID_PARK:
					case BUNDLE_ID_PARK_ANDROID:
						return AppConfig.FACEBOOK_OPEN_GRAPH_PAID_APP_NAMESPACE;
					case BUNDLE_ID_PARK_HD:
						return AppConfig.FACEBOOK_OPEN_GRAPH_PAID_HD_APP_NAMESPACE;
					case AppConfig.BUNDLE_ID_FREE:
					case BUNDLE_ID_FREE_ANDROID:
						return AppConfig.FACEBOOK_OPEN_GRAPH_FREE_APP_NAMESPACE;
					case BUNDLE_ID_FREE_HD:
					default:
						return AppConfig.FACEBOOK_OPEN_GRAPH_FREE_HD_APP_NAMESPACE;
				}
            }
        }

        /// <summary>
        /// Uses the same mapping as FacebookOpenGraphNamespace but goes through the cached
        /// GET_BUNDLE_ID, so an unknown id again lands on the free HD app id.
        /// </summary>
        public static string FacebookId
        {
            get
            {
                switch (GET_BUNDLE_ID)
				{
                    case AppConfig.BUNDLE_ID_PARK:
					case BUNDLE_ID_PARK_ANDROID:
						return AppConfig.FACEBOOK_APP_ID_PAID;
					case BUNDLE_ID_PARK_HD:
						return AppConfig.FACEBOOK_APP_ID_PAID_HD;
					case AppConfig.BUNDLE_ID_FREE:
					case BUNDLE_ID_FREE_ANDROID:
						return AppConfig.FACEBOOK_APP_ID_FREE;
					case BUNDLE_ID_FREE_HD:
					default:
						return AppConfig.FACEBOOK_APP_ID_FREE_HD;
				}
            }
        }


        // -----
        // GOOGLE

        public static string GOOGLE_PUBLIC_KEY
        {
            // Only BUNDLE_ID_PARK_ANDROID gets the paid key. Every other id, including the paid
            // non-Android builds, gets the free key.
            get
            {
                switch (GET_BUNDLE_ID)
                {
                    case BUNDLE_ID_PARK_ANDROID:
                        return
                            "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PAID";
                    case BUNDLE_ID_FREE_ANDROID:
                    default:
                        return
                            "YOUR_GOOGLE_PLAY_PUBLIC_KEY_FREE";
                }
            }
        }


        public static bool IS_PAID
        {
            // Goes through the cached id, so the result stays fixed once GET_BUNDLE_ID has stored
            // a non-empty value.
            get { return IsPaid(GET_BUNDLE_ID); }
        }

        /// <summary>
        /// Only the three park ids count as paid. Unknown ids and null fall to the default and
        /// return false.
        /// </summary>
        public static bool IsPaid(string bundleId)
        {
            switch (bundleId)
            {
                case BUNDLE_ID_PARK:
                case BUNDLE_ID_PARK_HD:
                case BUNDLE_ID_PARK_ANDROID:
                    return true;
                case BUNDLE_ID_FREE:
                case BUNDLE_ID_FREE_HD:
                case BUNDLE_ID_FREE_ANDROID:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Here the default returns true, so an unknown or null id counts as HD while IsPaid treats
        /// the same id as free.
        /// </summary>
        public static bool IsHd(string bundleId)
        {
            switch (bundleId)
            {
                case BUNDLE_ID_PARK:
                case BUNDLE_ID_FREE:
                case BUNDLE_ID_PARK_ANDROID:
                case BUNDLE_ID_FREE_ANDROID:
                    return false;
                case BUNDLE_ID_FREE_HD:
                case BUNDLE_ID_PARK_HD:
                default:
                    return true;
            }
        }

        public static int NUM_TIERS
        {
            // Paid builds have 4 tiers and free builds have 5.
            get { return AppConfig.IS_PAID ? 4 : 5; }
        }

        /// <summary>
        /// Paid builds get 12 levels regardless of tier. Free builds get 6 in tier 4 and 12 in any
        /// other tier, so tier 3 gives 12 and tier 4 gives 6.
        /// </summary>
        public static int NUM_LEVELS(int tier)
        {
            if (AppConfig.IS_PAID)
            {
                return 12;
            }

            if (tier == 4)
            {
                return 6;
            }

            return 12;
        }

        // -----
        // IN-APPS AND GAMECENTER

        private static string CachedBundleId;

        /// <summary>
        /// Stores the identifier in CachedBundleId on the first non-empty read. A null or empty
        /// result is returned but not stored, so the binding is queried again on the next access.
        /// Properties that call NSMainBundleBinding directly bypass this cache.
        /// </summary>
        public static string GET_BUNDLE_ID
        {
            get
            {
                if (!string.IsNullOrEmpty(CachedBundleId))
                {
                    return CachedBundleId;
                }

                var bundleId = NSMainBundleBinding.getBundleIdentifier();

                CachedBundleId = bundleId;

                return bundleId;
            }
        }

        // returns bundle prefix
        public static string INAPP_PREFIX
        {
            // The prefixes are not all the bundle id plus a dot: BUNDLE_ID_PARK maps to an "_park"
            // form and BUNDLE_ID_FREE_HD to an uppercase "HD" form, so store product ids must
            // follow this table and not GC_PREFIX. Unknown ids share the BUNDLE_ID_FREE prefix.
            get
            {
                switch (GET_BUNDLE_ID)
                {
                    case AppConfig.BUNDLE_ID_PARK:
                        return "com.eggpunch.eggpunch2_park.";
                    case BUNDLE_ID_PARK_ANDROID:
                        return "com.eggpunchandroid.eggpunch2park.";
                    case BUNDLE_ID_PARK_HD:
                        return "com.eggpunch.eggpunch2parkhd.";
                    case AppConfig.BUNDLE_ID_FREE:
                        return "com.eggpunch.eggpunch_2.";
                    case BUNDLE_ID_FREE_ANDROID:
                        return "com.eggpunchandroid.eggpunch2.";
                    case BUNDLE_ID_FREE_HD:
                        return "com.eggpunch.eggpunch2HD.";
                    default:
                        return "com.eggpunch.eggpunch_2.";
                }
            }
        }

        /// <summary>
        /// Returns an empty string with a warning for null or empty input. A name that already
        /// starts with the prefix comes back unchanged, so passing in its own output does not
        /// double the prefix; otherwise the prefix is prepended, e.g. "coins" becomes INAPP_PREFIX
        /// + "coins".
        /// </summary>
        internal static string FullInapp(string inAppName)
        {
            if (string.IsNullOrEmpty(inAppName))
            {
                Debug.LogWarning("Inapp name is empty");
                return string.Empty;
            }

            if (inAppName.StartsWith(AppConfig.INAPP_PREFIX))
            {
                return inAppName;
            }

            return AppConfig.INAPP_PREFIX + inAppName;
        }

        /// <summary>
        /// Removes every occurrence of the prefix, not only a leading one, and returns names
        /// without it unchanged; a null argument throws NullReferenceException.
        /// </summary>
        internal static string ConvertToShortInApp(string fullInApp)
        {
            return fullInApp.Replace(AppConfig.INAPP_PREFIX, String.Empty);
        }

        private static string GC_PREFIX
        {
            // Unlike INAPP_PREFIX, this is always the bundle id plus a dot; a null id yields just
            // ".".
            get { return GET_BUNDLE_ID + "."; }
        }

        /// <summary>
        /// Joins GC_PREFIX, the enum member's name and the level plus one, so level 0 gives the
        /// suffix 1 and level 4 gives 5; callers pass a zero-based level.
        /// </summary>
        internal static string GamecenterAchievementId(EAchievement achie, int level)
        {
            return GC_PREFIX + achie.ToString() + (level + 1).ToString();
        }
        
        // -----
        // HOCKEYAPP
        
        public static string HOCKEYAPP_ID
            {
                // Only the four non-Android ids have their own value. Both Android ids fall to the
                // default, which matches the BUNDLE_ID_FREE value.
                get
                {
                    switch (GET_BUNDLE_ID)
                {
                    case BUNDLE_ID_FREE:
                        return "YOUR_HOCKEYAPP_ID_FREE";
                    case BUNDLE_ID_FREE_HD:
                        return "YOUR_HOCKEYAPP_ID_FREE_HD";
                    case BUNDLE_ID_PARK:
                        return "YOUR_HOCKEYAPP_ID_PAID";
                    case BUNDLE_ID_PARK_HD:
                        return "YOUR_HOCKEYAPP_ID_PAID_HD";
                    default:
                        return "YOUR_HOCKEYAPP_ID_FREE";
                }
            }
            }
        }
