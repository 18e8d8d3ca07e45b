using UnityEngine;

namespace VictoryWindow
{
    /// <summary>
    /// One row of the friends' results: a player's score, name and picture, and the place shown
    /// beside them.
    /// </summary>
    public class FacebookPlayerData
    {
        private readonly int score;
        private readonly string name;
        private readonly Texture picture;

        public FacebookPlayerData(int score, string name, Texture picture)
        {
            this.score = score;
            this.name = name;
            this.picture = picture;
        }

        public int Score
        {
            get { return score; }
        }

        public string Name
        {
            get { return name; }
        }

        public Texture Picture
        {
            get { return picture; }
        }

        /// <summary>
        /// The place in the list, counted from 1.
        /// </summary>
        public int Number { get; set; }
    }
}
