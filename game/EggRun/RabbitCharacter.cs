namespace EggRun
{
    /// <summary>
    /// The rabbit running with the egg: it keeps the speed it is given and never changes lane.
    /// </summary>
    public class RabbitCharacter : EggRunBaseCharacter
    {
    }
}
