/*
 * Keeps this component's object alive across scene loads from the moment it awakes.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Utils/DontDestroyThisOnLoad")]
public class DontDestroyThisOnLoad : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
