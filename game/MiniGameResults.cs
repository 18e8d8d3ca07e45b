/// <summary>
/// What a finished mini-game shows in its result window: this game's points and distance, the
/// best ones, the stars (0 to 3, a fraction fills a star partly) and the coins paid.
/// </summary>
public class MiniGameResults
{
    public int points;
    public int bestPoints;
    public int distance;
    public int bestDistance;

    public float Stars { get; set; }
    public int Reward { get; set; }
}
