/// <summary>
/// Contract for content that reacts to standing up and to flipping forward or back, and reports a
/// wait time.
/// </summary>
public interface IContentController {
    void Standup(bool standup);
    void OnFlip(bool forward);
    float WaitTime();
}
