/*
 * Payload for connecting a social account: the social id, platform code, total friend count and
 * number of friends who have the app, plus the player stars; each argument is copied into the
 * field of the same name.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class SocialConnectParameters : StatParameters
    {
        public string social_id;
        public int platform;
        public int friends_count;
        public int app_friends;

        public SocialConnectParameters(string social_id, int platform, int friends_count, int app_friends, int playerStars)
            : base(playerStars)
        {
            this.social_id = social_id;
            this.platform = platform;
            this.friends_count = friends_count;
            this.app_friends = app_friends;
        }
    }
}
