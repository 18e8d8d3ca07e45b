/*
 * Shows one offer-wall entry: its name, a shortened description and an icon fetched by URL. A
 * click opens the offer's link.
 */
using UnityEngine;
using System.Collections;

internal class SingleAdvertisement : MonoBehaviour
{
    public TextMeshFormatter title;
    public TextMeshFormatter description;
    public Renderer icon;

    public string url = string.Empty;

    public void Show(OfferWallItem offer)
    {
        gameObject.SetActive(true);

        title.SetText(offer.Name);
        // Keeps at most 90 characters and always appends an ellipsis, even when the text is
        // shorter.
        description.SetText(offer.Description.Substring(0, Mathf.Min(90, offer.Description.Length)) + "...");
        url = offer.ClickUrl;

        StartCoroutine(LoadIcon(offer.IconUrl));
    }

    private IEnumerator LoadIcon(string iconUrl)
    {
        var www = new WWW(iconUrl);
        yield return www;

        // A failed texture read is logged as a warning instead of ending the coroutine with an
        // exception.
        try
        {
            icon.material.mainTexture = www.texture;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Can't load texture from " + iconUrl + "\n" + e.Message + "\n" + e.StackTrace);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnClick()
    {
        try
        {
            Application.OpenURL(url);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error while opening url: " + url + "\n" + e.Message);
        }
    }
}
