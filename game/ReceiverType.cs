/// <summary>
/// Three receiver choices: a static director, a static game script, or the object itself.
/// </summary>
public enum ReceiverType {
    StaticDirector,
    StaticGameScript,
    Self,
}
