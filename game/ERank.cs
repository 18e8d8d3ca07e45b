/// <summary>
/// The rank of a chest and of the key that opens it.
/// </summary>
public enum ERank
{
    Bronze,
    Silver,
    Gold,
}
