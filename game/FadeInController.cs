/*
 * Runs full-screen fades with two quads through FadeTween. The black fade fades in, runs a
 * one-shot callback at full cover, then fades back out and runs a completion callback. The white
 * fades go in, out, or as a quick flash. The isFade flag rejects a new black or white fade while
 * one is running; WhiteFadeFast ignores it.
 */
using UnityEngine;

public class FadeInController : MonoBehaviour
{
    [SerializeField]
    private GameObject blackQuad;
    [SerializeField]
    private GameObject whiteQuad;

    private bool isFade = false;


    private System.Action callbackFullFade;
    private System.Action callbackComplete;
    [SerializeField]
    private float speedBlackFade = 0.8f;
    [SerializeField]
    private float speedWhiteFade = 5f;
    [SerializeField]
    private float endWhiteFadeValue = 0.7f;

    /// <summary>
    /// Logs and ignores the request while a guarded fade runs; the callbacks are kept until
    /// HandleFullFade and HandleFadeComplete use them.
    /// </summary>
    public void BlackFadeAndCallMethod(System.Action callbackFullFade, System.Action callbackComplete )
    {
        if (isFade)
        {
            Debug.Log("Already fading");
            return;
        }

        this.callbackFullFade = callbackFullFade;
        this.callbackComplete = callbackComplete;

        isFade = true;
        FadeTween.FadeIn(blackQuad, speedBlackFade, HandleFullFade);
    }

    /// <summary>
    /// The callback is stored in callbackFullFade and run by WhiteFadeComplete once the white quad
    /// has faded in.
    /// </summary>
    public void WhiteFadeIn(System.Action callback)
    {
        if (isFade)
        {
            return;
        }

        isFade = true;

        this.callbackFullFade = callback;
        FadeTween.FadeIn(whiteQuad, speedWhiteFade, WhiteFadeComplete);
    }

    public void WhiteFadeOut()
    {
        if (isFade)
        {
            return;
        }

        isFade = true;

        FadeTween.FadeOut(whiteQuad, speedWhiteFade, () => { isFade = false; });
    }

    public void WhiteFadeFast()
    {
        FadeTween.FadeInFadeOut(whiteQuad, speedWhiteFade, endWhiteFadeValue, null);
    }

    /// <summary>
    /// Passed to the black fade-in; runs the full-cover callback once, clearing it, then starts the
    /// fade-out.
    /// </summary>
    void HandleFullFade()
    {
        if (callbackFullFade != null)
        {
            callbackFullFade();
            callbackFullFade = null;
        }

        FadeTween.FadeOut(blackQuad, speedBlackFade, HandleFadeComplete);
    }

    void HandleFadeComplete()
    {
        isFade = false;
        if (callbackComplete != null)
        {
            callbackComplete();
        }
    }

    void WhiteFadeComplete()
    {
        isFade = false;

        if (callbackFullFade != null)
        {
            callbackFullFade();
        }
    }
}
