/*
 * Payload for inviting friends: the platform code and the number of invitations, both stored as
 * short, plus player stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class InviteFriendParameters : StatParameters
    {
        public short platform;
        public short count;

        public InviteFriendParameters(short platform, short count, int playerStars) : base(playerStars)
        {
            this.platform = platform;
            this.count = count;
        }
    }
}
