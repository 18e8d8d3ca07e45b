/*
 * Holds the player's Facebook friends and finds them by id or by whether they play the game.
 */
using System.Collections.Generic;
using System.Linq;

namespace Social.Facebook
{
    /// <summary>
    /// The player's friends, filled when their details have loaded.
    /// </summary>
    public class FacebookFriendProfileManager
    {
        public List<FacebookFriend> facebookFriends = new List<FacebookFriend>();
        public bool detailedInfoLoadedForAllFriends;

        public List<FacebookFriend> PlayingFriends
        {
            // A new list on each read, filtered from all friends.
            get { return facebookFriends.Where(f => f.installed).ToList(); }
        }

        public FacebookFriend GetById(string facebookId)
        {
            // Linear scan; with duplicate ids the first wins, null when none matches.
            foreach (FacebookFriend friend in facebookFriends)
            {
                if (friend.facebookId == facebookId)
                    return friend;
            }
            return null;
        }
    }
}
