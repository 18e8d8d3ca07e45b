// Stand-in for the game's own server, which is not rebuilt: a loopback HTTP server (127.0.0.1, a free port)
// answering what the game's client (ServerInteraction.Server) sends, JSON POSTs to <BaseUrl>/<method>?sid=...:
// login gives a session id; analytics, scores and friends' results are accepted and kept (Received) so that a
// run can read what arrived, friends' results being answered from the scores kept; payment confirmation is
// refused unless a test's own call sets AcceptPayments. GET and HEAD serve the files of its folder (whole or a
// byte range): downloadable tiers, translations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class GameServer : IDisposable
{
    /// <summary>One request as it arrived: the method (login, analytics, score, ...), its session id and body.</summary>
    public sealed class Request
    {
        public string Method;
        public string Sid;
        public string Body;
    }

    readonly HttpListener listener = new HttpListener();
    readonly List<Request> received = new List<Request>();
    int sessions;

    public string BaseUrl { get; private set; }

    // The folder whose files GET and HEAD serve; null serves none.
    string fileFolder;

    /// <summary>Payment confirmation is billing: refused unless a test sets this.</summary>
    public bool AcceptPayments { get; set; }

    GameServer()
    {
    }

    public static GameServer Start(string fileFolder = null)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        GameServer server = new GameServer();
        server.fileFolder = fileFolder;
        server.BaseUrl = "http://127.0.0.1:" + port;
        server.listener.Prefixes.Add(server.BaseUrl + "/");
        server.listener.Start();
        Thread thread = new Thread(server.Serve) { IsBackground = true, Name = "GameServer" };
        thread.Start();
        return server;
    }

    /// <summary>What arrived so far, in order.</summary>
    public List<Request> Received
    {
        get { lock (received) return new List<Request>(received); }
    }

    public void Stop()
    {
        if (listener.IsListening)
        {
            listener.Stop();
        }
        listener.Close();
    }

    public void Dispose()
    {
        Stop();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Fail(context.Response, e.Message);
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath.TrimStart('/');
        if (request.HttpMethod == "GET" || request.HttpMethod == "HEAD")
        {
            ServeFile(path, request, context.Response);
            return;
        }
        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        Request kept = new Request { Method = path, Sid = request.QueryString["sid"], Body = body };
        string answer;
        switch (path)
        {
            case "login":
                answer = "{\"success\":true,\"sid\":\"session-" + Interlocked.Increment(ref sessions) + "\",\"group\":0,\"products\":{\"products\":{}}}";
                break;
            case "analytics":
            case "score":
                answer = "{\"success\":true}";
                break;
            case "friends_results":
                answer = "{\"success\":true,\"results\":" + FriendResults(body) + "}";
                break;
            case "payment_confirm":
                answer = AcceptPayments ? "{\"success\":true}" : "{\"success\":false,\"reason\":\"payment not confirmed\"}";
                break;
            default:
                Answer(context.Response, 404, "{\"success\":false,\"reason\":\"unknown method\"}");
                return;
        }
        lock (received)
        {
            received.Add(kept);
        }
        Answer(context.Response, 200, answer);
    }

    // The best score kept for each asked id on the asked level.
    string FriendResults(string body)
    {
        Dictionary<string, int> best = new Dictionary<string, int>();
        using (JsonDocument ask = JsonDocument.Parse(body))
        {
            JsonElement q = ask.RootElement;
            HashSet<string> ids = new HashSet<string>();
            foreach (JsonElement id in q.GetProperty("ids").EnumerateArray())
            {
                ids.Add(id.GetString());
            }
            foreach (Request score in Received)
            {
                if (score.Method != "score")
                {
                    continue;
                }
                using (JsonDocument sent = JsonDocument.Parse(score.Body))
                {
                    JsonElement s = sent.RootElement;
                    string who = s.GetProperty("social_id").GetString();
                    if (who == null || !ids.Contains(who) || s.GetProperty("tier").GetInt32() != q.GetProperty("tier").GetInt32() || s.GetProperty("level").GetInt32() != q.GetProperty("level").GetInt32())
                    {
                        continue;
                    }
                    int points = s.GetProperty("score").GetInt32();
                    int old;
                    if (!best.TryGetValue(who, out old) || old < points)
                    {
                        best[who] = points;
                    }
                }
            }
        }
        return JsonSerializer.Serialize(best);
    }

    void ServeFile(string path, HttpListenerRequest request, HttpListenerResponse response)
    {
        string file = fileFolder == null ? null : Path.Combine(fileFolder, Uri.UnescapeDataString(path));
        if (file == null || !File.Exists(file))
        {
            Answer(response, 404, "not found");
            return;
        }
        byte[] data = File.ReadAllBytes(file);
        long first = 0, last = data.Length - 1;
        string range = request.Headers["Range"];
        if (range != null && range.StartsWith("bytes=", StringComparison.Ordinal))
        {
            string[] ends = range.Substring("bytes=".Length).Split('-');
            first = long.Parse(ends[0], CultureInfo.InvariantCulture);
            if (ends.Length > 1 && ends[1].Length > 0)
            {
                last = Math.Min(last, long.Parse(ends[1], CultureInfo.InvariantCulture));
            }
            response.StatusCode = 206;
            response.AddHeader("Content-Range", "bytes " + first + "-" + last + "/" + data.Length);
        }
        response.AddHeader("Last-Modified", File.GetLastWriteTimeUtc(file).ToString("R", CultureInfo.InvariantCulture));
        long length = Math.Max(0, last - first + 1);
        response.ContentLength64 = length;
        if (request.HttpMethod == "GET")
        {
            response.OutputStream.Write(data, (int)first, (int)length);
        }
        response.Close();
    }

    // An error answer, unless the answer can no longer be sent (the client left, or the server stopped meanwhile).
    static void Fail(HttpListenerResponse response, string reason)
    {
        try
        {
            Answer(response, 500, reason);
        }
        catch (Exception)
        {
        }
    }

    static void Answer(HttpListenerResponse response, int status, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        response.StatusCode = status;
        response.ContentType = text.StartsWith("{", StringComparison.Ordinal) ? "application/json" : "text/plain";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }
}
