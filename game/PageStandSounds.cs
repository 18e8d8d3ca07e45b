/*
 * Plays shop sounds through one scene instance, reached by static methods that do nothing when no
 * instance exists. Awake keeps the first instance and removes this component from any later one.
 * OnDestroy clears the reference only if it points to this instance. The in-app purchase sound is
 * stopped by a coroutine after lifeTimeSoundInAppPurchase seconds.
 */
using System.Collections;
using UnityEngine;

public class PageStandSounds : MonoBehaviour
{
    public AudioClip soundItemStand;

    public AudioSource sourceItemStand;

    public AudioSource inAppPurchaseSource;

    public AudioSource otherSource;

    public float lifeTimeSoundInAppPurchase = 1f;

    private static PageStandSounds Instance;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    public static void PlayInAppPurchaseSound()
    {
        if (Instance)
            Instance.PlayInAppSound();
    }

    public static void PlaySound(AudioClip sound)
    {
        if (Instance == null)
            return;
        Instance.Play(sound);
    }

    public static void PlaySoundItemStand()
    {
        if (Instance == null)
            return;

        Instance.PlayPageStandItem();
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void Play(AudioClip sound)
    {
        if (sound == null)
            return;
        if (otherSource == null)
            return;
        otherSource.clip = sound;
        otherSource.Play();
    }

    public void PlayPageStandItem()
    {
        if (soundItemStand == null) return;
        // A stand sound that is already playing is not restarted, so rapid calls do not stack.
        if (sourceItemStand.isPlaying)
            return;

        sourceItemStand.clip = soundItemStand;
        sourceItemStand.Play();
    }

    public void PlayInAppSound()
    {
        if (inAppPurchaseSource == null)
            return;
        inAppPurchaseSource.Play();
        StartCoroutine(StopSoundAferTime(inAppPurchaseSource, lifeTimeSoundInAppPurchase));
    }

    /// <summary>
    /// The source may be destroyed during the wait, so it is checked before Stop.
    /// </summary>
    private IEnumerator StopSoundAferTime(AudioSource source, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (source)
            source.Stop();
    }
}
