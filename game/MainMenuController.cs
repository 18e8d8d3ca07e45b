/*
 * Keeps a static reference to the scene's controller, set in Awake, so that static helpers can
 * reach the book. These helpers return null or do nothing when no controller exists. Start lowers
 * the quality level for the menu. FlipToPreviousPageIfNeeded handles back navigation.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    [SerializeField]
    BookMesh        book;

    private static MainMenuController   Instance   { get; set; }

    void Awake()
    {
        Instance   =   this;
    }
	
	void Start ()
	{
        QualitySettings.SetQualityLevel(Constants.Quality.MENU_LOW);
	}
    
    internal static BookMesh GetBook()
    {
        if ( !Instance )
        {
            return  null;
        }

        return  Instance.book;
    }

    public static void SetActiveGesture( bool state )
    {
        if ( Instance == null )
        { 
            return;
        }
        Instance.book.swipeEnabled  =   state;
    }

    /// <summary>
    /// Does nothing while a comic is showing. At the main menu it quits the application. Elsewhere
    /// it flips back one page, and if the book reports that no flip happened, it jumps to the main
    /// menu section.
    /// </summary>
    public void FlipToPreviousPageIfNeeded()
    {
        if ( ComicsController.IsActive )
        {
            return;
        }
        
        if ( book.IsAtMainMenu() )
        {
            Application.Quit();
        }
        else
        {
            if ( !book.FlipToPreviousPage() )
            {
                BookSectionManager.FlipToSection(
                    EBookSection.MainMenu, 
                    book
                );
            }
        }
    }
}
