/*
 * Statistics event payloads. Each one inherits BaseParameters, which at construction stamps the
 * server session number, the device identifier and the seconds elapsed since
 * Persistence.UTC_START. The subclasses add the event's own fields through their constructors.
 * Some inherit BaseParameters directly, while others go through StatParameters, which takes the
 * player's stars, or InLevelParameters, which also takes location and level.
 */
using System;
using System.Collections.Generic;

using ServerInteraction;
using ServerInteraction.Objects;
using UnityEngine;

namespace Statistics.Parameters
{
    class BaseParameters : SerializableObject
    {
        public BaseParameters()
        {
            this.session_number = Server.SessionNumber;
            // The cast truncates fractional seconds: 90.7 seconds elapsed gives 90.
            this.time = (int)(DateTime.UtcNow - Persistence.UTC_START).TotalSeconds;
            this.uid = SystemInfo.deviceUniqueIdentifier;
        }

        public string session_number;
        public string uid;
        public int time;
    }

    class BuyAutocompleteParameters : InLevelParameters
    {
        public string inAppID;
        public BuyAutocompleteParameters(int location, int level, int stars, string inAppID): base(location, level, stars)
        {
            this.inAppID = inAppID;
        }
    }

    class BuyMoneyParameters : StatParameters
    {
        public BuyMoneyParameters(float real, string store_amount, float ingame, int payment_type, string tier_id, string transaction_id, int playerStars)
            : base(playerStars)
        {
            this.real = real;
            this.store_amount = store_amount;
            this.tier_id = tier_id;
            // money starts empty, so the in-game amount is its only entry, under key 1.
            this.money.Add(1, ingame);
            this.payment_type = payment_type;
            this.transaction_id = transaction_id;
        }

        public int payment_type;

        public float real;
        public string transaction_id;
        public string tier_id;
        public string store_amount;

        public Dictionary<int, float> money = new Dictionary<int, float>();
    }

    class BuyObjectParameters : StatParameters
    {
        /// <summary>
        /// price is stored as given, without copying; it uses the same int-to-float dictionary
        /// shape as BuyMoneyParameters.money.
        /// </summary>
        public BuyObjectParameters(short obj_type, int obj_id, int count, Dictionary<int, float> price, int playerStars)
            : base(playerStars)
        {
            this.obj_type = obj_type;
            this.obj_id = obj_id;
            this.count = count;
            this.price = price;
        }


        public short obj_type;
        public int obj_id;
        public int count;
        public Dictionary<int, float> price;
    }

    class ChangeSkinParametrs : BaseParameters
    {
        public ChangeSkinParametrs(string skinID)
        {
            this.skin_id = skinID;
        }
        public string skin_id;
    }

    class CompleteCollectionParameters : InLevelParameters
    {
        public CompleteCollectionParameters(int collectionId, int reward, int location, int level, int stars): base(location, level, stars)
        {
            this.collectionId = collectionId;
            this.reward_amount = reward;
        }
        public int collectionId;
        public int reward_amount;
    }

    class CompleteLevelParameters : InLevelParameters
    {
        /// <summary>
        /// points, money and feathers are shorts, while duration and punchcount are ints.
        /// </summary>
        public CompleteLevelParameters(int location, int level, int duration, short points, short money, short feathers, int punchcount, int playerStars)
            : base(location, level, playerStars)
        {
            this.duration = duration;
            this.points = points;
            this.money = money;
            this.feathers = feathers;
            this.punchcount = punchcount;
        }

        public int duration;
        public short points;
        public short money;
        public short feathers;
        public int punchcount;
    }

    class DonwloadBundleParameters : BaseParameters
    {
        public DonwloadBundleParameters(int bundleIndex, DateTime time)
        {
            this.bundleIndex = bundleIndex;
            // This assigns the DateTime time declared below, which hides the inherited int time;
            // the base constructor has already set that inherited field.
            this.time = time;
        }

        public int bundleIndex;

        public DateTime time;
    }
}
