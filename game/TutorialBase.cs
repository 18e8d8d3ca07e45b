/*
 * Gives each tutorial an identifier equal to its runtime class name, so every subclass gets a
 * different one.
 */
using UnityEngine;

public class TutorialBase : MonoBehaviour
{
    public string Identifier()
    {
        return this.GetType().Name;
    }
}
