/*
 * Holds localized strings and reads and writes them as line-based "key=value" text. TextEntry
 * keeps one string with a size multiplier and puts it, scaled, on a TextMesh or GUIText.
 * Translation.LoadFrom splits the contents into a TranslationSave dictionary and requires the
 * language key. It then sends each key, by its prefix, into general texts, tiers and levels, shop
 * items, achievements, comics or minigame names. CreateSavedContens turns those tables back into
 * the same text. That text is cached in PlayerPrefs under names built from the locale, together
 * with a version number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Social.Facebook;

using Statistics;

/// <summary>
/// One localized string plus the scale factor for its label; a sizeMultiplier of 1 means unscaled,
/// and ApplyAttributesTo leaves it out of the save.
/// </summary>
public class TextEntry
{
    internal string   text;

    internal float sizeMultiplier = 1f;

    internal TextEntry( string text )
    {
        // In stored text "//" stands for a line break, because the save format puts one entry per
        // line and would split a real newline into two entries.
        this.text   =   text.Replace("//", "\n");
    }

    /// <summary>
    /// If id is missing from save, ReadAttributesFrom only logs an error, so text stays null.
    /// </summary>
    internal TextEntry( string id, TranslationSave save )
    {
        ReadAttributesFrom( id, save );
    }

    public string GetText()
    {
        return  text;
    }

    internal void ApplyAttributesTo( string id, TranslationSave save )
    {
        // Line breaks are turned back into "//" so the value stays on one line of the saved text.
        string                          lenn    =   text.Replace("\n", "//");
        save.Set( id,                   lenn);
        // The size is written only when it differs from 1. For example, id "Ok" with 1.25 adds
        // "Ok__size" = "1.25", while a multiplier of 1 adds no line.
        if ( sizeMultiplier != 1 )
        {
            save.Set( 
                SizeAttribute( id ),    
                sizeMultiplier.ToString( System.Globalization.CultureInfo.InvariantCulture ).Replace(",", ".") 
                );
        }
    }

    /// <summary>
    /// Builds the key holding an entry's size: "Ok" gives "Ok__size". With an empty id it gives the
    /// bare suffix that LoadFrom uses to skip size keys.
    /// </summary>
    internal static string SizeAttribute( string id )
    {
        return  id              +   "__size";
    }

    /// <summary>
    /// Changes nothing but an error log when id is missing, so the earlier text and multiplier
    /// remain. When the text exists but no size key does, the multiplier also keeps its previous
    /// value.
    /// </summary>
    internal void ReadAttributesFrom( string id, TranslationSave save )
    {
        if ( save.Has(id) )
        {
            text            =   save.Get(id).Replace("//", "\n");
            //read size too
            if ( save.Has(
                SizeAttribute(id) 
                ) )
            {
                string  sizeParam       =   save.Get( 
                    SizeAttribute(id) 
                    );
                // The invariant culture is tried first, then the current one, so "1.25" parses on
                // a device whose decimal mark is a comma; if both fail the scale goes back to 1.
                if(
                    !float.TryParse(
                        sizeParam,
                        System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture,
                        out sizeMultiplier
                    )
                &&  !float.TryParse(
                        sizeParam,
                        out sizeMultiplier
                    )
                )
                    sizeMultiplier       =   1f;       
            }                                   
        }
        else
        {
            Debug.LogError( "Text entry " + id + " not found in localization" );
        }
    }

    /// <summary>
    /// Formats text with prms, then wraps the result in the two tags; text "{0}/{1}" with 3 and 10
    /// and tags "[" "]" shows "[3/10]".
    /// </summary>
    internal void FormatText( string tagOpen, string tagClose, TextMesh mesh, params object[] prms )
    {
        string  tot    =   tagOpen + string.Format(text, prms) + tagClose;
        SetText( mesh, tot );
    }

    internal void FormatTextWithAdditional( TextMesh mesh, string format, params object[] prms )
    {
        // The stored text is formatted first and the result becomes argument {0} of format: text
        // "{0} of {1}" with 3, 5 and format "({0})" gives "(3 of 5)".
        string  final   =   string.Format( format, string.Format( text, prms ) );
        SetText( mesh, final );
    }

    internal void FormatText( TextMesh mesh, params object[] prms )
    {
        string  final       =   string.Format(text, prms);
        SetText( mesh, final );
    }

    internal void SetText( TextMesh mesh )
    {
        SetText( mesh, text );
    }
    /// <summary>
    /// All TextMesh overloads end here. A null mesh is logged and skipped. The scale is set before
    /// the text. A TextMeshFormatter on the object, when present, sets the text instead of
    /// mesh.text.
    /// </summary>
    private void SetText( TextMesh mesh, string textToSet )
    {
        if ( mesh == null )
        {
            Debug.LogWarning("TextMesh is null in TextEntry " + textToSet );
            return;
        }

        SetScale(mesh);

        TextMeshFormatter formatter  =   mesh.gameObject.GetComponent<TextMeshFormatter>();
        if ( formatter == null ){
            mesh.text   =   textToSet;
        } else {
            formatter.SetText( textToSet );
        }

    }

    /// <summary>
    /// Scales from the remembered original rather than the current scale, so repeated calls do not
    /// compound. With an original of 1 and a multiplier of 1.2, two calls leave 1.2, not 1.44.
    /// </summary>
    private void SetScale(TextMesh mesh)
    {
        TextLocalScaleHolder h    =   mesh.gameObject.GetComponent<TextLocalScaleHolder>();
        Vector3              scale;
        if ( h != null )
        {
            scale               =   h.originalLocalScale;
        }
        else
        {
            h                   =   mesh.gameObject.AddComponent<TextLocalScaleHolder>();
            // The original scale is copied right away, because AddComponent does not run Awake on
            // an inactive object.
            h.originalLocalScale=   mesh.transform.localScale;
            scale               =   h.originalLocalScale; 
        }
        mesh.transform.localScale = scale * sizeMultiplier;
    }

    /// <summary>
    /// Same scaling as the TextMesh path, but with the unformatted text and no TextMeshFormatter.
    /// </summary>
    internal void SetText( GUIText t )
    {
        if ( t == null )
        {
            Debug.LogWarning("TextMesh is null in TextEntry " + text );
            return;
        }

        TextLocalScaleHolder h    =   t.gameObject.GetComponent<TextLocalScaleHolder>();
        Vector3              scale;
        if ( h != null )
        {
            scale               =   h.originalLocalScale;
        }
        else
        {
            h                   =   t.gameObject.AddComponent<TextLocalScaleHolder>();
            h.originalLocalScale=   t.transform.localScale;
            scale               =   h.originalLocalScale; 
        }

        t.text              =   text;
        t.transform.localScale = scale * sizeMultiplier;
    }
}

/// <summary>
/// Remembers a label's scale from before any size multiplier was applied, so that TextEntry can
/// rescale it from that base.
/// </summary>
class TextLocalScaleHolder : MonoBehaviour
{
    public Vector3 originalLocalScale;

    void Awake()
    {
        originalLocalScale  =   transform.localScale;
    }
}

/// <summary>
/// A full set of localized strings for one language, split into tables by kind, together with the
/// version it was cached with.
/// </summary>
public class Translation
{
    /// <summary>
    /// A tier's name and its level names, indexed by level; LoadFrom pads the list with empty
    /// entries so a level key can fill its slot in any order.
    /// </summary>
    public class TierTranslation{
        public Text          tierName;
        public List<Text>    levelNames;

        public TierTranslation(){
            tierName        =   string.Empty;
            levelNames      =   new List<Text>(); 
        }

        public TierTranslation( Text tierName, IEnumerable<Text> levelNames )
        {
            this.tierName   =   tierName;
            this.levelNames =   new List<Text>( levelNames );
        }
    }

    /// <summary>
    /// A name and a description. The parameterless constructor creates both, so LoadFrom can read
    /// into either one directly. The two-argument form may hold null, which CreateTextEntry skips
    /// with a warning.
    /// </summary>
    public class ItemTranslation{
        public Text name;
        public Text desc;

        public ItemTranslation()
        {
            name    =   new Text();
            desc    =   new Text();
        }
        public ItemTranslation( Text name,  Text desc ) 
        {
            this.name   =   name;
            this.desc   =   desc;
        }
    }

    /// <summary>
    /// The key naming the contents' language; LoadFrom rejects contents without it.
    /// </summary>
    const string SAVE_LANGUAGE          =   "__language";

    /// <summary>
    /// The {0} in the tier and level templates is filled with AppConfig.LOCALIZATION_PREFIX by
    /// SAVE_TIER and SAVE_LEVEL, and the indexes are appended after that.
    /// </summary>
    const string SAVE_TIER_0            =   "__tier_{0}_";

    const string SAVE_LEVEL_0           =   "__level_{0}_";

    /// <summary>
    /// After an achievement prefix comes the enum name, '_', and a level index. "__achievement_"
    /// and "__achievementdesc_" differ at the character after "achievement", so neither starts with
    /// the other, and the same holds for the two shop prefixes. LoadFrom's StartsWith checks
    /// therefore cannot confuse them.
    /// </summary>
    const string SAVE_ACHIEVEMENT       =   "__achievement_";
    const string SAVE_ACHIEVEMENT_DESC  =   "__achievementdesc_";
    
    const string SAVE_SHOP              =   "__shop_";
    const string SAVE_SHOP_DESC         =   "__shopdesc_";

    const string SAVE_COMICS            =   "__comics_";

    public const string MINIGAMENAME     =   "__minigame_";

    /// <summary>
    /// Each of these templates is formatted with a locale: the PREFS names are PlayerPrefs keys,
    /// and the RES names and URLs follow the same naming under a resources folder and the game web
    /// page.
    /// </summary>
    internal const string PREFS_SAVE_0    =   "{0}.txt";
    internal const string PREFS_VERSION_0 =   "{0}_version.txt";

    public const string RES_SAVE_0       =   "localization/{0}.txt";
    public const string RES_VERSION_0    =   "localization/{0}_version.txt";
    
    /// <summary>
    /// Separator between the parts of level and achievement keys, also used to split them when
    /// loading.
    /// </summary>
    const char  _                       =   '_';

    public class AchievementTranslation{
        public List<ItemTranslation> names;
        public AchievementTranslation(){
            names       =   new List<ItemTranslation>();
        }
    }

    public class ComicsTranslation{
        public Text          title;

        public ComicsTranslation( Text title ){
            this.title      =   title;
        }
    }

    /// <summary>
    /// SAVE_TIER and SAVE_LEVEL are built on each read from AppConfig.LOCALIZATION_PREFIX, so
    /// saving and loading must use the same prefix for tier and level keys to match.
    /// </summary>
    private string SAVE_TIER{
        get{
            return  string.Format( SAVE_TIER_0, AppConfig.LOCALIZATION_PREFIX );
        }
    }

    private string SAVE_LEVEL{
        get{
            return  string.Format( SAVE_LEVEL_0, AppConfig.LOCALIZATION_PREFIX );
        }
    }

    internal static string  GAME_LOCALIZATION_URL_0{
        get{
            return  AppConfig.GAME_WEB_PAGE +  "/localization/{0}.txt";
        }
    }

    internal static string  GAME_LOCALIZATION_VERSION_URL_0{
        get{
            return  AppConfig.GAME_WEB_PAGE +"/localization/{0}_version.txt";
        }
    }

    /// <summary>
    /// Stored next to the cached contents by SaveToPrefs; it is -1 when loaded from prefs that have
    /// contents but no version key.
    /// </summary>
    public int version;

    /// <summary>
    /// Holds EText names, minigame names and unrecognized keys, each under its full key.
    /// </summary>
    internal SortedDictionary<string, Text> text      =   new SortedDictionary<string, Text>();

    internal List<TierTranslation>          tiersList =   new List<TierTranslation>();

    internal Dictionary<string, ItemTranslation>    shopItems =   new Dictionary<string, ItemTranslation>();
    internal Dictionary<EAchievement, AchievementTranslation>    achievements =   new Dictionary<EAchievement, AchievementTranslation>();
    internal Dictionary<EComics, ComicsTranslation> comics  =   new Dictionary<EComics, ComicsTranslation>();

    protected Translation()
    {
        version         =   0;
    }

    /// <summary>
    /// The shop item IDs, in the order that AddShopItemNames expects its names array.
    /// </summary>
    private static List<string> shop_uids =   new List<string>(new string[]{
            "skin0",
            "skin1",
            "skin2",
            "skin3",
            "skin8ball",
            "skinBlackBird",
            "skinrambo",
            "skin4",
            "skinBarbie",
            "skineplacebo",
            "skinzombie",
            "skinsmiley",
            "skinpurpledino",
            "skingreendino",
            "skinSingleStar",
            "skinfootball",
            "skinSunFlower",
            "skinPlay",
            "skinbluestarcloud",
            "skinblush",
            "skinPeach",
            "skinrogers",
            "skinOrganic",
            "skinCristmassball",
            "skinCristmassballRed",
            "powershot",
            "holemagnet",
            "feathermagnet",
            "inapp_001",
            "inapp_002",
            "inapp_003",
            "inapp_004",
            "inapp_005",
            "inapp_006",
            "inapp_007",
            "inapp_008",
            "jeans"
        });

    /// <summary>
    /// Returns null when the contents lack the language key. innerLang is the language named inside
    /// the contents, which may differ from the one the caller asked for.
    /// </summary>
    public static Translation   Create( int version, string contens, out Locale innerLang )
    {
        Translation t =   new Translation();
        t.version   =   version;
        if ( !t.LoadFrom( contens, out innerLang ) )
            return  null;
        return  t;
    }

    internal static Translation Empty(){
        return  new Translation();
    }

    /// <summary>
    /// Replaces every shop entry. names[i] becomes the name of shop_uids[i], and descriptions are
    /// left null. A length mismatch logs an error and leaves the table untouched.
    /// </summary>
    internal void AddShopItemNames( string[] names )
    {
        if ( names.Length != shop_uids.Count )
        { 
            Debug.LogError("names.Count != uids.Count in shop items!");
            return;
        }

        int n=   shop_uids.Count;
        shopItems.Clear();
        for ( int i=0; i < n; i++ )
        {
            shopItems.Add( shop_uids[i], new ItemTranslation( names[i], null ) );
        }
    }

    internal void SaveTo( Locale langOfThis, string path )
    {
        string contens  =   CreateSavedContens( langOfThis );
        System.IO.File.WriteAllText(path, contens);
    }

    /// <summary>
    /// Writes the language key and then every table through TextEntry-style attributes into a
    /// TranslationSave, whose ToString is the text that LoadFrom reads back.
    /// </summary>
    private string CreateSavedContens( Locale langOfThis )
    {
        TranslationSave save    =   new TranslationSave();
        //write language used in this translation
        string  systemLanguage  =   langOfThis;
        save.Set( SAVE_LANGUAGE, systemLanguage );
        foreach( KeyValuePair<string, Text> p in text ){
            CreateTextEntry(save, p.Key, p.Value);
        }
        //write tier stuff

        int tiersCnt    =   tiersList.Count;
        for( int i = 0; i < tiersCnt; i++ ){
            int     levelCnt    =   tiersList[i].levelNames.Count;
            // Tier indexes get at least two digits, so tier 3 gets SAVE_TIER followed by "03", and
            // tier 12 gets "12".
            string  tk          =   string.Format(SAVE_TIER + "{0:00}", i);
            tiersList[i].tierName.ApplyAttributesTo( 
                tk,
                save );

            for( int l = 0; l < levelCnt; l++ )
            {
                // Tier 1, level 4 gives SAVE_LEVEL followed by "01_04", which LoadFrom splits at
                // '_' back into 1 and 4.
                string  levk    =   string.Format(SAVE_LEVEL + "{0:00}" + _ + "{1:00}", i, l );
                tiersList[i].levelNames[l].ApplyAttributesTo(
                    levk,
                    save
                    );
            }
        }

        //write shop
        foreach ( KeyValuePair<string, ItemTranslation> p in shopItems ) {
            CreateTextEntry(save, ShopKey( p.Key ), p.Value.name);
            CreateTextEntry(save, ShopDescKey( p.Key ), p.Value.desc); 
        }

        // Each achievement level writes its name and description under keys ending in that level's
        // index.
        foreach( KeyValuePair<EAchievement, AchievementTranslation> p in achievements ){
            int achievementLevelsCount = p.Value.names.Count;
            for( int level = 0; level < achievementLevelsCount; level++ )
            {
                CreateTextEntry(save, AchievementKey( p.Key, level ),     p.Value.names[level].name);
                CreateTextEntry(save, AchievementDescKey( p.Key, level ), p.Value.names[level].desc);
            }
        }

        foreach( KeyValuePair<EComics, ComicsTranslation> p in comics ) {
            CreateTextEntry(save, ComicsKey( p.Key ), p.Value.title );
        }

        return  save.ToString();
    }

    private string ComicsKey( EComics key )
    {
        return  SAVE_COMICS + key;
    }

    private string AchievementKey( EAchievement achie, int index)
    {
        // The key is the prefix, the enum name, '_' and the index; for level 2 it ends in "_2".
        return string.Format( "{0}{1}{2}{3}", SAVE_ACHIEVEMENT, achie, _, index );
    }

    private string AchievementDescKey( EAchievement achie, int index )
    {
        return string.Format( "{0}{1}{2}{3}", SAVE_ACHIEVEMENT_DESC, achie, _, index );
    }

    private static string ShopKey( string shopItemId ) {
        return  SAVE_SHOP + shopItemId;
    }
    private static string ShopDescKey( string shopItemId ) {
        return  SAVE_SHOP_DESC + shopItemId;
    }

    internal string PrefsContens( Locale langOfThis )
    {
        return  CreateSavedContens( langOfThis );
    }

    /// <summary>
    /// The contents and the version go under two separate keys for the locale, and TryLoadFromPrefs
    /// and PrefsVersion read them back.
    /// </summary>
    internal void SaveToPrefs( Locale langOfThis )
    {
        PlayerPrefs.SetString( PrefsContensName(langOfThis), PrefsContens(langOfThis) );
        PlayerPrefs.SetInt( PrefsVersionName(langOfThis), version  );
    }

    internal static string PrefsVersionName(Locale langOfThis)
    {
        return string.Format(PREFS_VERSION_0, langOfThis);
    }

    private static string PrefsContensName(Locale langOfThis)
    {
        return string.Format( PREFS_SAVE_0, langOfThis );
    }

    /// <summary>
    /// Fills the tables of this instance. text.Add and comics.Add throw on keys already present, so
    /// each instance is loaded once, as Create does with a new one. Returns false only when the
    /// language key is missing.
    /// </summary>
    public bool LoadFrom( string contens, out Locale locale )
    {
        TranslationSave save    =   new TranslationSave();
        // Splitting on both '\n' and '\r' handles either line ending, and dropping empty entries
        // skips blank lines.
        string[]    lines       =   contens.Split(new char[]{'\n','\r'}, System.StringSplitOptions.RemoveEmptyEntries);
        StringBuilder   warning =   new StringBuilder("Localization errors:\n");

        int         wlen        =   warning.Length;

        foreach (string line in lines) {
            // The split happens at the first '=', so a value may contain '=': "a=b=c" gives key
            // "a" and value "b=c". Lines without '=' are ignored.
            int eq  =   line.IndexOf('=');
            if ( eq < 0 )
                continue;

            string  key         =   line.Substring(0, eq).Trim();
            string  value       =   line.Substring( eq + 1, line.Length - eq -1 ).Trim();
            save.Set(key, value);
        }

        //read system language
        locale      =   Text.LocaleFromString("English");
        if ( save.Has(SAVE_LANGUAGE) ){
            string  lstr    =   save.Get( SAVE_LANGUAGE );
            locale          =   Text.LocaleFromString(lstr);
        }else{
            Debug.LogWarning(
                "cant find language key in translation, clearing: " + SAVE_LANGUAGE
                );
            return  false;
        }

        // Each key is checked against the EText names first and then against the prefixes in
        // order. Keys are unique because TranslationSave is a dictionary.
        foreach (KeyValuePair<string, string> p in save) {
            string  s   =   p.Key;
            // A size key is read along with the text it belongs to.
            if ( s.EndsWith( TextEntry.SizeAttribute( string.Empty ) ) )
                continue;

            if ( Enum.IsDefined( typeof(EText), s ) ){
                Text    t   =   new Text( s, save );
                text.Add( s, t );
            }else if ( s.StartsWith(SAVE_SHOP) ) {
                // kw is the shop item ID with the prefix removed. Name and description keys can
                // come in either order, so each branch creates the item if the other has not yet
                // done so.
                string  kw      =   s.Replace(SAVE_SHOP, string.Empty);
                if ( shopItems.ContainsKey( kw ) ) {
                    shopItems[kw].name  =   new Text( s, save );
                }else{
                    shopItems   .Add( kw, new ItemTranslation( new Text( s, save ), null ) );
                }
            }else if ( s.StartsWith( SAVE_SHOP_DESC ) ){
                string  kw      =   s.Replace(SAVE_SHOP_DESC, string.Empty);
                if ( shopItems.ContainsKey( kw ) ) {
                    shopItems[kw].desc  =   new Text( s, save );
                }
                else {
                    shopItems   .Add( kw, new ItemTranslation( null, new Text( s, save ) ) );
                }
            }else if ( s.StartsWith( SAVE_TIER ) )
            {
                // What remains after the prefix must be the whole tier index, such as "03", which
                // parses as 3.
                string  tierIndex   =   s.Replace( SAVE_TIER, string.Empty );
                int     index;
                if ( int.TryParse( tierIndex, out index ) ) {
                    // Missing tiers up to the index are added as empty entries, so tier 3 can be
                    // read before tiers 0–2.
                    while (tiersList.Count <= index) {
                        tiersList.Add( new TierTranslation() );
                    }
                    tiersList[index].tierName.ReadAttributesFrom( s, save );
                }else{
                    warning.Append("cant parse tier index " + tierIndex + "\n" );
                }
            }else if ( s.StartsWith( SAVE_LEVEL ) )
            {
                // Removing the prefix from a level key leaves a string like "01_04", which splits
                // into the tier "01" and the level "04".
                string[]indxs       =   s.Replace( SAVE_LEVEL, string.Empty ).Split('_');
                if ( indxs.Length != 2 )
                {
                    warning.Append( "cant parse level index from " + s + "\n" );
                }
                int     tierIndex;
                if ( int.TryParse( indxs[0], out tierIndex ) ) {
                    while (tiersList.Count <= tierIndex) {
                        tiersList.Add( new TierTranslation() );
                    }
                    int     levelIndex;
                    if ( int.TryParse( indxs[1], out levelIndex ) ){
                        TierTranslation tier    =   tiersList[tierIndex];
                        // Level slots are padded with empty texts up to levelIndex, so the key
                        // fills its own slot.
                        while(tier.levelNames.Count <= levelIndex)
                        {
                            tier.levelNames.Add( new Text(string.Empty) );
                        }
                        tier.levelNames[levelIndex].ReadAttributesFrom( s, save );
                    }else{
                        warning.Append( "cant parse level index from " + s + "\n" );
                    }
                }else{
                    warning.Append( "cant parse level index from " + s + "\n" );
                }
            }else if ( s.StartsWith(SAVE_ACHIEVEMENT) ){
                // The key without its prefix splits at '_' into the enum name and the level index.
                string[]    indxs   =   s.Replace( SAVE_ACHIEVEMENT, string.Empty).Split(_);
                if ( indxs.Length != 2 ) {
                    warning.Append("Can't parse achievement and level from " + s + "\n");
                }
                if ( !Enum.IsDefined( typeof( EAchievement ), indxs[0] ) ) {
                    warning.Append( "unknown achievements name string in save: " 
                                   + indxs[0] + " in name " + s + "\n" );
                    continue;
                }
                EAchievement    achie   =   (EAchievement)Enum.Parse(typeof(EAchievement), indxs[0]);
                int     levelIndex;
                if ( int.TryParse( indxs[1], out levelIndex ) ){
                    if ( !achievements.ContainsKey( achie ) ){
                        achievements.Add( achie, new AchievementTranslation() );
                    }
                    List<ItemTranslation>    achievementLevels =   achievements[achie].names;
                    while ( achievementLevels.Count <= levelIndex )
                    {
                        achievementLevels.Add( new ItemTranslation() );
                    }
                    // Only the name is read here; the description of the same level comes from its
                    // own key in the SAVE_ACHIEVEMENT_DESC branch.
                    achievementLevels[levelIndex].name.ReadAttributesFrom(s, save);
                }else{
                    warning.Append("cant parse achievement level index from " + s + "\n");
                }
            }else if ( s.StartsWith(SAVE_COMICS) ){
                // The key without its prefix must be an EComics name, and its text is read into a
                // new Text.
                EComics     com     =   (EComics)Enum.Parse(typeof(EComics), s.Replace(SAVE_COMICS, string.Empty ));
                Text        t       =   new Text();
                t.ReadAttributesFrom( s, save );
                comics.Add( com, new ComicsTranslation(t) );
            } else if (s.StartsWith(SAVE_ACHIEVEMENT_DESC))
            {
                string[]    indxs   =   s.Replace(SAVE_ACHIEVEMENT_DESC, string.Empty).Split(_);

                if ( !Enum.IsDefined( typeof( EAchievement ), indxs[0] ) ) {
                    warning.Append( "unknown achievements name string in save: " 
                                    + indxs[0] + " in name " + s + "\n" );
                    continue;
                }
                EAchievement    achie   =   (EAchievement)Enum.Parse(typeof(EAchievement), indxs[0]);
                
                if ( !achievements.ContainsKey( achie ) ){
                    achievements.Add( achie, new AchievementTranslation() );
                }
                List<ItemTranslation>    levels =   achievements[achie].names;

                // Each description key goes to the level that it names.
                int     levelIndex;
                if ( int.TryParse( indxs[1], out levelIndex ) ){
                    while ( levels.Count <= levelIndex )
                        levels.Add ( new ItemTranslation()  );

                    levels[levelIndex].desc.ReadAttributesFrom( s, save );
                }else{
                    warning.Append("cant parse achievement level index from " + s + "\n");
                }
            } else if ( s.StartsWith( MINIGAMENAME ) ){
                // Minigame names are kept in the general text table under their full key.
                Text    t   =   new Text( s, save );
                text.Add( s, t );
            } else if ( s != SAVE_LANGUAGE ) {
                warning.Append("Unknown name: " + s + "\n");
                Text    t   =   new Text( s, save );
                text.Add( s, t );
            }
        }
        // The warning is logged only when some text was appended after the header.
        if ( warning.Length > wlen )
            Debug.LogWarning(warning.ToString());
        return true;
    }

    /// <summary>
    /// A null value is logged and written to the save as nothing.
    /// </summary>
    private static void CreateTextEntry(TranslationSave save, string key, Text value){
        if ( value != null )
        {
            value.ApplyAttributesTo( key, save );
        }
        else
        {
            Debug.LogWarning("Save value for key " + key + " is null");
        }
    }

    /// <summary>
    /// Returns false with a null translation when the locale has no cached contents. It also
    /// returns false when the cached contents lack the language key.
    /// </summary>
    internal static bool TryLoadFromPrefs( Locale currLang, out Translation translation )
    {
        //load current system language translation
        string  trKey   =   PrefsContensName( currLang );
        int     prefsVersion    =   PrefsVersion( currLang );
        if ( !PlayerPrefs.HasKey( trKey ) ){
            translation =   null;
            return  false;
        }

        string  savedTranslation    =   PlayerPrefs.GetString(trKey);
        Locale innerLang;
        translation =   Create(prefsVersion, savedTranslation, out innerLang );
        return  translation != null;
    }

    /// <summary>
    /// -1 means no version was ever stored for this locale.
    /// </summary>
    internal static int PrefsVersion( Locale sysLang ) {
        if ( !PlayerPrefs.HasKey( PrefsVersionName(sysLang) ) ){
            return  -1;
        }

        return  PlayerPrefs.GetInt( PrefsVersionName(sysLang) );
    }

    public void AddEtextValue( string eTextEnum, string contens ){
        this.text.Add( eTextEnum, contens );
    }

    /// <summary>
    /// Appends an item's name key and description key, one per line.
    /// </summary>
    internal static void DumpTranslationIdsForItem( StringBuilder sb, string id )
    {
        sb.Append( ShopKey( id ) );
        sb.Append( "\n"          );
        sb.Append( ShopDescKey( id ) );
        sb.Append( "\n"          );
    }

    /// <summary>
    /// Removes both the cached contents and the version, so PrefsVersion returns -1 afterwards and
    /// TryLoadFromPrefs fails.
    /// </summary>
    internal static void ClearPrefs( string lang )
    {
        PlayerPrefs.DeleteKey( PrefsContensName( lang ) );
        PlayerPrefs.DeleteKey( PrefsVersionName( lang ) );
    }

    /// <summary>
    /// achie must have an entry in achievements. The level is clamped to the existing levels: with
    /// 3 levels, 7 gives index 2 and -1 gives index 0. An empty list gives null.
    /// </summary>
    public Text GetAchievement( EAchievement achie, int level )
    {
        List<ItemTranslation> levels  =   achievements[achie].names;
        if ( levels == null || levels.Count == 0 )
        {
            return  null;
        }

        return  levels[Mathf.Clamp(level, 0, levels.Count - 1)].name;
    }
}

/// <summary>
/// A key-to-string map that serves as the in-memory form of the "key=value" text.
/// </summary>
class TranslationSave : Dictionary<string, string>
{
    internal void Set( string key, string value )
    {
        // A repeated key logs an error and the later value wins, so a duplicate line in loaded
        // contents overrides the earlier one.
        if ( Has( key ) ){
            Debug.LogError("Already has key:" + key + ". Changing its value");
            this[key]   =   value;
        } else {
            Add( key, value );    
        }        
    }

    internal string Get( string key )
    {
        // The indexer throws on a missing key, so callers check Has first.
        return  this[key];
    }

    internal bool TryGet( string key, out string value )
    {
        return this.TryGetValue( key, out value );
    }

    internal bool Has( string key )
    {
        return ContainsKey( key );
    }

    /// <summary>
    /// Writes one "key=value" line per entry, the form LoadFrom parses; lines follow the
    /// dictionary's enumeration order, and LoadFrom looks keys up rather than relying on position.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb    =   new StringBuilder();
        foreach ( var kv in this )
        {
            sb.AppendFormat( "{0}={1}\n", kv.Key, kv.Value );
        }

        return  sb.ToString();
    }

}
