/*
 * A base IShowable component whose Show and Hide do nothing unless a subclass overrides them, so
 * it can be used anywhere an IShowable is expected.
 */
using UnityEngine;

class BookmarksBaseController : MonoBehaviour, IShowable
{
    public virtual void Show(bool instant)
    {
        
    }

    public virtual void Hide(bool instant)
    {
        
    }
}
