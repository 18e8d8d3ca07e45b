using UnityEngine;

/// <summary>
/// Tuning of the mini-games: the reward rules shared by all of them and the Egg Run's speeds,
/// difficulty steps and level generation.
/// </summary>
public static class MiniGameConstants
{
    /// <summary>
    /// Coins all mini-games together may pay in one day; MiniGameRewardCalculator stops paying at
    /// this total.
    /// </summary>
    public const int MAX_REWARD_PER_DAY = 300;
    /// <summary>
    /// Extra coins for a game that reaches the best score.
    /// </summary>
    public const int BEST_SCORE_REWARD_BONUS = 10;

    public static class EggRun
    {
        public const float BASE_SPEED = 10f;
        /// <summary>
        /// Difficulty goes up by one every TIME_INCREMENT_DIFFICULTY_LEVEL seconds until it reaches
        /// the maximum; each level adds SPEED_PER_DIFFICULTY_LEVEL to the speed the egg runs up to.
        /// </summary>
        public const int MAX_LEVEL_DIFFICULTY = 10;
        public const float TIME_INCREMENT_DIFFICULTY_LEVEL = 10f;
        public const float SPEED_PER_DIFFICULTY_LEVEL = 1.5f;
        /// <summary>
        /// Speed gained per second while the egg is slower than its difficulty's speed.
        /// </summary>
        public const float ACCELERATION = 0.5f;

        /// <summary>
        /// Sideways speed of a lane change and upward speed of a jump, in units per second.
        /// </summary>
        public const float LINE_CHANGE_SPEED = 15f;
        public const float JUMP_SPEED = 8f;

        /// <summary>
        /// Coins spin round their vertical axis; coins in one row start this many degrees apart.
        /// </summary>
        public const float COIN_ROTATION_SPEED = 180f;
        public const float COIN_START_ROTATION_DELTA = 30f;

        /// <summary>
        /// A taken magnet pulls the coins within MAGNET_RADIUS of the egg for MAGNET_TIME seconds.
        /// </summary>
        public const float MAGNET_TIME = 5f;
        public const float MAGNET_RADIUS = 8f;
        public const float MAGNET_COIN_SPEED = 30f;

        /// <summary>
        /// The speed moves towards the speed of the current difficulty by ACCELERATION per second
        /// of game time. Example: at difficulty 3 a speed of 10 climbs towards 13.
        /// </summary>
        public static float CalculateSpeed(float moveSpeed, int levelDifficulty)
        {
            float difficultySpeed = BASE_SPEED + SPEED_PER_DIFFICULTY_LEVEL * (levelDifficulty - 1);
            return Mathf.MoveTowards(moveSpeed, difficultySpeed, ACCELERATION * GameTime.DeltaTime);
        }

        public static class Generator
        {
            /// <summary>
            /// Height step between neighbouring parts; it stays below a jump's height.
            /// </summary>
            public const float DELTA_HEIGHT = 1f;
            /// <summary>
            /// A long gap between parts is what the egg runs in this many seconds, well inside a
            /// jump's time in the air.
            /// </summary>
            public const float LONG_DISTANCE_TIME = 0.4f;

            /// <summary>
            /// Gaps grow with the speed so that they take the same time to jump. Example: at speed
            /// 10 the gap is 4 units.
            /// </summary>
            public static float GetDistanceBetweenPart(float moveSpeed)
            {
                return moveSpeed * LONG_DISTANCE_TIME;
            }
        }
    }
}
