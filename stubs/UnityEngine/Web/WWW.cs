// Stand-in for the Unity engine: WWW over real HTTP; the transfer runs in the background, a coroutine yields it until isDone.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using UnityEngine.Networking;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer m_Transfer;
        AssetBundle m_AssetBundle;
        bool m_AssetBundleRead;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Transfer = WebTransfer.Start(url, postData, headers);
        }

        public string url { get; }
        public bool isDone { get { return m_Transfer.done; } }
        public override bool keepWaiting { get { return !m_Transfer.done; } }
        public float progress { get { return m_Transfer.progress; } }
        public float uploadProgress { get { return m_Transfer.uploadProgress; } }
        public int bytesDownloaded { get { return m_Transfer.received; } }
        public string error { get { return m_Transfer.done ? m_Transfer.error : null; } }
        public byte[] bytes { get { return m_Transfer.done ? m_Transfer.data : Array.Empty<byte>(); } }
        public int size { get { return bytes.Length; } }
        /// <summary>
        /// In Unity this sets the priority of the decoding thread; in this stub the value is only
        /// stored and nothing reads it.
        /// </summary>
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        public Dictionary<string, string> responseHeaders
        {
            get { return m_Transfer.done ? new Dictionary<string, string>(m_Transfer.headers) : new Dictionary<string, string>(); }
        }

        public string text
        {
            get
            {
                if (!m_Transfer.done) return "";
                Encoding enc = Encoding.UTF8;
                if (m_Transfer.headers.TryGetValue("CONTENT-TYPE", out var ct))
                {
                    int i = ct.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                    if (i >= 0)
                        try { enc = Encoding.GetEncoding(ct.Substring(i + 8).Split(';')[0].Trim().Trim('"')); } catch (ArgumentException) { }
                }
                return enc.GetString(m_Transfer.data).TrimStart('\uFEFF');
            }
        }

        public Texture2D texture { get { var t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
        /// <summary>
        /// Unlike Unity, where this gives a texture that is not readable from script, this stub
        /// gives the same readable texture as texture.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Transfer.done || m_Transfer.error != null) return null;
                if (!m_AssetBundleRead) { m_AssetBundleRead = true; m_AssetBundle = AssetBundle.LoadFromMemory(m_Transfer.data); }
                return m_AssetBundle;
            }
        }

        public AudioClip audioClip { get { return GetAudioClip(true); } }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
        /// <summary>
        /// threeD, stream and audioType are all ignored in this stub, which builds the clip from
        /// url and bytes alone; Unity uses audioType to decode, and GetAudioClipCompressed, unlike
        /// Unity's, gives the same clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return AudioClip.FromData(url, bytes); }
        public AudioClip GetAudioClipCompressed() { return GetAudioClipCompressed(false); }
        public AudioClip GetAudioClipCompressed(bool threeD) { return GetAudioClipCompressed(threeD, AudioType.UNKNOWN); }
        public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType) { return GetAudioClip(threeD, false, audioType); }

        public void Dispose() { m_Transfer.Abort(); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlEncode(s, e); }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlDecode(s, e); }
    }
}
