// Stand-in for the Facebook SDK for Unity (FB): a sign-in service that is not reachable from here. Init works
// and calls back; nobody is ever logged in, so Login, API and AppRequest call back with an error.
using System.Collections.Generic;
using Facebook;

public delegate void InitDelegate();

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

    public static void Init(InitDelegate onInitComplete)
    {
        onInitComplete();
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        Answer(callback, "Facebook login failed: the service cannot be reached");
    }

    public static void Logout()
    {
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, FacebookDelegate callback)
    {
        Answer(callback, NotLoggedIn);
    }

    static void Answer(FacebookDelegate callback, string error)
    {
        callback(new FBResult("", error));
    }
}

public class FBResult
{
    readonly string text;
    readonly string error;

    public FBResult(string text, string error)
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
        POST
    }
}
