/// <summary>
/// The comics, in the order the story plays them.
/// </summary>
public enum EComics
{
    Start,
    Yard,
    Park,
    Roof,
    Beach,
    Finish,
}
