/*
 * Turns game events into typed parameter objects and queues them as statistics messages. Most
 * public methods gather their values, usually adding the player's current Persistence.TotalStars,
 * build one parameter object and pass it with an AnalyticEvent tag to AddMessage. AddMessage wraps
 * both in a StatMessage and hands it to StatManager.Instance, which is the shared destination for
 * every event queued here. The session start and finish events read login state, ids and the
 * friend count from SocialConnection, so what they report depends on how far its Init and Login
 * have progressed when they run.
 */
using System;
using System.Collections.Generic;
using Social;
using Statistics.Parameters;
using Statistics.Utility;
using UnityEngine;

namespace Statistics
{
	public static class Analytics
	{
		/// <summary>
		/// Builds the uid map only from the services that are currently logged in, so a logged-out
		/// player sends an empty map.
		/// </summary>
		public static void SessionStart()
		{
			var ip = Utils.GetIP();
			string prefix = "u";
			Dictionary<string, string> uid = new Dictionary<string, string>();
			if (FB.IsLoggedIn)
			{
				uid.Add("facebook", FB.UserId);
			}

			if (SocialConnection.IsGameCenterLoggedIn)
			{
				// GameCenterId returns null unless the platform user is authenticated. The
				// IsGameCenterLoggedIn guard checks the same condition, so a logged-in player's
				// platform id is what gets added here.
				uid.Add("gamecenter", SocialConnection.GameCenterId);
			}
			string email = String.Empty;
			Dictionary<int, decimal> wallet = new Dictionary<int, decimal>();
			// Wallet key 1 holds the soft-currency balance.
			wallet.Add(1, (decimal)Persistence.GetMoney());
			// GetFriendCount returns 0 when Facebook is logged out, and also until detailed info
			// has loaded for every friend. A session that starts right after login can therefore
			// report 0 friends for a connected player.
			int friends_count = SocialConnection.GetFriendCount();
			int ad_id = 0;
			Dictionary<string, string> device_ids = ServerInteraction.Utility.Utility.DeviceIds;
			// Formatting with the invariant culture keeps this id's text the same whatever the
			// device's regional settings are.
			string app_id = ServerInteraction.Server.CurrentGroup.ToString(System.Globalization.CultureInfo.InvariantCulture);
			
			string bundle_id = AppConfig.GET_BUNDLE_ID;
			string device_type = SystemInfo.deviceType.ToString();
			
			string language = Application.systemLanguage.ToString();
			// The locale list, session number, session type, os and ad id are fixed values here.
			// Every call reports session number "1" and type 1, however many sessions have run.
			string[] locales = new string[0];
			string session_number = "1";
			int session_type = 1;
			// Only whole hours are kept, so a +5:30 offset reports 5.
			int timezone = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
			string platform = Application.platform.ToString();
			int os = 0;
			string device_model = SystemInfo.deviceModel;

			// The final argument is the star total read at the moment of this call, not at the
			// real start of the session.
			var parameters = 
				new SessionStartParameters(
					ip, 
					prefix, 
					uid, 
					email, 
					wallet, 
					friends_count, 
					ad_id, 
					device_ids, 
					app_id, 
					bundle_id, 
					device_type, 
					language, 
					locales, 
					session_number, 
					session_type, 
					timezone, 
					platform, 
					os, 
					device_model,
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.SessionStart, parameters);
		}



        /// <summary>
        /// Sends the same SessionStartParameters payload as SessionStart; only the event type
        /// differs.
        /// </summary>
        public static void SessionFinish()
        {
            var ip = Utils.GetIP();
            string prefix = "u";
            Dictionary<string, string> uid = new Dictionary<string, string>();
            if (FB.IsLoggedIn)
            {
                uid.Add("facebook", FB.UserId);
            }

            if (SocialConnection.IsGameCenterLoggedIn)
            {
                uid.Add("gamecenter", SocialConnection.GameCenterId);
            }
            string email = String.Empty;
            Dictionary<int, decimal> wallet = new Dictionary<int, decimal>();
            wallet.Add(1, (decimal)Persistence.GetMoney());
            int friends_count = SocialConnection.GetFriendCount();
            int ad_id = 0;
            Dictionary<string, string> device_ids = ServerInteraction.Utility.Utility.DeviceIds;
            string app_id = ServerInteraction.Server.CurrentGroup.ToString(System.Globalization.CultureInfo.InvariantCulture);

            string bundle_id = AppConfig.GET_BUNDLE_ID;
            string device_type = SystemInfo.deviceType.ToString();

            string language = Application.systemLanguage.ToString();
            string[] locales = new string[0];
            string session_number = "1";
            int session_type = 1;
            // Only the hours component of the offset is kept. A negative offset also truncates
            // toward zero, so -3:30 reports -3.
            int timezone = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
            string platform = Application.platform.ToString();
            int os = 0;
            string device_model = SystemInfo.deviceModel;

            // SessionStartParameters is reused, so the finish payload has the same shape as the
            // start payload. Every value in it is read again at finish time, including the wallet,
            // friend count and stars.
            var parameters =
                new SessionStartParameters(
                    ip,
                    prefix,
                    uid,
                    email,
                    wallet,
                    friends_count,
                    ad_id,
                    device_ids,
                    app_id,
                    bundle_id,
                    device_type,
                    language,
                    locales,
                    session_number,
                    session_type,
                    timezone,
                    platform,
                    os,
                    device_model,
                    Persistence.TotalStars);
            AddMessage(AnalyticEvent.SessionFinish, parameters);
        }


        /// <summary>
        /// The price dictionary is passed through as given. Its key meaning is set by the caller
        /// and BuyObjectParameters, not here.
        /// </summary>
        public static void BuyObject(EObjectType objectType, int objID, int count, Dictionary<int, float> price)
		{
			// The enum is narrowed to short for the wire format.
			BuyObjectParameters parameters = new BuyObjectParameters((short)objectType, objID, count, price, 
				Persistence.TotalStars);
			AddMessage(AnalyticEvent.BuyObject, parameters);
		}



		public static void BuyMoney(int ingame, float real, string storePrice, string inappId, string transitionId)
		{
			// The argument order differs from this method's signature. The real amount and store
			// price come before the in-game amount, and a fixed 0 fills the fourth slot.
			BuyMoneyParameters parameters = new BuyMoneyParameters(
				real, 
				storePrice, 
				ingame, 
                0, 
                inappId,
                transitionId,
				Persistence.TotalStars);
			AddMessage(AnalyticEvent.BuyMoney, parameters);
		}

        public static void FailBuyMoney(int ingame, float real, string storePrice, string inappId, string transitionID, string reason)
        {
            // This keeps BuyMoney's argument order and its fixed 0, then adds the failure reason
            // before the star total.
            FailedBuyMoneyParameters parameters = new FailedBuyMoneyParameters(
                real,
                storePrice,
                ingame, 0,
                inappId,
                transitionID, reason, 
                Persistence.TotalStars);
            AddMessage(AnalyticEvent.FailedBuyMoney, parameters);
        }

		public static void ConnectToFacebook(string facebook_id, int friend_count, int app_friend)
		{
			// The second argument is a fixed 3, the same constant passed first to ShareParameters
			// and InviteFriendParameters.
			SocialConnectParameters parameters = 
				new SocialConnectParameters(facebook_id, 3, friend_count, app_friend, Persistence.TotalStars);
			AddMessage(AnalyticEvent.SocialConnect, parameters);
		}

		public static void LevelUp()
		{
			LevelUpParameters levelUPParameters = 
				new LevelUpParameters(Persistence.TotalStars);
			AddMessage(AnalyticEvent.LevelUp, levelUPParameters);
		}

		/// <summary>
		/// The values are explicit and skip 1 and 3. Renumbering them would change the values that
		/// ShareParameters receives for each share type.
		/// </summary>
		public enum ShareType
		{
			Win = 2,
			AchievementReceive = 4,
			LevelUp = 5,
			PublicID = 6
		}
		
		public static void Share(ShareType shareType, string share_id)
		{
			ShareParameters shareParameters = 
				new ShareParameters(3, shareType, share_id, Persistence.TotalStars);
			AddMessage(AnalyticEvent.Share, shareParameters);
		}

		public static void InviteFriends(int count)
		{
			// The count is narrowed to short in the default unchecked context. For example, 40000
			// invites would be passed on as -25536.
			InviteFriendParameters parameters =
				new InviteFriendParameters(3, (short)count, Persistence.TotalStars);
			AddMessage(AnalyticEvent.InviteFriends, parameters);
		}

		public static void RegisterDeviceInfo()
		{
			// The first argument is a fixed "1". The firmware version and device type come from
			// ServerConstants rather than from SystemInfo, unlike in the session events.
			RegisterDeviceInfoParameters parameters = 
				new RegisterDeviceInfoParameters(
					"1", 
					ServerConstants.FirmwareVersion, 
					ServerConstants.DeviceType,
					AppConfig.GET_BUNDLE_ID,
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.RegisterDeviceInfo, parameters);
		}

		public static void StartLevel(int tier, int level)
		{
			var parameters =
				new StartLevelParameters(tier, level, Persistence.TotalStars);
			AddMessage(AnalyticEvent.StartLevel, parameters);
		}

		public static void CompleteLevel(int location, int level, int duration, int points, int money, int feathers, int shotsCount)
		{
			// Points, money and feathers are narrowed to short, while duration and shotsCount stay
			// int. In the default unchecked context, 40000 points would be passed on as -25536.
			var parameters =
				new CompleteLevelParameters(location, level, duration, (short)points, (short)money, (short)feathers, shotsCount, 
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.CompleteLevel, parameters);
		}

		public static void UseAbility(int abilityId, float timeFromStart, Vector3 pos, Vector3 speed, int location, int level)
		{
			UseAbilityParameters parameters =
				new UseAbilityParameters(abilityId, timeFromStart, pos, speed, location, level,
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.UseAbility, parameters);
		}

		public static void GetAchievement(int achievementId, int achievementLevel, int location, int level)
		{
			GetAchievementParameters parameters =
				new GetAchievementParameters(achievementId, achievementLevel, location, level,
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.GetAchievement, parameters);
		}

		public static void MiniGameComplete(int minigameId, int score, int reward)
		{
			MiniGameCompleteParameters parameters =
				new MiniGameCompleteParameters(minigameId, score, reward, Persistence.TotalStars);
			AddMessage(AnalyticEvent.MiniGameComplete, parameters);
		}

		public static void BuyAutocomplete(int location, int level, string inAppID)
		{
			BuyAutocompleteParameters parameters =
				new BuyAutocompleteParameters(location, level, Persistence.TotalStars, inAppID);
			AddMessage(AnalyticEvent.BuyAutocomplete, parameters);
		}

		public static void GetCollectionItem(int collectionId, int collectionItemId, int positionNumber, 
			Vector3 itemPos, int tier, int level)
		{
			GetCollectionItemParameters parameters =
				new GetCollectionItemParameters(collectionId, collectionItemId, positionNumber, itemPos, tier, level,
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.GetCollectionItem, parameters);
		}

		public static void CompleteCollection(int collectionId, int reward, int tier, int level)
		{
			CompleteCollectionParameters parameters =
				new CompleteCollectionParameters(collectionId, reward, tier, level,
					Persistence.TotalStars);
			AddMessage(AnalyticEvent.CompleteCollection, parameters);
		}

		/// <summary>
		/// Unlike most events here, the ability, punch, skin, tutorial and bundle events build
		/// their parameters without Persistence.TotalStars.
		/// </summary>
		public static void GetAbility(Vector3 position, EAbility ability, int tier, int level)
		{
			GetAbilityParameters parameters =
				new GetAbilityParameters(position, ability, tier, level);
			AddMessage(AnalyticEvent.GetAbility, parameters);
		}

		public static void FailPunch(Vector3 position, int tier, int level)
		{
			FailPunchParameters parameters =
				new FailPunchParameters(position, tier, level);
			AddMessage(AnalyticEvent.FailPunch, parameters);
		}

		public static void ChangeSkin(string skinID)
		{
			ChangeSkinParametrs parameters =
				new ChangeSkinParametrs(skinID);
			AddMessage(AnalyticEvent.ChangeSkin, parameters);
		}


        // TUTOR RELEVANT
        public static void TutorStart(int tutorID)
        {
            TutorStartParameters parameters =
                new TutorStartParameters(tutorID);
            AddMessage(AnalyticEvent.TutorStart, parameters);
        }

        public static void TutorComplete(int tutorID, int failedActionCount, int duration)
        {
            TutorCompleteParameters parameters =
                new TutorCompleteParameters(tutorID, failedActionCount, duration);
            AddMessage(AnalyticEvent.TutorComplete, parameters);
        }
        // END OF TUTOR RELEVANT

		// BUNDLE RELEVANT
        public static void StartDonwloadBundle(int budnleIndex, DateTime currentTime)
        {
            // Start and completion use the same DonwloadBundleParameters type, so only the event
            // tag tells them apart. The time comes from the caller instead of being read here.
            DonwloadBundleParameters parameters =
                new DonwloadBundleParameters(budnleIndex, currentTime);
            AddMessage(AnalyticEvent.StartDownloadBundle, parameters);
        }

        public static void CompleteDownloadBundle(int bundleIndex, DateTime currentTime)
        {
            DonwloadBundleParameters parameters =
                new DonwloadBundleParameters(bundleIndex, currentTime);
            AddMessage(AnalyticEvent.CompleteDownloadBundle, parameters);
        }

		// END OF BUNDLE RELEVANT

		private static void AddMessage(AnalyticEvent analyticEvent, BaseParameters parameters)
		{
            // This is the one place where events reach the stat manager. Parameters may be null,
            // as SessionPause passes for its events.
            StatMessage message = new StatMessage(analyticEvent, parameters);
			// StatManager.Instance is read on every call, so it must be available whenever any
			// analytics method runs.
			StatManager.Instance.Add(message);
		}

        public static void GetDailyBonus(int day, int reward)
        {
            // Each daily bonus event records the day and reward as given, along with the current
            // star total.
            GetDailyBonusParameters parameters =
                new GetDailyBonusParameters(day, reward, Persistence.TotalStars);
            AddMessage(AnalyticEvent.GetDailyBonus, parameters);
        }

        public static void LogError(string error)
        {
            // The error text is sent as given, along with the current star total.
            ErrorParameters parameters =
                new ErrorParameters(error, Persistence.TotalStars);
            AddMessage(AnalyticEvent.LogError, parameters);
        }

        /// <summary>
        /// The first pair maps the scene name to the object's hierarchy. Extra arguments are read
        /// as key/value pairs, and an odd last one is ignored. A key repeated, or equal to the
        /// scene name, makes Dictionary.Add throw.
        /// </summary>
        public static void Action(GameObject obj, params string[] additionalPairs)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            // The same hierarchy string is used twice: as the value stored under the scene-name
            // key, and hashed as the target identifier.
            string hierarchy = obj.Hierarchy();
            pairs.Add(Application.loadedLevelName, hierarchy);

            // The loop stops when no partner value is left. For example, with extra arguments "a",
            // "1", "b", the i=0 pass adds a→1. At i=2 the check 3 < 3 fails, so "b" is dropped.
            for (int i = 0; i + 1 < additionalPairs.Length; i += 2)
            {
                pairs.Add(additionalPairs[i], additionalPairs[i + 1]);
            }
            // The section and target are string hash codes, which can differ between runtimes and
            // builds.
            Action(GetHashSection(), hierarchy.GetHashCode(), pairs);
        }

        /// <summary>
        /// This overload takes precomputed hashes and any parameter dictionary. The GameObject
        /// overload feeds it, and it can also be called directly with values computed elsewhere.
        /// </summary>
        public static void Action(int hashSection, int hashTargetHierarhy, Dictionary<string, string> actionParams)
        {
            ActionParameters parameters = new ActionParameters(hashSection, hashTargetHierarhy, actionParams,
                                                               Persistence.TotalStars);
            AddMessage(AnalyticEvent.Action, parameters);
        }

        public static void SessionPause(bool pause)
        {
            if (pause)
            {
                // Pause and resume events carry no parameters.
                AddMessage(AnalyticEvent.SessionPause, null);
            }
            else
            {
                // Pause and resume are distinguished only by the event tag chosen from the flag.
                AddMessage(AnalyticEvent.SessionContinue, null);
            }
        }

        /// <summary>
        /// The same scene name gives the same section value within a run. This is why events from
        /// one scene share a section with those recorded through the GameObject overload of Action.
        /// </summary>
        public static int GetHashSection()
        {
            return Application.loadedLevelName.GetHashCode();
        }
	}


}
