/*
 * Plays its assigned clip through PageStandSounds whenever Send runs.
 */
using UnityEngine;
public class SoundItem : MonoBehaviour
{
    [SerializeField]
    protected AudioClip sound;

    private void Send()
    {
        PageStandSounds.PlaySound(sound);
    }
}
