// Stand-in for the Facebook SDK for Unity (FB): a sign-in service that is not reachable from here. Init works
// and calls back; nobody is ever logged in, so Login, API, AppRequest and Feed call back with an error.
using System.Collections.Generic;
using Facebook;

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public delegate void FacebookDelegate(FBResult result);

public sealed class FB
{
    const string NotLoggedIn = "Facebook is not available: nobody is logged in";

    public static bool IsLoggedIn
    {
        get { return false; }
    }

    public static string UserId
    {
        get { return ""; }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Answer(callback, "Facebook login failed: the service cannot be reached");
    }

    public static void Logout()
    {
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    static void Answer(FacebookDelegate callback, string error)
    {
        if (callback != null)
        {
            callback(new FBResult("", error));
        }
    }
}

public class FBResult
{
    readonly string text;
    readonly string error;

    public FBResult(string text, string error = null)
    {
        this.text = text;
        this.error = error;
    }

    public string Text
    {
        get { return text; }
    }

    // A picture query's image; the stand-in's queries all fail, so there is none.
    public UnityEngine.Texture2D Texture
    {
        get { return null; }
    }

    public string Error
    {
        get { return error; }
    }
}

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
