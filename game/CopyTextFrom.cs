/*
 * Copies another TextMesh's text onto this one after each frame's updates, including in edit mode,
 * and writes only when the text differs.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
class CopyTextFrom : MonoBehaviour
{
    [SerializeField] TextMesh from = null;

    TextMesh text;

    void Awake()
    {
        text = GetComponent<TextMesh>();
    }

    void LateUpdate()
    {
        if (from != null && text.text != from.text)
        {
            text.text = from.text;
        }
    }
}
