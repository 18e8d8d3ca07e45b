using UnityEngine;

namespace Social.Facebook
{
    /// <summary>
    /// A friend of the logged-in player; installed tells whether the friend plays the game too.
    /// </summary>
    public class FacebookFriend
    {
        public string facebookId;
        public string name;
        public bool installed;
        // null until the picture has loaded
        public Texture picture;
    }
}
