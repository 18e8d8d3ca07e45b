/// <summary>
/// How a skin turns on its shop stand.
/// </summary>
public enum ESkinRotationType
{
    None,
    Common,
    Spinner,
}
