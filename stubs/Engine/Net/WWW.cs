// Stand-in for UnityEngine's WWW, WWWForm and ThreadPriority: real HTTP on this machine (headless player).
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
    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        // application/x-www-form-urlencoded body: name=value pairs escaped as WWW.EscapeURL does.
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }
    }

    // A request runs in the background from the constructor on; isDone turns true when the reply
    // (or the failure) is in. Every http(s) URL goes to Headless.EngineSettings.HttpBase on this machine.
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false,
            UseProxy = false,
            UseCookies = false
        });

        private readonly string originalUrl;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly string cacheKey;
        private volatile bool done;
        private volatile float downloadProgress;
        private byte[] responseBytes;
        private string responseError;
        private string decodedText;
        private AssetBundle bundle;
        private bool disposed;

        public WWW(string url) : this(url, null, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null)
        {
        }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheKey)
        {
            originalUrl = url;
            this.cacheKey = cacheKey;
            threadPriority = ThreadPriority.Normal;
            if (string.IsNullOrEmpty(url))
            {
                Finish(new byte[0], "URL is empty");
                return;
            }
            CancellationToken token = cancel.Token;
            if (Headless.HttpUrl.IsFile(url))
            {
                Task.Run(() => ReadFile(url, token));
            }
            else
            {
                string target = Headless.HttpUrl.Map(url);
                Task.Run(() => Send(target, postData, headers, token));
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // This always downloads, even when the key is already in Caching, and the key is
            // recorded only after a successful reply (see Finish). Unity instead serves a cached
            // bundle of that version without downloading it again.
            return new WWW(url, null, null, Caching.Key(url, version));
        }

        public string url
        {
            get { return originalUrl; }
        }

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return done ? 1f : downloadProgress; }
        }

        /// <summary>
        /// Stored only and never read here, unlike Unity, where it sets the priority of the thread
        /// that decompresses an asset bundle.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }

        // null while running and on success; the status line ("404 Not Found") or the failure's message otherwise.
        public string error
        {
            get { return done ? responseError : null; }
        }

        public byte[] bytes
        {
            get { return done ? responseBytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                if (!done)
                {
                    return string.Empty;
                }
                if (decodedText == null)
                {
                    decodedText = DecodeText(responseBytes);
                }
                return decodedText;
            }
        }

        // A new blank texture of the image's size (PNG or JPEG header), 1x1 for anything else.
        public Texture2D texture
        {
            get
            {
                if (!done || responseError != null)
                {
                    return null;
                }
                int w, h;
                ImageSize(responseBytes, out w, out h);
                return new Texture2D(w, h);
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (!done || responseError != null || tex == null)
            {
                return;
            }
            int w, h;
            ImageSize(responseBytes, out w, out h);
            // Only the size changes and no pixels are decoded into tex, unlike Unity, which
            // replaces the texture's contents with the downloaded PNG or JPEG image.
            tex.Resize(w, h);
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!done || responseError != null || disposed)
                {
                    return null;
                }
                if (bundle == null)
                {
                    // The bundle is built from the URL's file name alone and the downloaded bytes
                    // are never read, unlike Unity, which loads the bundle from the response data.
                    bundle = new AssetBundle(Headless.HttpUrl.FileName(originalUrl));
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                    || c == '-' || c == '_' || c == '.' || c == '!' || c == '*' || c == '(' || c == ')')
                {
                    sb.Append(c);
                }
                else if (c == ' ')
                {
                    sb.Append('+');
                }
                else
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            List<byte> bytes = new List<byte>(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+')
                {
                    bytes.Add((byte)' ');
                }
                else if (c == '%' && i + 2 < s.Length && IsHex(s[i + 1]) && IsHex(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static bool IsHex(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        private void Finish(byte[] body, string failure)
        {
            responseBytes = body ?? new byte[0];
            responseError = failure;
            if (failure == null && cacheKey != null)
            {
                Caching.Add(cacheKey);
            }
            done = true;
        }

        private void ReadFile(string fileUrl, CancellationToken token)
        {
            try
            {
                byte[] body = File.ReadAllBytes(new Uri(fileUrl).LocalPath);
                token.ThrowIfCancellationRequested();
                Finish(body, null);
            }
            catch (Exception e)
            {
                Finish(new byte[0], e.Message);
            }
        }

        private async Task Send(string target, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                for (int redirects = 0; ; redirects++)
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target))
                    {
                        if (postData != null)
                        {
                            request.Content = new ByteArrayContent(postData);
                        }
                        if (headers != null)
                        {
                            foreach (KeyValuePair<string, string> h in headers)
                            {
                                if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                                {
                                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                                else
                                {
                                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                            }
                        }
                        using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                        {
                            int status = (int)response.StatusCode;
                            Uri location = response.Headers.Location;
                            if (status >= 300 && status < 400 && location != null && redirects < 10)
                            {
                                // Redirects are followed through the same mapping, so they stay on this machine.
                                string next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(target), location).ToString();
                                target = Headless.HttpUrl.Map(next);
                                if (status == 303 || ((status == 301 || status == 302) && postData != null))
                                {
                                    postData = null;
                                    headers = null;
                                }
                                continue;
                            }
                            byte[] body = await ReadBody(response, token);
                            string failure = null;
                            if (!response.IsSuccessStatusCode)
                            {
                                string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
                                failure = status + " " + reason;
                            }
                            Finish(body, failure);
                            return;
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                Finish(new byte[0], "Aborted");
            }
            catch (Exception e)
            {
                Finish(new byte[0], e.Message);
            }
        }

        private async Task<byte[]> ReadBody(HttpResponseMessage response, CancellationToken token)
        {
            long? length = response.Content.Headers.ContentLength;
            using (Stream stream = await response.Content.ReadAsStreamAsync(token))
            using (MemoryStream buffer = new MemoryStream())
            {
                byte[] chunk = new byte[16384];
                int read;
                while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, token)) > 0)
                {
                    buffer.Write(chunk, 0, read);
                    if (length.HasValue && length.Value > 0)
                    {
                        downloadProgress = Math.Min(0.99f, (float)buffer.Length / length.Value);
                    }
                }
                return buffer.ToArray();
            }
        }

        private static string DecodeText(byte[] body)
        {
            if (body == null || body.Length == 0)
            {
                return string.Empty;
            }
            int start = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(body, start, body.Length - start);
        }

        // Reads the pixel size from a PNG (IHDR) or JPEG (SOFn) header; 1x1 if the bytes are neither.
        private static void ImageSize(byte[] data, out int width, out int height)
        {
            width = 1;
            height = 1;
            if (data == null)
            {
                return;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47
                && data[12] == (byte)'I' && data[13] == (byte)'H' && data[14] == (byte)'D' && data[15] == (byte)'R')
            {
                int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                if (w > 0 && h > 0)
                {
                    width = w;
                    height = h;
                }
                return;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < data.Length)
                {
                    if (data[i] != 0xFF)
                    {
                        return;
                    }
                    byte marker = data[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    {
                        i += 2;
                        continue;
                    }
                    int segment = (data[i + 2] << 8) | data[i + 3];
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (startOfFrame && i + 8 < data.Length)
                    {
                        int h = (data[i + 5] << 8) | data[i + 6];
                        int w = (data[i + 7] << 8) | data[i + 8];
                        if (w > 0 && h > 0)
                        {
                            width = w;
                            height = h;
                        }
                        return;
                    }
                    if (marker == 0xD9 || marker == 0xDA || segment < 2)
                    {
                        return;
                    }
                    i += 2 + segment;
                }
            }
        }
    }
}

namespace Headless
{
    // URL mapping for WWW: scheme, host and port go to EngineSettings.HttpBase; path and query stay.
    internal static class HttpUrl
    {
        internal static bool IsFile(string url)
        {
            return url.StartsWith("file:", StringComparison.OrdinalIgnoreCase);
        }

        internal static string Map(string url)
        {
            string trimmed = url.Trim();
            string rest;
            int scheme = trimmed.IndexOf("://", StringComparison.Ordinal);
            if (scheme > 0 && IsSchemeName(trimmed.Substring(0, scheme)))
            {
                rest = AfterHost(trimmed, scheme + 3);
            }
            else if (trimmed.StartsWith("//", StringComparison.Ordinal))
            {
                rest = AfterHost(trimmed, 2);
            }
            else
            {
                rest = trimmed.StartsWith("/", StringComparison.Ordinal) ? trimmed : "/" + trimmed;
            }
            int fragment = rest.IndexOf('#');
            if (fragment >= 0)
            {
                rest = rest.Substring(0, fragment);
            }
            return (EngineSettings.HttpBase ?? string.Empty).TrimEnd('/') + rest;
        }

        // The last path segment without query or extension, e.g. ".../maps/desert_low.unity3d?x=1" -> "desert_low".
        internal static string FileName(string url)
        {
            string path = url ?? string.Empty;
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
            {
                path = path.Substring(0, cut);
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            name = UnityEngine.WWW.UnEscapeURL(name.Replace("+", "%2b"));
            int dot = name.IndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        private static string AfterHost(string url, int hostStart)
        {
            int pathStart = url.IndexOfAny(new[] { '/', '?', '#' }, hostStart);
            if (pathStart < 0)
            {
                return "/";
            }
            string rest = url.Substring(pathStart);
            return rest[0] == '/' ? rest : "/" + rest;
        }

        private static bool IsSchemeName(string s)
        {
            foreach (char c in s)
            {
                if (!char.IsLetterOrDigit(c) && c != '+' && c != '-' && c != '.')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
