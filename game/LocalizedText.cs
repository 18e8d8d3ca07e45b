using UnityEngine;

/// <summary>
/// Attaching this script to any object will override any label's text with a localized string,
/// referenced by 'text'.
/// </summary>
[AddComponentMenu("Utils/Localized Text")]
[ExecuteInEditMode]
public class LocalizedText : MonoBehaviour
{
    public EText    text;
    
    TextMesh   label;
    GUIText  guiText;

    /// <summary>
    /// Runs in edit mode as well, so labels show their localized text in the editor.
    /// </summary>
    void Awake()
    {
        FindLabel();
        SetText();
    }
    
    /// <summary>
    /// In play mode the label is looked up again and the text reapplied on each enable, so a
    /// language change shows up after a reactivation.
    /// </summary>
    void OnEnable()
    {
        if ( Application.isPlaying )
            Awake();
    }

    void FindLabel()
    {
        if (label == null) label = GetComponent<TextMesh>();
        if (guiText == null) guiText = GetComponent<GUIText>();
    }

    public void SetText()
    {
        // EText.None marks labels that should keep their own text.
        if ( text == EText.None )
            return;

        if ( label != null ) 
        {
            TextMeshFormatter formatter  =   GetComponent<TextMeshFormatter>();            
            if ( formatter ){
                formatter.SetText( Text.Get( text ) );
            } else {
                label.text = Text.Get( text );
            }
        }

        if ( guiText != null ) 
        {
            Text.GetText( text ).SetText( guiText );
        }
    }
}
