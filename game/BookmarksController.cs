/// <summary>
/// Adds nothing to its base class, so both Show and Hide stay empty.
/// </summary>
class BookmarksController : BookmarksBaseController, IShowable
{
    
}
