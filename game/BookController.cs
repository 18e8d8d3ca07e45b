using UnityEngine;

/// <summary>
/// The book of the main menu as the rest of the game sees it: the scene's book takes the picture of a
/// level about to start, shows it on its game spread and turns to that spread.
/// </summary>
abstract class BookController : MonoBehaviour
{
    public abstract void FlipToGame(Texture texture);
}
