/*
 * Tracks which book spreads belong to each section, decides whether moving between sections should
 * play a comic instead of flipping, and maps progress tiers to sections, with separate tables when
 * AppConfig.IS_PAID is set. RegisterSectionPage fills one static dictionary shared by every
 * caller, and the spread lookups read from it. A lookup for an unregistered section falls back to
 * MainMenu's spread, and to spread 1 if MainMenu is unregistered too, so pages must be registered
 * before any flip. FlipToSectionOrStartComic combines the before and after comic rules, which
 * depend on Persistence's played flags. It then either shows a comic through ComicsController or
 * tells the BookMesh to flip.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class BookSectionManager
{
    /// <summary>
    /// Maps each section to its spread indexes, kept sorted and without duplicates by
    /// RegisterSectionPage; nothing in this class ever removes an entry.
    /// </summary>
    private static Dictionary<EBookSection, List<int>> spreadIndexForSection = new Dictionary<EBookSection, List<int>>();
    /// <summary>
    /// Groups of sections that IsSameSection treats as equivalent; two sections match only when
    /// both are in the same group, so a section in no group does not even match itself.
    /// </summary>
    private static List<EBookSection>[] sameSections = new[]
        {
            new List<EBookSection>()
                {
                    EBookSection.ComicsIntro, EBookSection.Splashscreen, EBookSection.MainMenu, EBookSection.ComicsYard,
                    EBookSection.Yard, EBookSection.ComicsPark, EBookSection.Park, EBookSection.ComicsRoof,
                    EBookSection.Roof, EBookSection.ComicsBeach, EBookSection.Beach, EBookSection.ComicsFinale,
                    EBookSection.Easter, EBookSection.ToBeContinued, EBookSection.PaidYard1, EBookSection.PaidPark1,
                    EBookSection.PaidYard2, EBookSection.PaidPark2
                },
            new List<EBookSection>()
                {
                    EBookSection.Shop, EBookSection.ShopSkins, EBookSection.ShopAbilities, EBookSection.ShopCoins,
                    EBookSection.ProfileInvitation, EBookSection.ProfileAchievements, EBookSection.ProfileCollections, EBookSection.ComicsSelect, EBookSection.MiniGames
                }
            
        };

    /// <summary>
    /// Example: flipping from Beach to Yard when the Yard comic is already played but Finish is
    /// not. The before check leaves comics null, the after check sets it to Finish, and Finish is
    /// shown instead of flipping.
    /// </summary>
    internal static void FlipToSectionOrStartComic(EBookSection fromSection, EBookSection targetSection, BookMesh book)
    {
        bool comicsExists = ComicsController.Exists();

        EComics? comics = null;

        if (LaunchComicBeforeSection(targetSection))
        {
            comics = ComicForBeforeSection(targetSection);
        }

        // Runs second, so an unplayed comic after leaving Beach overrides any comic chosen for the
        // target section.
        if (LaunchComicAfterSection(fromSection))
        {
            comics = ComicForAfterSection(fromSection);
        }
        
        // Without a comics controller in the scene, even a required comic is skipped and the book
        // just flips to the target.
        if (comicsExists && comics != null)
        {
            ComicsController.Show(comics.Value);
            return;
        }
        
        FlipToSection(targetSection, book);
    }

    /// <summary>
    /// Passes the raw index straight to the book, without any section lookup or comic check.
    /// </summary>
    internal static void FlipToSpread(int spreadIndex, BookMesh book)
    {
        book.FlipTo(spreadIndex);
    }

    internal static void FlipToSection(EBookSection section, BookMesh book)
    {
        book.FlipTo(GetPageSpreadForSection(section));
    }

    /// <summary>
    /// A level section and its comic section map to the same comic. Any unlisted section, including
    /// ToBeContinued and MainMenu, falls through to Start.
    /// </summary>
    public static EComics ComicForBeforeSection(EBookSection section)
    {
        switch (section)
        {
            case EBookSection.ComicsIntro:
                return EComics.Start;
            case EBookSection.Yard:
            case EBookSection.ComicsYard:
                return EComics.Yard;
            case EBookSection.Park:
            case EBookSection.ComicsPark:
                return EComics.Park;
            case EBookSection.Roof:
            case EBookSection.ComicsRoof:
                return EComics.Roof;
            case EBookSection.Beach:
            case EBookSection.ComicsBeach:
                return EComics.Beach;
            case EBookSection.Easter:
            case EBookSection.ComicsFinale:
                return EComics.Finish;
            default:
                return EComics.Start;
        }
    }

    /// <summary>
    /// Only Beach has a comic after it; every other section returns Start, which callers only use
    /// after LaunchComicAfterSection has returned true.
    /// </summary>
    public static EComics ComicForAfterSection(EBookSection section)
    {
        switch (section)
        {
            case EBookSection.Beach:
                return EComics.Finish;
        }

        return EComics.Start;
    }

    /// <summary>
    /// Exactly the six Comics* sections count as comic sections.
    /// </summary>
    public static bool IsComicSection(EBookSection section)
    {
        switch (section)
        {
            case EBookSection.ComicsIntro:
            case EBookSection.ComicsYard:
            case EBookSection.ComicsPark:
            case EBookSection.ComicsRoof:
            case EBookSection.ComicsBeach:
            case EBookSection.ComicsFinale:
                return true;
            default:
                return false;
        }
    }
    
    /// <summary>
    /// Comic sections always launch their comic, even if it was already played. Yard, Park, Roof,
    /// Beach and ToBeContinued launch one only while it is unplayed. ToBeContinued checks the Start
    /// comic, because ComicForBeforeSection maps it to Start by default.
    /// </summary>
    public static bool LaunchComicBeforeSection(EBookSection section)
    {
        switch (section)
        {
            case EBookSection.ComicsIntro:
            case EBookSection.ComicsYard:
            case EBookSection.ComicsPark:
            case EBookSection.ComicsRoof:
            case EBookSection.ComicsBeach:
            case EBookSection.ComicsFinale:
                return true;
            case EBookSection.Yard:
            case EBookSection.Park:
            case EBookSection.Roof:
            case EBookSection.Beach:
            case EBookSection.ToBeContinued:
                return !Persistence.IsComicsPlayed(ComicForBeforeSection(section));
            case EBookSection.Easter:
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// True only when leaving Beach while the Finish comic is still unplayed.
    /// </summary>
    public static bool LaunchComicAfterSection(EBookSection section)
    {
        switch (section)
        {
            case EBookSection.Beach:
                return !Persistence.IsComicsPlayed(ComicForAfterSection(section));
        }

        return false;
    }

    /// <summary>
    /// Resolves a level section to its comic section first, so the spread returned is the comic's
    /// spread rather than the level's.
    /// </summary>
    private static int GetPageSpreadOrComicForSection(EBookSection section)
    {
        EBookSection eBookSection = ComicSectionForSection(section);
        return GetPageSpreadForSection(eBookSection);
    }

    /// <summary>
    /// Only Yard, Park, Roof and Beach are redirected to their comic sections; any other section
    /// comes back unchanged.
    /// </summary>
    public static EBookSection ComicSectionForSection(EBookSection section)
    {
        EBookSection s = section;
        switch (section)
        {
            case EBookSection.Yard:
                s = EBookSection.ComicsYard;
                break;
            case EBookSection.Park:
                s = EBookSection.ComicsPark;
                break;
            case EBookSection.Roof:
                s = EBookSection.ComicsRoof;
                break;
            case EBookSection.Beach:
                s = EBookSection.ComicsBeach;
                break;
        }

        return s;
    }

    /// <summary>
    /// An unknown section resolves to MainMenu's first spread instead of failing.
    /// </summary>
    public static int GetPageSpreadForSection(EBookSection section)
    {
        if (spreadIndexForSection.ContainsKey(section))
        {
            return GetIndex(section);
        }

        return GetIndex(EBookSection.MainMenu);
    }

    /// <summary>
    /// Returns the lowest registered spread, because RegisterSectionPage keeps each list sorted;
    /// returns 1 when the section has no entry.
    /// </summary>
    private static int GetIndex(EBookSection section)
    {
        List<int> result;
        if (spreadIndexForSection.TryGetValue(section, out result))
        {
            return result[0];
        }

        return 1;
    }
    
    /// <summary>
    /// Returns the stored list itself, not a copy, so changes made by the caller alter the
    /// registry; returns null when the section was never registered.
    /// </summary>
    public static List<int> GetIndexes(EBookSection section)
    {
        List<int> result;
        if (spreadIndexForSection.TryGetValue(section, out result))
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// Creates a list on the first registration and later appends unseen indexes. Sorting after
    /// each append keeps index 0 the lowest. Example: registering 5 and then 3 stores [3, 5], so
    /// GetIndex returns 3. Registering 5 again changes nothing.
    /// </summary>
    internal static void RegisterSectionPage(EBookSection section, int i)
    {
        if (!spreadIndexForSection.ContainsKey(section))
        {
            List<int> existedIndexes = new List<int>();
            existedIndexes.Add(i);
            spreadIndexForSection.Add(section, existedIndexes);
        }
        else
        {
            List<int> existedIndexes = spreadIndexForSection[section];
            if (!existedIndexes.Contains(i))
            {
                existedIndexes.Add(i);
                existedIndexes.Sort();
            }
        }
    }

    /// <summary>
    /// Searches the scene for BookSpreadsSetup on every call, then asks it for the title of the
    /// section's first spread.
    /// </summary>
    internal static Text GetTitle(EBookSection section)
    {
        BookSpreadsSetup spreadSetup = GameObject.FindObjectOfType<BookSpreadsSetup>();
        return spreadSetup.GetSpreadTitle(GetPageSpreadForSection(section));
    }

    /// <summary>
    /// In paid builds the section is returned unchanged. Otherwise each comic section leads to the
    /// section it introduces, and every other section leads to MainMenu.
    /// </summary>
    internal static EBookSection NextSection(EBookSection section)
    {
        if (AppConfig.IS_PAID)
        {
            return section;
        }
        
        switch (section)
        {
            case EBookSection.ComicsIntro:
                return EBookSection.MainMenu;
            case EBookSection.ComicsYard:
                return EBookSection.Yard;
            case EBookSection.ComicsPark:
                return EBookSection.Park;
            case EBookSection.ComicsRoof:
                return EBookSection.Roof;
            case EBookSection.ComicsBeach:
                return EBookSection.Beach;
            case EBookSection.ComicsFinale:
                return EBookSection.Easter;
        }

        return EBookSection.MainMenu;
    }

    /// <summary>
    /// Writes the spread count before each section name, for example "2 Yard, ".
    /// </summary>
    internal static void LogSections()
    {
        StringBuilder sb = new StringBuilder("Created book with ");
        
        foreach (var pair in spreadIndexForSection)
        {
            sb.AppendFormat("{1} {0}, ",pair.Key, pair.Value.Count);
        }
        
        UnityEngine.Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Tiers 0–4 map to five sections in order, using the paid table or the free table; any other
    /// tier yields MainMenu.
    /// </summary>
    internal static EBookSection SectionForTier(int tierCurr)
    {
        if (AppConfig.IS_PAID)
        {
            switch (tierCurr)
            {
                case 0:
                    return EBookSection.PaidYard1;
                case 1:
                    return EBookSection.PaidPark1;
                case 2:
                    return EBookSection.PaidYard2;
                case 3:
                    return EBookSection.PaidPark2;
                case 4:
                    return EBookSection.ToBeContinued;
                default:
                    return EBookSection.MainMenu;
            }
        }
        
        // Free-build table; ComicsFinale's target, Easter, is tier 4.
        switch (tierCurr)
        {
            case 0:
                return EBookSection.Yard;
            case 1:
                return EBookSection.Park;
            case 2:
                return EBookSection.Roof;
            case 3:
                return EBookSection.Beach;
            case 4:
                return EBookSection.Easter;
        }

        return EBookSection.MainMenu;
    }

    /// <summary>
    /// Walks each group and succeeds on the first one that contains both sections.
    /// </summary>
    internal static bool IsSameSection(EBookSection s1, EBookSection s2)
    {
        foreach (List<EBookSection> section in sameSections)
        {
            if (section.Contains(s1) && section.Contains(s2))
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Daily content is allowed anywhere except the six comic sections.
    /// </summary>
    internal static bool CanShowDaily(EBookSection section)
    {
        return !IsComicSection(section);
    }

    /// <summary>
    /// Ads are allowed only on the main menu and on playable level sections; shop, profile and
    /// comic sections return false.
    /// </summary>
    internal static bool CanShowAd(EBookSection section)
    {
        switch (section)
        {
            case EBookSection.MainMenu:
            case EBookSection.Yard:
            case EBookSection.Park:
            case EBookSection.Roof:
            case EBookSection.Beach:
            case EBookSection.ToBeContinued:
            case EBookSection.PaidYard1:
            case EBookSection.PaidPark1:
            case EBookSection.PaidYard2:
            case EBookSection.PaidPark2:
                return true;
        }
        
        return false;
    }

    /// <summary>
    /// The reverse of SectionForTier, except that unknown sections also return 0. In paid builds
    /// ToBeContinued therefore maps to 0, not 4, and in free builds MainMenu maps to the same tier
    /// as Yard.
    /// </summary>
    internal static int TierForSection(EBookSection section)
    {
        if (AppConfig.IS_PAID)
        {
            switch (section)
            {
                case EBookSection.PaidYard1:
                    return 0;
                case EBookSection.PaidPark1:
                    return 1;
                case EBookSection.PaidYard2:
                    return 2;
                case EBookSection.PaidPark2:
                    return 3;
                default:
                    return 0;
            }
        }
        switch (section)
        {
            case EBookSection.Park:
                return 1;
            case EBookSection.Roof:
                return 2;
            case EBookSection.Beach:
                return 3;
            case EBookSection.Easter:
                return 4;
        }

        return 0;
    }
}
