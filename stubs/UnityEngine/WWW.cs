// Stand-in for UnityEngine.WWW, WWWForm and AssetBundle (Unity engine): a real request, done when the constructor returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multipart = new MultipartFormDataContent();
            foreach (var f in fields) multipart.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files)
            {
                var part = new ByteArrayContent(f.Item2);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4);
                multipart.Add(part, f.Item1, f.Item3);
            }
            return multipart;
        }
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private byte[] data = new byte[0];
        private Texture2D tex;

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(8, 8);
                    tex.LoadImage(data);
                }
                return tex;
            }
        }

        /// <summary>The texture without a readable copy of its pixels; the same texture here.</summary>
        public Texture2D textureNonReadable { get { return texture; } }

        /// <summary>The downloaded bytes as an asset bundle.</summary>
        public AssetBundle assetBundle { get { return new AssetBundle { name = url }; } }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://"))
                {
                    // As in Unity, extra slashes are allowed: "file:///" + "/abs/path" reads /abs/path.
                    data = File.ReadAllBytes(new Uri("file:///" + url.Substring(7).TrimStart('/')).LocalPath);
                    return;
                }
                url = Engine.OnThisMachine(url);
                HttpResponseMessage response = form == null ? client.GetAsync(url).Result : client.PostAsync(url, form.Content()).Result;
                data = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
                data = new byte[0];
            }
        }

        /// <summary>
        /// Fetches anew on every call and ignores version, whereas Unity's LoadFromCacheOrDownload
        /// keeps asset bundles in a cache keyed by that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

        public void Dispose() { }
    }

    /// <summary>Assets packed by the Unity editor; this stand-in cannot read them, and the scenes a bundle holds load by name from the scenes folder.</summary>
    public class AssetBundle : Object
    {
        public Object[] LoadAllAssets() { return new Object[0]; }

        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
