/*
 * Shows the effect object only while the book's last flip finished on the main menu section. It
 * finds a BookMesh in the scene when none is assigned and unsubscribes on destroy.
 */
using UnityEngine;

public class MainMenuSpread : MonoBehaviour {

  [SerializeField]
  private BookMesh book;

  [SerializeField]
  private GameObject effect;

  public MainMenuSpread() {}

  void Start() {
    if (book == null) {
      book = FindObjectOfType<BookMesh>();
      if (!book) {
        return;
      }
    }

    book.OnFlippingFinish += HandleFipping;
  }

  void OnDestroy() {
    if (book == null) {
      return;
    }
    book.OnFlippingFinish -= HandleFipping;
  }

  void HandleFipping(EBookSection section, int spreadIndex) {
    if (section != EBookSection.MainMenu) {
      effect.SetActive(false);
    } else {
      effect.SetActive(true);
    }
  }

}
