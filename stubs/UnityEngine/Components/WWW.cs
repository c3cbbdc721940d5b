// Stand-in for UnityEngine.WWW and WWWForm (plain headless engine replacement): there is no
// network. A file:// URL or a plain local path reads the file (text; GetAudioClip gives a
// blank clip named after the file); a missing file sets error. An http(s) (or any other web)
// address fails as with no network: error set, nothing downloaded. The request is done at once;
// `yield return www` waits for it as for any CustomYieldInstruction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string _url;
        readonly byte[] _bytes = new byte[0];
        readonly string _error;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url ?? "";
            string path = LocalPath(_url);
            if (path == null) { _error = "Cannot resolve destination host"; return; }
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                _error = "Cannot connect to destination host (" + _url + ")";
            }
        }

        /// <summary>The local file a URL names, or null for a web address.</summary>
        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                // file:///C:/x (a drive after the third slash) keeps the drive
                if (p.Length >= 3 && p[0] == '/' && char.IsLetter(p[1]) && p[2] == ':') p = p.Substring(1);
                return p;
            }
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme > 1) return null;
            return url;
        }

        public override bool keepWaiting => false;
        public bool isDone => true;
        public string error => _error;
        public string text => _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? Encoding.UTF8.GetString(_bytes, 3, _bytes.Length - 3) : Encoding.UTF8.GetString(_bytes);

        /// <summary>A blank clip named after the file; null when the request failed.</summary>
        public AudioClip GetAudioClip() => GetAudioClip(true, false, AudioType.UNKNOWN);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            if (_error != null) return null;
            return new AudioClip { name = Path.GetFileNameWithoutExtension(LocalPath(_url) ?? _url) };
        }

        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> _fields = new List<(string, byte[], string, string)>();
        readonly string _boundary = "----HeadlessFormBoundary";

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => _fields.Add((fieldName, (e ?? Encoding.UTF8).GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => _fields.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        bool Multipart => _fields.Exists(f => f.fileName != null);

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded"
        };

        /// <summary>The encoded body, as Unity would send it.</summary>
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!Multipart)
                {
                    for (int i = 0; i < _fields.Count; i++)
                        W((i > 0 ? "&" : "") + Uri.EscapeDataString(_fields[i].name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(_fields[i].data)));
                    return ms.ToArray();
                }
                foreach (var f in _fields)
                {
                    W("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    if (f.fileName != null) W("; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime);
                    W("\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + _boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
