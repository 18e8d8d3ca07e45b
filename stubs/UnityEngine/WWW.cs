// Stand-in for the Unity engine (WWW): real HTTP through HttpClient on a background task (GET, or POST
// when there is data to send), file:// URLs read from disk, and LoadFromCacheOrDownload keeping what it fetched
// in Caching and checking the CRC-32 it is given. isDone turns true when the request has ended.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly string requestUrl;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string failure;
        AssetBundle bundle;
        Texture2D image;

        public WWW(string url) : this(url, null, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null)
        {
        }

        WWW(string url, byte[] postData, Dictionary<string, string> requestHeaders, Func<byte[], string> check)
        {
            requestUrl = url;
            Task.Run(() => Fetch(postData, requestHeaders, check));
        }

        WWW(byte[] cached, string url)
        {
            requestUrl = url;
            data = cached;
            done = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            byte[] cached = Caching.Find(url, version);
            if (cached != null)
            {
                return new WWW(cached, url);
            }
            return new WWW(url, null, null, bytes =>
            {
                uint actual = Crc32(bytes);
                if (crc != 0 && actual != crc)
                {
                    return "CRC Mismatch. Provided " + crc + ", calculated " + actual + " from data. Will not load AssetBundle";
                }
                Caching.Store(url, version, bytes);
                return null;
            });
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done && data != null ? data : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        // A texture of the image's size (PNG or JPEG, read from its header); Unity's 8x8 one for anything else.
        // The image's pixels are not decoded.
        public Texture2D texture
        {
            get
            {
                if (!done || failure != null)
                {
                    return null;
                }
                if (image == null)
                {
                    int width = 8, height = 8;
                    bool jpeg = ImageSize(bytes, ref width, ref height);
                    image = new Texture2D(width, height, jpeg ? TextureFormat.RGB24 : TextureFormat.ARGB32, false);
                }
                return image;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!done || failure != null || data == null)
                {
                    return null;
                }
                if (bundle == null)
                {
                    string path = requestUrl.Split('?', '#')[0];
                    // Only a bundle named after the file; the downloaded bytes are never passed to
                    // it, unlike Unity, which loads the bundle from them.
                    bundle = new AssetBundle(Path.GetFileNameWithoutExtension(path));
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> requestHeaders, Func<byte[], string> check)
        {
            try
            {
                if (requestUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(requestUrl.Substring("file://".Length));
                    data = File.Exists(path) ? File.ReadAllBytes(path) : null;
                    if (data == null)
                    {
                        failure = "Couldn't open file " + path;
                    }
                }
                else
                {
                    await Download(postData, requestHeaders);
                }
                if (failure == null && check != null)
                {
                    failure = check(data);
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        async Task Download(byte[] postData, Dictionary<string, string> requestHeaders)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, requestUrl))
            {
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (requestHeaders != null)
                {
                    foreach (KeyValuePair<string, string> header in requestHeaders)
                    {
                        if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
        }

        // Answers whether it is a JPEG; leaves the size alone when the data is neither PNG nor JPEG.
        internal static bool ImageSize(byte[] b, ref int width, ref int height)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return false;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 9 < b.Length && b[i] == 0xFF)
            {
                int marker = b[i + 1];
                int length = b[i + 2] << 8 | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = b[i + 5] << 8 | b[i + 6];
                    width = b[i + 7] << 8 | b[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return true;
        }

        internal static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
