/// <summary>
/// Contract for showing and hiding an object, either instantly or not.
/// </summary>
public interface IShowable {
    void Show(bool instant);
    void Hide(bool instant);
}
