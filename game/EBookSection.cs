/// <summary>
/// The sections of the book menu, in page order.
/// </summary>
public enum EBookSection
{
    Splashscreen,
    MainMenu,
    ComicsIntro,
    ComicsYard,
    Yard,
    ComicsPark,
    Park,
    ComicsRoof,
    Roof,
    ComicsBeach,
    Beach,
    ComicsFinale,
    Easter,
    ToBeContinued,
    PaidYard1,
    PaidPark1,
    PaidYard2,
    PaidPark2,
    Shop,
    ShopSkins,
    ShopAbilities,
    ShopCoins,
    ProfileInvitation,
    ProfileAchievements,
    ProfileCollections,
    ComicsSelect,
    MiniGames,
}
