/*
 * Payload for the start of a session. It gathers network, profile, balance, device, locale,
 * version, timezone and platform data along with the player stars. Most arguments are copied as
 * given; only sn is reduced from a dictionary to a single string.
 */
using System;
using System.Collections.Generic;

namespace Statistics.Parameters
{
    [Serializable]
    internal class SessionStartParameters : StatParameters
    {
        public string ip;
        public string sex;
        public string sn;
        public string bdate;

        /// <summary>
        /// The constructor replaces the initializer's empty dictionary with its argument, so after
        /// construction balance is whatever reference the caller passed, including null.
        /// </summary>
        public Dictionary<int, decimal> balance = new Dictionary<int, decimal>();
        public int friends;
        public int exp;

        public Dictionary<string, string> device_ids;

        public string group_id;
        public string bundle_id;
        public string device_type;

        public string locale;
        public string[] capabilities;

        public string client_version;
        public int protocol_version;

        public int timezone;

        public string platform;
        public int partner_id;

        public string model;

        /// <summary>
        /// sn must not be null, because its Count is read.
        /// </summary>
        public SessionStartParameters(string ip, string sex, Dictionary<string, string> sn, string bdate, Dictionary<int, decimal> balance, int friends, int exp, Dictionary<string, string> device_ids, string group_id, string bundle_id, string device_type, string locale, string[] capabilities, string client_version, int protocol_version, int timezone, string platform, int partner_id, string model, int playerStars) : base (playerStars)
        {
            this.ip = ip;
            this.sex = sex;
            // Takes the first value the dictionary enumerates. Dictionary order is not specified,
            // so with several entries it is not fixed which one is sent; an empty dictionary gives
            // an empty string.
            if (sn.Count > 0)
            {
                var enumerator = sn.Values.GetEnumerator();
                enumerator.MoveNext();
                this.sn = enumerator.Current;
            }
            else
            {
                this.sn = string.Empty;
            }

            this.bdate = bdate;
            this.balance = balance;
            this.friends = friends;
            this.exp = exp;

            this.device_ids = device_ids;

            this.group_id = group_id;
            this.bundle_id = bundle_id;
            this.device_type = device_type;

            this.locale = locale;
            this.capabilities = capabilities;

            this.client_version = client_version;
            this.protocol_version = protocol_version;

            this.timezone = timezone;

            this.platform = platform;
            this.partner_id = partner_id;
            this.model = model;
        }
    }
}
