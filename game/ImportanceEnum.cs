/// <summary>
/// Four ordered importance levels, from Default at zero up to MaxImportant at three.
/// </summary>
public enum ImportanceEnum {
    Default,
    Important,
    VeryImportant,
    MaxImportant,
}
