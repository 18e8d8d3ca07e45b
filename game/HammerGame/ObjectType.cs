/*
 * Classifies objects as Chicken or Rabbit, with Unknown as the third value.
 */
namespace HammerGame {
    public enum ObjectType {
        Chicken,
        Rabbit,
        Unknown,
    }
}
