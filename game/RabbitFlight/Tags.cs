/*
 * Constant tag strings for RabbitFlight objects, where each value is spelled exactly like its
 * constant name.
 */
namespace RabbitFlight {
    public static class Tags {
        public const string Rabbit = "Rabbit";
        public const string Ground = "Ground";
        public const string SmallBird = "SmallBird";
        public const string BigBird = "BigBird";
        public const string Coin = "Coin";
        public const string FuelBonus = "FuelBonus";
    }
}
