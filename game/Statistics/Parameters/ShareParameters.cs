/*
 * Payload for a share action: the platform code, the share type stored as its integer value, a
 * share id and the player stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class ShareParameters:StatParameters
    {
        public short platform;
        public int type;
        public string share_id;

        public ShareParameters(short platform, Analytics.ShareType shareType, string share_id, int playerStars) : base(playerStars)
        {
            this.platform = platform;
            this.type = (int) shareType;
            this.share_id = share_id;
        }
    }
}
