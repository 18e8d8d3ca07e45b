/*
 * Internal analytics event codes with explicit numbers; the low range has gaps, and a separate
 * block begins at 701.
 */
namespace Statistics.Utility {
    internal enum AnalyticEvent {
        /// <summary>
        /// Every code is set explicitly, so moving a member leaves its number unchanged, and only
        /// editing the number alters it.
        /// </summary>
        Install=0,
        SessionStart=1,
        SessionFinish=2,
        BuyMoney=3,
        FailedBuyMoney=4,
        BuyObject=5,
        SocialConnect=6,
        LevelUp=7,

        Share=15,
        InviteFriends=16,

        Action=20,
        SessionPause=23,
        SessionContinue=24,
        RegisterDeviceInfo=27,

        /// <summary>
        /// From here the codes run consecutively from 701 to 718 with no gaps.
        /// </summary>
        StartLevel=701,
        CompleteLevel = 702,
        UseAbility =703,
        GetAchievement=704,
        MiniGameComplete=705,
        NewLocation=706,
        BuyAutocomplete=707,
        GetCollectionItem=708,
        CompleteCollection=709,
        GetDailyBonus=710,
        LogError=711,
        GetAbility=712,
        FailPunch=713,
        ChangeSkin=714,
	    TutorStart=715,
		TutorComplete=716,
		StartDownloadBundle=717,
  		CompleteDownloadBundle=718
    }
}
