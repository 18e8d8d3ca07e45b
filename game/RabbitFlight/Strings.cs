/*
 * Fixed UI texts. The coins message marks its number with %@, which string.Format leaves
 * unchanged, while the distance message uses a {0} format item.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RabbitFlight
{
    public class Strings
    {
        public const string PLAY_BUTTON = "PLAY";
        public const string REPLAY_BUTTON = "PLAY AGAIN";
        public const string PAUSE_GAME_MESSAGE = "Rabbit's fly \n\n    PAUSE";
        public const string WIN_GAME_COINS_MESSAGE = "YOU GOT %@ COINS";
        public const string WIN_GAME_DISTANCE_MESSAGE_FORMAT = "DISTANCE: {0} M";
    }
}
