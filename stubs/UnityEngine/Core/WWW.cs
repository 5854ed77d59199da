// Stand-in for Unity's WWW and WWWForm: reads local files at once (file:// addresses, plain paths, and
// Android's jar:file://<dataPath>!/assets/ which maps to Application.streamingAssetsPath); other addresses
// answer with an error, as with no connection. A coroutine that yields a WWW waits until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        byte[] _bytes;
        AssetBundle _bundle;
        Texture2D _texture;
        string _localPath;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _localPath = LocalPath(url);
            if (_localPath == null) error = "Cannot connect to destination host";
            else if (!File.Exists(_localPath)) error = "Couldn't open file " + _localPath;
            else _bytes = File.ReadAllBytes(_localPath);
            isDone = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

        /// <summary>The file an address reads, or null for one that needs the network.</summary>
        static string LocalPath(string url)
        {
            int q = url.IndexOf('?');
            if (q >= 0) url = url.Substring(0, q);
            const string jar = "!/assets";
            int j = url.IndexOf(jar, StringComparison.Ordinal);
            if (url.StartsWith("jar:file://") && j >= 0)
                return Application.streamingAssetsPath + "/" + Uri.UnescapeDataString(url.Substring(j + jar.Length)).TrimStart('/');
            if (url.StartsWith("file://")) return Uri.UnescapeDataString(url.Substring("file://".Length));
            if (url.Contains("://")) return null;
            return url;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return _bytes ?? new byte[0]; } }
        public string text { get { return _bytes == null ? "" : Encoding.UTF8.GetString(_bytes); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && _bytes != null)
                    _bundle = AssetBundle.Parse(text, Path.GetDirectoryName(_localPath), Path.GetFileName(_localPath));
                return _bundle;
            }
        }

        /// <summary>No image decoding: a blank 8x8 texture.</summary>
        public Texture2D texture { get { return _texture ?? (_texture = new Texture2D(8, 8)); } }

        public void Dispose() { _bytes = null; }
    }

    public class WWWForm
    {
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
        public byte[] data { get { return new byte[0]; } }
    }
}
