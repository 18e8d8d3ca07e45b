/// <summary>
/// The kinds of book page a grabbed texture can be carried to.
/// </summary>
public enum EPageTypes
{
}
