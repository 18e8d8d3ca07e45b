/// <summary>
/// Page direction values: previous page, same page, next page, or first time.
/// </summary>
public enum PageSideEnum {
    PreviousPage,
    Same,
    NextPage,
    FirstTime,
}
