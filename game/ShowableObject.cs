/*
 * The write-only On property enables one of two renderers and disables the other.
 */
using UnityEngine;

public class ShowableObject : MonoBehaviour
{
    public bool On
    {
        set
        {
            onObject.enabled = value;
            offObject.enabled = !value;
        }
    }

    [SerializeField]
    private MeshRenderer onObject;

    [SerializeField]
    private MeshRenderer offObject;
}
