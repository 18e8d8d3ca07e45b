/// <summary>
/// Two zone kinds: Switcher with value zero and Item with value one.
/// </summary>
public enum ZoneType {
    Switcher,
    Item,
}
