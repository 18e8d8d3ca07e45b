/*
 * Holds every localized string the game shows and decides which language supplies it. A static
 * dictionary maps each locale to a Translation table. The static constructor first builds English
 * and Russian tables in code, then detects the device locale and tries to load that language from
 * player prefs, packaged resources and a remote server; each later source that passes its version
 * check replaces the earlier table. UI texts, tier and level names, shop items, achievements,
 * comics and mini-game names are all read from the table that CurrLangOrEnglish picks, which falls
 * back to English when the current locale has no table. Editor helpers write the tables back into
 * the Resources folder as templates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Net;
using System.Text;
using System.Globalization;
using System.IO;

/// <summary>
/// Text is both the value type for a single localized string (through TextEntry) and the static
/// registry of all translations. The implicit conversion from string at the end lets literals stand
/// in for Text throughout the class.
/// </summary>
public class Text: TextEntry {

    /// <summary>
    /// Built-in locale keys. english is the fallback every lookup relies on, and the static
    /// constructor always registers a table under it.
    /// </summary>
    static Locale english = "English";
    static Locale russian = "Russian";
    /// <summary>
    /// FallbackLocale picks this for any locale that mentions Chinese. It is the same name
    /// LocaleFromString returns for simplified Chinese.
    /// </summary>
    static Locale chinese = "ChineseSimplified";

    public Text(): base( string.Empty ) {}
    
    internal Text( string text ): base( text ) {}

    internal Text( string id, TranslationSave element ): base( id, element ) {}

    /// <summary>
    /// Locale chosen by InitTranslations. It may name a language that has no table, which is why
    /// lookups go through CurrLangOrEnglish instead of reading this field directly.
    /// </summary>
    static Locale currLang = "English";
    /// <summary>
    /// One Translation per locale, keyed through LocaleComparer. Loaders assign entries rather than
    /// merge them, so a later source for the same locale replaces the earlier table wholesale.
    /// </summary>
    static Dictionary< Locale, Translation > translation = new Dictionary<Locale,Translation>(new LocaleComparer());

    static Text()
    {
        // Order matters: the English and Russian tables must exist before InitTranslations runs.
        // Its fallback step tests translation.ContainsKey, and CurrLangOrEnglish relies on English
        // being present. Data loaded later for these two locales replaces the built-in tables.
        InitEnglish();
        InitRussian();
        InitTranslations();
    }
    
    /// <summary>
    /// Returns the plain string from GetText, including its placeholder results for missing ids.
    /// </summary>
    internal static string Get(EText id)
    {
        return GetText( id ).text;
    }

    internal static Text GetText(EText id)
    {
        // Keys are enum member names (id.ToString()), the same strings the built-in tables are
        // filled with. A loaded table must use those names to be found.
        var langDict = translation[ CurrLangOrEnglish() ].text;
        if ( !langDict.ContainsKey( id.ToString() ) )
        {
            // EText.None is never expected as a real lookup, so callers get an empty string
            // rather than the word "None" on screen.
            if (id == EText.None) {
                Debug.LogWarning( "Translation " + CurrLangOrEnglish() + " must not be asked for id " + id );
                return string.Empty;
            }
            // Any other missing id yields its own name. For example, a missing EText.Loading shows
            // "Loading", so a gap is visible on screen but does not throw.
            Debug.LogWarning( "Translation " + CurrLangOrEnglish() + " does not contain text for id " + id );
            return id.ToString();
        }
        return langDict[ id.ToString() ];
    }

    static Locale CurrLangOrEnglish()
    {
        // If currLang has no table, English is used instead. For example, "German" falls back when
        // nothing was loaded for it. The English key is registered in the static constructor, so
        // this fallback always resolves.
        var lang = currLang;
        if ( !translation.ContainsKey( lang ) )
        {
            lang = english;
        }
        return lang;
    }

    /// <summary>
    /// Formats the translated pattern with the given arguments. Numbered placeholders let each
    /// language reorder them: ShopBuyText_01 with (50, "Gold") gives "Use 50 coins\nto get Gold" in
    /// English, while the Russian pattern places {1} first.
    /// </summary>
    internal static string Format(EText id, params object[] prms)
    {
        return string.Format( Get(id), prms );
    }

    internal static string Tier(int index)
    {
        // Clamping keeps out-of-range indices on the first or last tier. For example, -3 becomes
        // 0, which gives "Yard" from the built-in English table.
        index = Mathf.Clamp( index, 0, AppConfig.NUM_TIERS-1 );
        var tiersList = translation[ CurrLangOrEnglish() ].tiersList;
        // A translation may list fewer tiers than AppConfig.NUM_TIERS. In that case a generated
        // 1-based name is returned: if the clamp leaves index 3 and only two tiers are listed, the
        // result is "Tier 4".
        if ( tiersList.Count <= index )
        {
            return "Tier " + (index + 1);
        }
        return translation[ CurrLangOrEnglish() ].tiersList[index].tierName.text;
    }

    /// <summary>
    /// Unlike Tier, this method does not clamp the tier. Both indices are 0-based, and the fallback
    /// strings below print them 1-based.
    /// </summary>
    internal static Text Level(int tier, int level)
    {
        var tiersList = translation[ CurrLangOrEnglish() ].tiersList;
        if ( tiersList.Count <= tier )
        {
            Debug.LogWarning( "Tier " + tier + " not found in translation, total " + tiersList.Count );
            // When the tier is missing, tier 1 and level 2 give "Level 2-3".
            return "Level "+(tier+1) + "-" + (level+1);
        }
        var levelNames = tiersList[tier].levelNames;
        if ( levelNames.Count <= level )
        {
            Debug.LogWarning( "Level " + tier + "-" + level + " not found in translation, total " + levelNames.Count );
            // When the level is missing but the tier exists, the result is the tier name plus the
            // 1-based level. With the built-in English table, tier 1 and level 12 give "Park 13",
            // because Park lists 12 levels (indices 0 to 11).
            return tiersList[tier].tierName.text + " " + (level+1);
        }
        return levelNames[ level ];
    }

    /// <summary>
    /// Adds up every level in the earlier tiers of the active translation, then adds the 1-based
    /// position within this tier. With the built-in tables (9 Yard levels, then 12 in each later
    /// tier), tier 1, level 2 gives 9 + 3 = 12, and tier 2, level 0 gives 9 + 12 + 1 = 22. Loaded
    /// level lists of another size change these numbers.
    /// </summary>
    internal static int LevelNumberSequentially(int tier, int level)
    {
        var tiersList = translation[ CurrLangOrEnglish() ].tiersList;
        var num = 0;
        for ( int i = 0; i < tier; i++ )
        {
            num += tiersList[i].levelNames.Count;
        }
        num += level + 1;
        return num;
    }

    /// <summary>
    /// Builds a language-independent label: tier 0, level 4 gives "1-5", or just "5" when showTier
    /// is false.
    /// </summary>
    internal static string LevelNumberStringShort(int tier, int level, bool showTier = true)
    {
        if (showTier) {
            return string.Format( "{0}-{1}", tier+1, level+1 );
        }
        else {
            return string.Format("{0}", level + 1);
        }
    }

    internal static string LevelNumberString(int tier, int level, bool showTier = true)
    {
        // Wraps the short label in the Level_0 pattern from the active translation, so the
        // pattern's {0} receives a label such as "1-5".
        return string.Format( Get(EText.Level_0), LevelNumberStringShort(tier, level, showTier) );
    }

    /// <summary>
    /// Writes an item's name and description into two TextMeshes, using Item's exact-or-suffix
    /// lookup. Each missing part is logged and handled separately, so a gap in one does not block
    /// the other.
    /// </summary>
    internal static void SetItemNameAndDesc( string uid, TextMesh name, TextMesh desc)
    {
        var lang = CurrLangOrEnglish().ToString();

        var item = Item( uid );

        if ( item == null )
        {
            Debug.LogWarning( "Can't find shop item " + uid + " in translation " + lang );
            // With no entry at all, the raw uid becomes the name and "(null)" the description, so
            // the missing item is visible in the UI.
            name.text = uid;
            desc.text = "(null)";
            return;
        }

        // name
        if ( item.name == null )
        {
            Debug.LogWarning( "translation.name == null for shop item " + uid + " in translation " + lang );
            // If the entry has no name, the uid is compared case-insensitively with every EAbility
            // name (for example, "magnet" matches EAbility.Magnet), and that ability's text is
            // passed to the name mesh. If nothing matches, the name mesh is left unchanged.
            foreach ( var ability in (EAbility[])Enum.GetValues( typeof(EAbility) ) )
            {
                if ( ability.ToString().ToLower() == uid.ToLower() )
                {
                    GetAbility( ability ).SetText( name );
                }
            }
        }
        else
        {
            item.name.SetText( name );
        }

        // desc
        if ( item.desc == null )
        {
            // A missing description is only logged; the desc mesh keeps whatever it showed before.
            Debug.LogWarning( "translation.desc == null for shop item " + uid + " in translation " + lang );
        }
        else
        {
            item.desc.SetText( desc );
        }
    }

    internal static string ItemName(string uid)
    {
        var itemText = ItemText( uid );
        return itemText.text;
    }

    /// <summary>
    /// Never returns null: a missing entry or missing name becomes a tagged uid, such as "(null)
    /// egg_gold" or "(name null) egg_gold".
    /// </summary>
    static Text ItemText(string uid)
    {
        // The local variable named translation hides the static dictionary inside this method.
        var translation = Item(uid);
        if ( translation == null ) return new Text( "(null) " + uid );
        if ( translation.name == null ) return new Text( "(name null) " + uid );
        return translation.name;
    }

    static Translation.ItemTranslation Item(string uid)
    {
        // The exact key is tried first. On a miss, the first entry in dictionary order whose key
        // is a suffix of uid, or of which uid is a suffix, is accepted; for example,
        // "pack.egg_gold" finds an "egg_gold" entry. Only when nothing matches does it log the
        // keys it scanned and return null.
        if ( !translation[ CurrLangOrEnglish() ].shopItems.ContainsKey( uid ) )
        {
            // Collects the scanned keys for the warning. The list is only reported when the loop
            // finds no suffix match.
            var sb = new StringBuilder("All keys:");
            foreach ( var shopEntry in translation[ CurrLangOrEnglish() ].shopItems )
            {
                if ( uid.EndsWith( shopEntry.Key ) || shopEntry.Key.EndsWith( uid ) ) {
                    return shopEntry.Value;
                }
                sb.AppendFormat(" {0}", shopEntry.Key);
            }
            Debug.LogWarning( "Translation not found for shop item " + uid + " in lang " + CurrLangOrEnglish().ToString() +
                "\n" + sb.ToString() );
            return null;
        }
        return translation[ CurrLangOrEnglish() ].shopItems[ uid ];
    }

    internal static Text GetAchievement(EAchievement achie, int level)
    {
        // Delegates to the active table; how level is handled is up to Translation.GetAchievement.
        return translation[ CurrLangOrEnglish() ].GetAchievement( achie, level );
    }

    internal static Text GetAchievementDesc(EAchievement achie, int level)
    {
        var names = translation[ CurrLangOrEnglish() ].achievements[ achie ].names;
        // A null or empty names list gives null, so callers must accept a null Text.
        if (!(names!=null && names.Count>0)) return null;
        // Levels beyond either end of the list reuse the nearest entry: with three names, level 7
        // reads index 2 and level -1 reads index 0.
        return names[ Mathf.Clamp( level, 0, names.Count-1 ) ].desc;
    }

    internal static Text GetComics(EComics comics)
    {
        // Comics titles come only from the table's comics map. A null map or a missing key is
        // logged and returns null rather than a placeholder.
        var dict = translation[ CurrLangOrEnglish() ].comics;
        if (dict == null) {
            Debug.LogWarning("GetComics (dict == null)");
            return null;
        }
        if (dict.ContainsKey( comics )) {
            return dict[comics].title;
        }
        Debug.LogWarning("GetComics dict.ContainsKey(comics) = false, comics = "+comics);
        return null;
    }

    /// <summary>
    /// Public, so it can be run again later to detect the locale and reload. The static constructor
    /// calls it once, after the built-in tables exist.
    /// </summary>
    public static void InitTranslations()
    {
        // getLocale reduces the device locale to a name such as "English" or "ChineseTraditional".
        // That name is used both as a table key and as a file name.
        currLang = getLocale();

        TryLoadFrom3( currLang );

        // English and Russian always pass this check because of the built-in tables. Other locales
        // pass only if some source loaded them. Otherwise the fallback is chosen and loading runs
        // again for it: "Ukrainian" switches to Russian and "German" to English.
        if ( !translation.ContainsKey( currLang ) )
        {
            currLang = FallbackLocale( currLang );

            TryLoadFrom3( currLang );
        }
    }

    /// <summary>
    /// Tries three sources in a fixed order. Prefs come first, then packaged resources, which are
    /// told whether prefs succeeded so a newer stored copy is kept. The server comes last and is
    /// used only when its version beats the stored one. Each success overwrites translation[lang],
    /// so the last successful source wins.
    /// </summary>
    static void TryLoadFrom3( Locale lang )
    {
        var result = false;
        result |= LoadFromPrefs(lang);
        result |= TryLoadFromResources( lang, result );
        result |= TryLoadingLanguageFromInternet( lang );
    }

    static bool TryLoadingLanguageFromInternet( Locale lang )
    {
        // Downloads only when the device reports local-area-network reachability. On carrier data
        // or offline, it logs the state and returns false.
        if ( Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork )
        {
            Debug.Log("Internet = "+Enum.GetName(typeof(NetworkReachability), Application.internetReachability));
            return false;
        }

        // A version file that is missing, cannot be reached or is not an integer gives -1 and
        // aborts this step.
        var remoteVersion = RemoteVersion( lang );
        if ( remoteVersion < 0 )
        {
            Debug.LogWarning("Cant find lang " + lang + " in internet at " + RemoteVersionUrl(lang) );
            return false;
        }
        
        // Read after the resources step, which may have called SaveToPrefs. If the stored version
        // is equal or higher, the download is skipped: stored 7 with remote 7 skips, while remote
        // 8 downloads.
        var prefsVersion = Translation.PrefsVersion(lang);
        if ( prefsVersion >= remoteVersion ) return false;

        var remoteLocalizationFileUrl = RemoteLangUrl( lang );

        try
        {
            string data;
            // The download is synchronous, so the caller waits for it. On failure, data holds the
            // exception text, which is logged below.
            if ( TryLoadFromUrl( remoteLocalizationFileUrl, out data ) )
            {
                Locale loadedLocale;
                // The table is stamped with the remote version. It is saved to prefs before being
                // installed, so the prefs step on the next start can use it.
                var result = Translation.Create( remoteVersion, data, out loadedLocale );

                if ( result != null )
                {
                    result.SaveToPrefs( lang );
                    translation[ lang ] = result;
                    return true;
                }
                else
                {
                    Debug.LogError( "Wrong translation at " + remoteLocalizationFileUrl );
                    return false;
                }
            } else {
                Debug.LogError( remoteLocalizationFileUrl + "\n" + data );
            }
        }
        catch ( Exception e )
        {
            // Catches exceptions thrown while parsing or saving the table. The method then returns
            // false, and the table from the earlier steps stays in place.
            Debug.LogError( remoteLocalizationFileUrl + "\n" + e.Message );
        }

        return false;
    }

    // returns true if data was loaded
    static bool TryLoadFromResources( Locale currLang, bool prefs_loaded )
    {
        // The parameter currLang hides the static field of the same name within this method. The
        // version file is read first, so the larger table file is only loaded when the version
        // check allows it.
        var versionFileUrl = string.Format( "localization/{0}_version.txt", currLang );

        var asset = Resources.Load( versionFileUrl, typeof(TextAsset) ) as TextAsset;
        if (asset == null) {
            // Unity's Resources.Load expects paths without an extension, so the attempt with
            // ".txt" is retried with the extension stripped.
            asset = Resources.Load( versionFileUrl.Replace(".txt", string.Empty), typeof(TextAsset) ) as TextAsset;
        }

        if ( asset == null )
        {
            Debug.LogWarning("Can't find " + versionFileUrl );
            return false;
        }

        var resVersion = ParseVersion( asset.text );
        var prefsVersion = Translation.PrefsVersion(currLang);

        // Resources are skipped only when prefs actually loaded and hold a newer version. Res 3
        // with prefs 5 keeps prefs, and res 5 with prefs 5 reloads from resources. If prefs did
        // not load, resources are used whatever the versions.
        if ( resVersion < prefsVersion && prefs_loaded )
        {
            Debug.Log( "Translation version: res " + resVersion + " prefs " + prefsVersion );
            return false;
        }

        var localizationFileUrl = string.Format( "localization/{0}.txt", currLang );
        
        asset = Resources.Load( localizationFileUrl, typeof(TextAsset) ) as TextAsset;
        if (asset == null) {
            asset = Resources.Load( localizationFileUrl.Replace(".txt", string.Empty), typeof(TextAsset) ) as TextAsset;
        }

        if ( asset == null )
        {
            Debug.LogWarning("Can't find " + localizationFileUrl );
            return false;
        }

        Locale loadedLocale;
        // Create receives the packaged version number and reports the locale written inside the
        // file through loadedLocale.
        var result = Translation.Create( resVersion, asset.text, out loadedLocale );
        if ( result == null )
        {
            Debug.LogError( "Old or wrong locale at " + localizationFileUrl );
            return false;
        }
        Debug.Log("Loaded translation " + currLang + " for locale " + getLocale() + " from resources, version " + resVersion + " prefs version " + prefsVersion );
        // A locale mismatch is only logged; the table is still stored under the requested locale.
        if (loadedLocale != currLang) {
            Debug.LogError( "Locale file " + localizationFileUrl + " is " + loadedLocale + " instead of " + currLang);
        }
        // Saving here makes the packaged table the stored copy, so the prefs step can load it on
        // the next start.
        result.SaveToPrefs( currLang );
        translation[ currLang ] = result;
        return true;
    }

    static string getLocale()
    {
        var raw = getRawLocale();
        return LocaleFromString(raw);
    }

    /// <summary>
    /// Turns a display string into a table key. Parentheses are dropped, spaces become hyphens, and
    /// the part before the first hyphen is kept, so "English (United States)" becomes
    /// "English-United-States" and then "English".
    /// </summary>
    internal static string LocaleFromString(string raw)
    {
        var locale = raw.Replace( "(", string.Empty ).Replace( ")", string.Empty ).Replace( " ", "-" );
        var split = locale.Split('-');
        if (split.Length == 0) {
            if (locale.StartsWith("Chinese", StringComparison.InvariantCultureIgnoreCase)) {
                return (string) chinese;
            }
            return locale;
        }
        var first = split[0];
        // Chinese needs the region or script to pick a table. "Chinese-China" gives
        // ChineseSimplified. "Chinese (Hong Kong SAR China)" contains China but also Hong, so it
        // gives ChineseTraditional, as does "Chinese (Taiwan)". Editor names such as
        // "ChineseSimplified" have no hyphen: they match by prefix and are then sorted by the
        // Simplified check.
        if (string.Compare(first, "Chinese", StringComparison.OrdinalIgnoreCase) == 0 || locale.StartsWith("Chinese", StringComparison.InvariantCultureIgnoreCase)) {
            var hongKongOrMacau = locale.IndexOf("Hong", StringComparison.OrdinalIgnoreCase) >= 0 || locale.IndexOf("Maca", StringComparison.OrdinalIgnoreCase) >= 0;
            if (((locale.Contains("China") || locale.Contains("china")) && !hongKongOrMacau) || locale.Contains("Simplified") || locale.Contains("simpl")) {
                return "ChineseSimplified";
            }
            return "ChineseTraditional";
        }
        return first;
    }

    static string getRawLocale()
    {
        // In the editor, the SystemLanguage enum name is used, for example "English" or
        // "ChineseTraditional".
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
            return Application.systemLanguage.ToString();
        }
        // Elsewhere, java.util.Locale supplies the default locale's display language, country and
        // variant, each rendered in English. They are joined as language-country-variant with
        // empty parts omitted, for example "Chinese-Taiwan". The variable named language holds the
        // variant.
        using ( var javaClass = new AndroidJavaClass( "java.util.Locale" ) )
        {
            using ( var englishLocale = javaClass.GetStatic<AndroidJavaObject>( "ENGLISH" ) )
            {
                using ( var currentLocale = javaClass.CallStatic<AndroidJavaObject>( "getDefault" ) )
                {
                    var language   = currentLocale.Call<string>( "getDisplayVariant", englishLocale );
                    var country    = currentLocale.Call<string>( "getDisplayCountry", englishLocale );
                    var localename = currentLocale.Call<string>( "getDisplayLanguage", englishLocale );
                    
                    if ( !string.IsNullOrEmpty( country ) ) localename += "-" + country;
                    if ( !string.IsNullOrEmpty( language ) ) localename += "-" + language;
                    
                    return localename;
                }
            }
        }
    }

    static bool LoadFromPrefs( Locale currLang )
    {
        var prefsVersion = Translation.PrefsVersion(currLang);
        Translation prefs;
        // A negative prefs version means nothing usable is stored, so TryLoadFromPrefs is not
        // attempted.
        if ( prefsVersion >= 0 && Translation.TryLoadFromPrefs( currLang, out prefs ) )
        {
            translation[ currLang ] = prefs;
            return true;
        }
        return false;
    }

    internal static string RemoteLangUrl( Locale sysLang )
    {
        // Both URL templates take the locale name as argument {0}.
        return string.Format( Translation.GAME_LOCALIZATION_URL_0, sysLang );
    }

    internal static string RemoteVersionUrl( Locale sysLang )
    {
        return string.Format( Translation.GAME_LOCALIZATION_VERSION_URL_0, sysLang );
    }

    /// <summary>
    /// Returns -1 either when the download fails or when the body is not an integer.
    /// </summary>
    internal static int RemoteVersion( Locale sysLang )
    {
        string contents;
        if ( TryLoadFromUrl( RemoteVersionUrl( sysLang ), out contents ) )
        {
            return ParseVersion( contents );
        }
        return -1;
    }

    internal static int RemoteVersion( Locale sysLang, string url )
    {
        string contents;
        if ( TryLoadFromUrl( url, out contents ) )
        {
            return ParseVersion( contents );
        }
        return -1;
    }

    /// <summary>
    /// int.TryParse accepts surrounding whitespace, so a version file containing "12" followed by a
    /// newline yields 12. Anything else, such as "v12", gives -1.
    /// </summary>
    static int ParseVersion( string str )
    {
        int version;
        if ( int.TryParse( str, out version ) )
        {
            return version;
        }
        return -1;
    }

    /// <summary>
    /// Never throws: on failure it returns false and puts the exception's text in result instead of
    /// the content. A successful body is decoded as UTF-8.
    /// </summary>
    internal static bool TryLoadFromUrl( string url, out string result )
    {
        try
        {
            var wc = new WebClient();
            var downloadData = wc.DownloadData(url);
            result = Encoding.UTF8.GetString(downloadData);
            return true;
        }
        catch (System.Exception e)
        {
            result = e.ToString();
            return false;
        }
    }

    /// <summary>
    /// Editor tool for Windows. It writes a file for every supported language into
    /// Assets/Resources/localization, using the language's own table where one exists and the
    /// English table otherwise, so each language gets a template to translate.
    /// </summary>
    public static void SaveLocalizationTemplates()
    {
        if ( Application.platform == RuntimePlatform.WindowsEditor )
        {
            var langs = SupportedLanguages();
            var engLocale = new Locale("English");
            foreach ( var lang in langs )
            {
                var localeKey = new Locale(lang);
                if ( translation.ContainsKey( localeKey ) )
                {
                    SaveToResources( localeKey, translation[ localeKey ] );
                }
                else
                {
                    SaveToResources( localeKey, translation[ engLocale ] );
                }
            }
        }
    }

    /// <summary>
    /// The twelve language names used for template export and for clearing prefs. A new list is
    /// built on every call, so callers may modify it freely.
    /// </summary>
    public static List< string > SupportedLanguages()
    {
        return new List<string>()
        {
            "English", "Russian", "German", "French",
            "Italian", "Spanish", "Portuguese", "ChineseSimplified",
            "ChineseTraditional", "Korean", "Japanese", "Arabic"
        };
    }

    public static void SaveToResources( Locale l, Translation transl )
    {
        // Paths are relative to the process working directory and mirror the Resources paths that
        // TryLoadFromResources reads.
        var resourcesFolder = "Assets/Resources/";

        var localizationFileUrl = resourcesFolder + string.Format( "localization/{0}.txt", l );
        var versionFileUrl = resourcesFolder + string.Format( "localization/{0}_version.txt", l );

        transl.SaveTo( l, localizationFileUrl );

        // The version is written with the invariant culture, so ParseVersion can read it back as a
        // plain integer.
        var str = transl.version.ToString(CultureInfo.InvariantCulture);
        Debug.Log("Saved " + l.ToString() + " translation, v "+str);
        File.WriteAllText( versionFileUrl, str );
    }

    static void InitRussian()
    {
        // The empty table is registered first and then filled in place by the steps below.
        var lang = Translation.Empty();
        translation[ russian ] = lang;
        InitRussianTiersAndLevels( lang );
        InitRussianShopItems( lang );
        AddRussianTexts( lang );
        InitRussianAchievements( lang );
    }

    static void AddRussianTexts(Translation lang)
    {
        // Dictionary.Add throws on a duplicate id, and this runs inside the static constructor, so
        // each EText may appear only once here.
        var texts = new Dictionary< EText, Text >();
        texts.Add( EText.DialogNoInternetTitle, "Ошибка" );
        texts.Add( EText.DialogNoInternetText, "Нет связи с интернетом" );
        texts.Add( EText.MainMenuShop, "магазин" );
        texts.Add( EText.MainMenuPlay, "игра" );
        texts.Add( EText.ShopEggsTab, "облики" );
        texts.Add( EText.ShopPowersTab, "силы" );
        texts.Add( EText.ShopCoinsTab, "монеты" );
        texts.Add( EText.ShopPleaseWait, "ожидайте" );
        texts.Add( EText.ShopContacting, "загрузка магазина..." );
        texts.Add( EText.ShopActive, "выбрано" );
        texts.Add( EText.ShopPurchased, "куплено" );
        texts.Add( EText.ShopBuyTitle, "Купить?" );
        // Arguments are reordered relative to English: {1} is the item and {0} the price, matching
        // the argument order passed to Format.
        texts.Add( EText.ShopBuyText_01, "Купить {1}\nза {0} монет?" );
        texts.Add( EText.ShopBuyButton, "Купить!" );
        texts.Add( EText.ShopMoreCoinsTitle, "Нужно больше монет!" );
        texts.Add( EText.ShopMoreCoinsText, "Больше монет можно\nполучить в магазине!" );
        texts.Add( EText.ShopMoreCoinsButton, "перейти" );
        texts.Add( EText.ShopCoins, "монет" );
        texts.Add( EText.FeathersTitle, "Верни свои\nпурпурные перья!" );
        texts.Add( EText.FeathersTitleComplete, "Вы собрали все перья!\nКостюм птенца закончен!" );
        texts.Add( EText.FeathersToNext, "до следующей части" );
        texts.Add( EText.FeaturedNewLook, "Хочешь выглядеть по-новому?" );
        texts.Add( EText.FeaturedCheckOut_0, "Посмотри на облик '{0}'" );
        texts.Add( EText.FeaturedPower_0, "{0}" );
        texts.Add( EText.FeaturedInTheShop, "есть в магазине" );
        texts.Add( EText.PointsForGold, "золото" );
        texts.Add( EText.TrickLevelComplete, "уровень пройден" );
        texts.Add( EText.TrickBounce, "отскок" );
        texts.Add( EText.TrickFeather, "перо" );
        texts.Add( EText.TrickRabbit, "кролик" );
        texts.Add( EText.TrickTube, "труба" );
        texts.Add( EText.TrickOutOfBounds, "ай! осторожнее!" );
        texts.Add( EText.DialogRetryTitle, "в начало?" );
        texts.Add( EText.DialogRetryText, "вы хотите запустить\nуровень заново?" );
        texts.Add( EText.DialogRetryButton, "да" );
        texts.Add( EText.DialogResetTitle, "сброс?" );
        texts.Add( EText.DialogResetText, "вы хотите\nсбросить всё?" );
        texts.Add( EText.DialogResetButton, "сбросить" );
        texts.Add( EText.DialogToMenuTitle, "выйти в меню?" );
        texts.Add( EText.DialogToMenuText, "Уровень придётся\nпроходить сначала." );
        texts.Add( EText.DialogToMenuButton, "выйти" );
        texts.Add( EText.ButtonOkLogin, "войти" );
        texts.Add( EText.ButtonOkGroup, "к группе" );
        texts.Add( EText.ButtonOkShare, "поделиться" );
        texts.Add( EText.DialogNoAppstoreTitle, "увы" );
        texts.Add( EText.DialogNoAppstoreText, "не получается\nсоединиться\nс магазином" );
        texts.Add( EText.DialogNoAppstoreLongText, "В настоящий момент\nмагазин не доступен\nпроверьте подключение\nи попробуйте ещё раз" );
        texts.Add( EText.DialogNoAppstoreButton, "повторить" );
        texts.Add( EText.DialogNoBilling, "покупка недоступна" );
        texts.Add( EText.PurchaseFailedTitle, "Ошибка" );
        texts.Add( EText.PurchaseFailedText_0, "Купить не удалось\n{0}" );
        texts.Add( EText.Ok, "Ok" );
        texts.Add( EText.Cancel, "отмена" );
        texts.Add( EText.ShopMaxLevel, "макс" );
        texts.Add( EText.DialogLockedTitle, "мир закрыт" );
        texts.Add( EText.DialogLockedText, "недостаточно перьев!" );
        texts.Add( EText.DialogLockedByCoins, "недостаточно монет\nхотите больше монет?" );
        texts.Add( EText.DialogLockedButton, "да" );
        texts.Add( EText.DialogBuyWorld, "купить мир" );
        texts.Add( EText.DialogBuyWorldUseCoins_0, "Купить за {0} монет?" );
        texts.Add( EText.TipTubesTitle, "Трубы!" );
        texts.Add( EText.TipTubesText, "используйте\nкрасные трубы\nони перенесут вас\nв другое место\nи дадут очки!" );
        texts.Add( EText.TipHowToShootTitle, "Как играть" );
        texts.Add( EText.TipHowToShootText, "Укажи направление\nдвижением пальца\nот яйца и отпусти\nчтобы катиться" );
        texts.Add( EText.TipLookAroundTitle, "Осмотритесь!" );
        texts.Add( EText.TipLookAroundText, "Двигайте пальцем\nвокруг птенца\nчтобы осмотреться." );
        texts.Add( EText.TipRabbitsTitle, "Кролики!" );
        texts.Add( EText.TipRabbitsText, "Кролики в шлемах\nтолкают птенца,\nно и дают\nбольше очков!" );
        texts.Add( EText.FlybyBest, "лучшее:" );
        texts.Add( EText.VictoryTitle, "уровень пройден" );
        texts.Add( EText.VictoryPts, "очков" );
        texts.Add( EText.VictoryFeatherBonus, "бонус" );
        texts.Add( EText.VictoryNewHighscore, "новый рекорд" );
        texts.Add( EText.VictoryShopTitle, "внезапно!" );
        texts.Add( EText.VictoryShopText, "вы набрали\n достаточно монет\nчтобы купить\nэту штуку!" );
        texts.Add( EText.VictoryShopButton, "в магазин" );
        texts.Add( EText.Loading, "загружается" );
        texts.Add( EText.TierBuyFull, "новая версия!" );
        texts.Add( EText.TierGetMoreLevels, "больше уровней!" );
        texts.Add( EText.TierMoreLevels, "больше уровней" );
        texts.Add( EText.TierBuy, "купить!" );
        texts.Add( EText.TierDownload, "загрузить!" );
        texts.Add( EText.PauseContinue, "играть" );
        texts.Add( EText.PauseRetry, "заново" );
        texts.Add( EText.PauseToMenu, "выйти" );
        texts.Add( EText.FeathersGoodjob1, "Отлично!\nА вот и крылышко собралось!" );
        texts.Add( EText.FeathersGoodjob2, "Чудесно!\nЕщё одна часть костюма готова!" );
        texts.Add( EText.FeathersGoodjob3, "Прекрасно!\nЕщё одна часть костюма готова!" );
        texts.Add( EText.FeathersGoodjob4, "Удивительно!\nВы собрали весь костюм!" );
        texts.Add( EText.FeathersCollected_0, "Собрано {0} перьев!" );
        texts.Add( EText.FeathersReward, "награда" );
        texts.Add( EText.TierUnlock, "открыть!" );
        texts.Add( EText.RateTitle, "Оцените игру!" );
        texts.Add( EText.RateTextItunes, "Мы будем признательны за оценку игры в iTunes" );
        texts.Add( EText.RateTextMarket, "Мы будем признательны за оценку игры в Android Market" );
        texts.Add( EText.ItemTitle_0, "облик «{0}»" );

        // Keys become enum member names, the form GetText looks up with id.ToString(). String keys
        // also let loaded tables carry entries that are not EText members, such as the
        // "__minigame_" keys that MiniGameName reads.
        lang.text = new SortedDictionary< string, Text >();
        foreach ( var entry in texts )
        {
            lang.text.Add( entry.Key.ToString(), entry.Value );
        }
    }
    
    /// <summary>
    /// No shop items are built in, so Item can find Russian shop items only in a loaded table.
    /// </summary>
    static void InitRussianShopItems(Translation lang)
    {
    }

    /// <summary>
    /// The tier and level counts (9, then 12, 12 and 12) match the English table, so
    /// LevelNumberSequentially gives the same numbers in both languages.
    /// </summary>
    static void InitRussianTiersAndLevels( Translation lang )
    {
        lang.tiersList.Add( new Translation.TierTranslation( "Двор", new Text[] {
            "Катись!",
            "Рикошеты",
            "Короткий маршрут",
            "Кнопки и трубы",
            "Выбери сторону",
            "Кролики на пути",
            "Пройти по доске",
            "Большой двор",
            "веселье в саду"
        }));
        // Levels after the ninth are labeled with letters, and Level returns these labels
        // unchanged.
        lang.tiersList.Add( new Translation.TierTranslation( "Парк", new Text[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "А",
            "Б",
            "В",
        }));
        lang.tiersList.Add( new Translation.TierTranslation( "Крыши", new Text[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "А",
            "Б",
            "В",
        }));
        lang.tiersList.Add( new Translation.TierTranslation( "Пляж", new Text[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "А",
            "Б",
            "В",
        }));
    }
    
    /// <summary>
    /// No achievements are built in; GetAchievement and GetAchievementDesc depend on a loaded table
    /// for them.
    /// </summary>
    static void InitRussianAchievements(Translation lang)
    {
    }
    
    static void InitEnglish()
    {
        // Same build order as InitRussian. This is the table CurrLangOrEnglish falls back to.
        var lang = Translation.Empty();
        translation[ english ] = lang;
        InitEnglishTiersAndLevels( lang );
        InitEnglishShopItems( lang );
        AddEnglishTexts( lang );
        InitEnglishAchievements( lang );
    }

    static void AddEnglishTexts(Translation lang)
    {
        // Built-in English texts. The Ability ids and Level_0 are absent here, so without a loaded
        // table GetText returns those id names instead.
        var texts = new Dictionary< EText, Text >();
        texts.Add( EText.DialogNoInternetTitle, "Error" );
        texts.Add( EText.DialogNoInternetText, "Can't connect to internet" );
        texts.Add( EText.MainMenuShop, "Shop" );
        texts.Add( EText.MainMenuPlay, "Play!" );
        texts.Add( EText.ShopEggsTab, "Eggs" );
        texts.Add( EText.ShopPowersTab, "Powers" );
        texts.Add( EText.ShopCoinsTab, "Coins" );
        texts.Add( EText.ShopPleaseWait, "Please wait" );
        texts.Add( EText.ShopContacting, "Contacting App Store..." );
        texts.Add( EText.ShopActive, "Active" );
        texts.Add( EText.ShopPurchased, "Purchased" );
        texts.Add( EText.ShopBuyTitle, "Buy item?" );
        texts.Add( EText.ShopBuyText_01, "Use {0} coins\nto get {1}" );
        texts.Add( EText.ShopBuyButton, "Buy!" );
        texts.Add( EText.ShopMoreCoinsTitle, "Need More Coins!" );
        texts.Add( EText.ShopMoreCoinsText, "Get more on the coins page!" );
        texts.Add( EText.ShopMoreCoinsButton, "get coins!" );
        texts.Add( EText.ShopCoins, "coins" );
        texts.Add( EText.FeathersTitle, "Get your purple\nfeathers back!" );
        texts.Add( EText.FeathersTitleComplete, "You have all feathers\nThe Feather suit is complete" );
        texts.Add( EText.FeathersToNext, "to next piece" );
        texts.Add( EText.FeaturedNewLook, "Need a new look?" );
        texts.Add( EText.FeaturedCheckOut_0, "Check out {0} egg" );
        texts.Add( EText.FeaturedPower_0, "{0}" );
        texts.Add( EText.FeaturedInTheShop, "Available in the shop" );
        texts.Add( EText.PointsForGold, "gold" );
        texts.Add( EText.TrickLevelComplete, "Level Comlplete" );
        texts.Add( EText.TrickBounce, "bounce" );
        texts.Add( EText.TrickFeather, "feather" );
        texts.Add( EText.TrickRabbit, "rabbit" );
        texts.Add( EText.TrickTube, "tube" );
        texts.Add( EText.TrickOutOfBounds, "Ack! watch out!" );
        texts.Add( EText.DialogRetryTitle, "Restart?" );
        texts.Add( EText.DialogRetryText, "You will lose progress\non the current level" );
        texts.Add( EText.DialogRetryButton, "ok" );
        texts.Add( EText.DialogResetTitle, "Reset?" );
        texts.Add( EText.DialogResetText, "You will lose\n allprogress" );
        texts.Add( EText.DialogResetButton, "reset" );
        texts.Add( EText.DialogToMenuTitle, "exit to menu?" );
        texts.Add( EText.DialogToMenuText, "You will lose progress\non the current level" );
        texts.Add( EText.DialogToMenuButton, "ok" );
        texts.Add( EText.ButtonOkLogin, "Login" );
        texts.Add( EText.ButtonOkGroup, "To Group" );
        texts.Add( EText.ButtonOkShare, "Share" );
        texts.Add( EText.DialogNoAppstoreTitle, "Sorry" );
        texts.Add( EText.DialogNoAppstoreText, "Can't connect\nto App Store" );
        texts.Add( EText.DialogNoAppstoreLongText, "App Store is not accesible\nat the moment. Please\ncheck your internet\nconnection and try again" );
        texts.Add( EText.DialogNoAppstoreButton, "Retry" );
        texts.Add( EText.DialogNoBilling, "Billing not supported" );
        texts.Add( EText.PurchaseFailedTitle, "Purchase Failed" );
        texts.Add( EText.PurchaseFailedText_0, "Unable to complete purchase at this time ({0})" );
        texts.Add( EText.Ok, "Ok" );
        texts.Add( EText.Cancel, "Cancel" );
        texts.Add( EText.ShopMaxLevel, "Max" );
        texts.Add( EText.DialogLockedTitle, "World Locked" );
        texts.Add( EText.DialogLockedText, "Not enough feathers!" );
        texts.Add( EText.DialogLockedByCoins, "Not enough coins\nGet more coins ?" );
        texts.Add( EText.DialogLockedButton, "Ok" );
        texts.Add( EText.DialogBuyWorld, "Buy world" );
        texts.Add( EText.DialogBuyWorldUseCoins_0, "Use {0} coins ?" );
        texts.Add( EText.TipTubesTitle, "tubes !" );
        texts.Add( EText.TipTubesText, "use the red tubes. \nYou can travel\naround in them.\nThey also give\nyou points !" );
        texts.Add( EText.TipHowToShootTitle, "How to shoot !" );
        texts.Add( EText.TipHowToShootText, "Touch and drag\naway from egg\nto aim.\nrelease to shoot !" );
        texts.Add( EText.TipLookAroundTitle, "Look around !" );
        texts.Add( EText.TipLookAroundText, "Drag around egg\nto look around." );
        texts.Add( EText.TipRabbitsTitle, "Rabbits !" );
        texts.Add( EText.TipRabbitsText, "helmet rabbits\nare annoying !\nThey push you\nwhen hit, but you\nalso get points !" );
        texts.Add( EText.FlybyBest, "best:" );
        texts.Add( EText.VictoryTitle, "level complete" );
        texts.Add( EText.VictoryPts, "pts" );
        texts.Add( EText.VictoryFeatherBonus, "bonus" );
        texts.Add( EText.VictoryNewHighscore, "new highscore" );
        texts.Add( EText.VictoryShopTitle, "Cool stuff available !" );
        texts.Add( EText.VictoryShopText, "You have enough\ncoins to buy\nthis item !" );
        texts.Add( EText.VictoryShopButton, "Go to shop" );
        texts.Add( EText.Loading, "Loading" );
        texts.Add( EText.TierBuyFull, "Buy new version!" );
        texts.Add( EText.TierGetMoreLevels, "Get more levels!" );
        texts.Add( EText.TierMoreLevels, "More levels" );
        texts.Add( EText.TierBuy, "Buy!" );
        texts.Add( EText.TierDownload, "Download!" );
        texts.Add( EText.PauseContinue, "continue" );
        texts.Add( EText.PauseRetry, "restart" );
        texts.Add( EText.PauseToMenu, "menu" );
        texts.Add( EText.FeathersGoodjob1, "Good job!\nYou got a piece!" );
        texts.Add( EText.FeathersGoodjob2, "Great !\nYou got another piece !" );
        texts.Add( EText.FeathersGoodjob3, "Superb !\nYou got another piece !" );
        texts.Add( EText.FeathersGoodjob4, "Amazing !\nYou have completed your suit!" );
        texts.Add( EText.FeathersCollected_0, "{0} Feathers collected !" );
        texts.Add( EText.FeathersReward, "reward" );
        texts.Add( EText.TierUnlock, "unlock!" );
        texts.Add( EText.RateTitle, "Rate us!" );
        texts.Add( EText.RateTextItunes, "Please take the time to rate our game in iTunes" );
        texts.Add( EText.RateTextMarket, "Please take the time to rate our game in Market" );
        texts.Add( EText.ItemTitle_0, "skin '{0}'" );

        lang.text = new SortedDictionary< string, Text >();
        foreach ( var entry in texts )
        {
            lang.text.Add( entry.Key.ToString(), entry.Value );
        }
    }

    /// <summary>
    /// No shop items are built in for English either, so item names come only from a loaded table.
    /// </summary>
    static void InitEnglishShopItems(Translation lang)
    {
    }

    /// <summary>
    /// The order of tiers here defines the tier index used by Tier, Level and
    /// LevelNumberSequentially: 0 Yard, 1 Park, 2 Roof, 3 Beach.
    /// </summary>
    static void InitEnglishTiersAndLevels( Translation lang )
    {
        lang.tiersList.Add( new Translation.TierTranslation( "Yard", new Text[] {
            "Roll Out",
            "Border Shot",
            "Easy Tube",
            "Power Control And Tubes",
            "Pick a side",
            "Rabbits in the Way",
            "Walk The Plank",
            "The longest yard",
            "Garden Party"
        }));
        lang.tiersList.Add( new Translation.TierTranslation( "Park", new Text[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "A",
            "B",
            "C",
        }));
        lang.tiersList.Add( new Translation.TierTranslation( "Roof", new Text[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "A",
            "B",
            "C",
        }));
        lang.tiersList.Add( new Translation.TierTranslation( "Beach", new Text[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "A",
            "B",
            "C",
        }));
    }
    
    static void InitEnglishAchievements(Translation lang)
    {
    }
    
    /// <summary>
    /// Maps a locale without a table to one that may have one. Belarusian and Ukrainian map to
    /// Russian, any Chinese variant to ChineseSimplified, and everything else to English. Checks
    /// run in order, and the first substring match wins.
    /// </summary>
    internal static Locale FallbackLocale(Locale gameLang)
    {
        if ( gameLang.Contains( "Belorus" ) ) return russian;
        if ( gameLang.Contains( "Belarus" ) ) return russian;
        if ( gameLang.Contains( "Ukrain" ) ) return russian;
        if ( gameLang.Contains( "Chinese" ) ) return chinese;

        return english;
    }

    /// <summary>
    /// Maps each EAbility to its EText id; any value not listed becomes AbilityNone. The lookup
    /// goes through GetText, so a missing entry shows the id name.
    /// </summary>
    internal static Text GetAbility(EAbility ability)
    {
        EText id;
        switch ( ability )
        {
        case EAbility.Change:
            id = EText.AbilityChange;
            break;

        case EAbility.Float:
            id = EText.AbilityFloat;
            break;

        case EAbility.Iron:
            id = EText.AbilityIron;
            break;

        case EAbility.Jump:
            id = EText.AbilityJump;
            break;

        case EAbility.Magnet:
            id = EText.AbilityMagnet;
            break;

        case EAbility.Stop:
            id = EText.AbilityStop;
            break;

        case EAbility.Thrust:
            id = EText.AbilityThrust;
            break;

        default:
            id = EText.AbilityNone;
            break;
        }
        return GetText( id );
    }

    /// <summary>
    /// Clears stored tables only for the supported languages. The in-memory dictionary and currLang
    /// keep their current content.
    /// </summary>
    public static void ClearPrefs()
    {
        foreach ( var key in SupportedLanguages() )
        {
            Translation.ClearPrefs( key );
        }
    }

    public static Text MiniGameName( int tier )
    {
        var langDict = translation[ CurrLangOrEnglish() ].text;

        // Mini-game names use string keys outside EText, so tier 2 reads "__minigame_2". A missing
        // key is logged, and the key itself is returned as the name.
        var key = string.Format( "{0}{1}", "__minigame_", tier );

        if ( !langDict.ContainsKey( key ) )
        {
            Debug.LogWarning( "There is no key for mini game: " + key );
            return key;
        }
        return langDict[ key ];
    }

    /// <summary>
    /// Lets string literals and concatenations be used wherever a Text is expected, as in the
    /// built-in tables and the fallback return values above.
    /// </summary>
    public static implicit operator Text(string text)
    {
        return new Text(text);
    }
}
