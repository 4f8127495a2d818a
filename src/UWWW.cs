/*
 * Wraps a Unity WWW request so that each request carries two extra headers and is retried and
 * checked without caller code. Every constructor builds the header set, starts the request and
 * launches Internal_Load as a coroutine; callers yield on WaitComplete and then read error, text
 * or the other pass-through properties. Failed attempts are retried after 0.1 seconds. After three
 * failures in a row the user is asked through Manager's dialog, unless ignoreException is set, in
 * which case the request ends with its error. Responses whose start names operFlag are checked for
 * the server-error flag "1001".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using System.Text;
using UDebug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.Internal;

namespace VELNELIA.VALDEZO
{
    public sealed class UWWW : IDisposable
    {
        /// <summary>
        /// Number of consecutive failed attempts allowed before the dialog opens or the request
        /// gives up; the counter restarts after each such point.
        /// </summary>
        const int maxErrorCount = 3;
        const float errorWaitTime = 0.1f;

        string m_Error = string.Empty;
        bool m_IsDone = false;

        WWW m_WWW;
        string m_URL;
        byte[] m_PostData;
        Dictionary<string, string> m_Headers;
        Coroutine m_CoroutineComplete;

        /// <summary>
        /// With no post data the request carries no body. The overloads differ only in body, header
        /// source and the ignoreException flag; those without the flag pass true, so their failures
        /// end without a dialog.
        /// </summary>
        public UWWW(string url)
        {
            m_URL = url;
            m_Headers = new Dictionary<string, string>();
            m_Headers.Add(defaultHeaderKey, defaultHeaderValue);
            m_Headers.Add("User-Agent", Config.userAgent);
            m_WWW = new WWW(m_URL, m_PostData, m_Headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(true));
        }

        public UWWW(string url, byte[] postData)
        {
            m_URL = url;
            m_Headers = new Dictionary<string, string>();
            m_Headers.Add(defaultHeaderKey, defaultHeaderValue);
            m_Headers.Add("User-Agent", Config.userAgent);
            m_PostData = postData;
            m_WWW = new WWW(m_URL, m_PostData, m_Headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(true));
        }

        /// <summary>
        /// Takes form.headers and form.data, so the form's own headers are sent along with the two
        /// added ones.
        /// </summary>
        public UWWW(string url, WWWForm form)
        {
            m_URL = url;
            m_Headers = form.headers;
            m_Headers.Add(defaultHeaderKey, defaultHeaderValue);
            m_Headers.Add("User-Agent", Config.userAgent);
            m_PostData = form.data;
            m_WWW = new WWW(m_URL, m_PostData, m_Headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(true));
        }

        /// <summary>
        /// Adds both headers to the dictionary passed in and keeps it. Dictionary.Add throws if the
        /// dictionary already holds either key, so the same dictionary cannot be passed twice.
        /// </summary>
        public UWWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            headers.Add(defaultHeaderKey, defaultHeaderValue);
            headers.Add("User-Agent", Config.userAgent);
            m_URL = url;
            m_PostData = postData;
            m_Headers = headers;
            m_WWW = new WWW(url, postData, headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(true));
        }

        public UWWW(string url, bool ignoreException)
        {
            m_URL = url;
            m_Headers = new Dictionary<string, string>();
            m_Headers.Add(defaultHeaderKey, defaultHeaderValue);
            m_Headers.Add("User-Agent", Config.userAgent);
            m_WWW = new WWW(m_URL, m_PostData, m_Headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(ignoreException));
        }

        public UWWW(string url, byte[] postData, bool ignoreException)
        {
            m_URL = url;
            m_Headers = new Dictionary<string, string>();
            m_Headers.Add(defaultHeaderKey, defaultHeaderValue);
            m_Headers.Add("User-Agent", Config.userAgent);
            m_PostData = postData;
            m_WWW = new WWW(m_URL, m_PostData, m_Headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(ignoreException));
        }

        public UWWW(string url, WWWForm form, bool ignoreException)
        {
            m_URL = url;
            m_Headers = form.headers;
            m_Headers.Add(defaultHeaderKey, defaultHeaderValue);
            m_Headers.Add("User-Agent", Config.userAgent);
            m_PostData = form.data;
            m_WWW = new WWW(m_URL, m_PostData, m_Headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(ignoreException));
        }

        public UWWW(string url, byte[] postData, Dictionary<string, string> headers, bool ignoreException)
        {
            headers.Add(defaultHeaderKey, defaultHeaderValue);
            headers.Add("User-Agent", Config.userAgent);
            m_URL = url;
            m_PostData = postData;
            m_Headers = headers;
            m_WWW = new WWW(url, postData, headers);

            m_CoroutineComplete = UCoroutine.Start(Internal_Load(ignoreException));
        }

        /// <summary>
        /// Name of the extra header added to every request; its value comes from
        /// defaultHeaderValue.
        /// </summary>
        public string defaultHeaderKey
        {
            get
            {
                return "mfygMark";
            }
        }

        /// <summary>
        /// Recomputed on every read, so each request gets the current time.
        /// </summary>
        public string defaultHeaderValue
        {
            get
            {
                return GetDefaultHeaderValue();
            }
        }

        /// <summary>
        /// Takes the current Unix time in milliseconds and sums the two-digit numbers that start at
        /// every third position, skipping one digit between them. It then adds the last two digits
        /// and returns "time,sum". For a short example mark "12345678", the loop reads "12" at 0
        /// and "45" at 3, then stops because 6 is not below 6; adding "78" gives 12+45+78 = 135, so
        /// the result is "12345678,135".
        /// </summary>
        string GetDefaultHeaderValue()
        {
            string mark = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
            int sum = 0;
            for (int i = 0, l = mark.Length; i < l - 2; i = i + 3)
            {
                int n = int.Parse(mark.Substring(i, 2));
                sum = sum + n;
            }
            sum = sum + int.Parse(mark.Substring(mark.Length - 2));
            return mark + "," + sum;
        }

        /// <summary>
        /// Returns the coroutine started by the constructor. Yielding on it waits for the whole
        /// retry and dialog sequence, not just the first attempt.
        /// </summary>
        public Coroutine WaitComplete()
        {
            return m_CoroutineComplete;
        }

        IEnumerator Internal_Load(bool ignoreException)
        {
            int errorCount = 0;

        Retry:
            while (!m_WWW.isDone)
            {
                // Stops waiting once a finished attempt reports an error, even if isDone has not
                // turned true yet.
                if (m_WWW.progress == 1 && !string.IsNullOrEmpty(m_WWW.error))
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            if (!string.IsNullOrEmpty(m_WWW.error))
            {
                m_Error = "WWW.error:" + m_WWW.error;
                UDebug.LogWarningFormat("WWW.error:{0}\n尝试第{1}次连接", m_WWW.error, errorCount + 1);
                errorCount = errorCount + 1;
                // For example, attempts one and two fail, and each waits 0.1 seconds and retries.
                // The third failure reaches this count, resets it to zero, and then opens the
                // dialog or ends the request.
                if (errorCount == maxErrorCount)
                {
                    errorCount = 0;
                    if (!ignoreException)
                    {
                        Manager.DisplayDialog("网络错误.", "重试", "跳过");
                        // Polls Manager.dialogState each frame. Wait keeps polling, and Cancel
                        // ends the request with m_Error still set. OK starts a new request with
                        // the counter at zero, so three more failures are needed before the dialog
                        // returns.
                        while (true)
                        {
                            switch (Manager.dialogState)
                            {
                                case DialogState.Wait:
                                    yield return new WaitForEndOfFrame();
                                    break;
                                case DialogState.Cancel:
                                    m_IsDone = true;
                                    yield break;
                                case DialogState.OK:
                                    m_WWW.Dispose();
                                    m_WWW = new WWW(m_URL, m_PostData, m_Headers);
                                    goto Retry;
                            }
                        }
                    }
                    else
                    {
                        m_IsDone = true;
                        yield break;
                    }
                }
                // Below the limit, waits briefly and rebuilds the request from the stored URL,
                // body and headers, because a finished WWW cannot be restarted.
                yield return new WaitForSeconds(errorWaitTime);
                m_WWW.Dispose();
                m_WWW = new WWW(m_URL, m_PostData, m_Headers);
                goto Retry;
            }
            // A retry that succeeded clears the error of the attempts before it.
            m_Error = string.Empty;
            // isDone turns true here, before the operFlag check, so it can already read true while
            // the server-error dialog below is open; only WaitComplete waits for that dialog.
            m_IsDone = true;

            // Only the first 11 bytes are decoded, so the check matches when operFlag appears
            // there, as in a response opening with {"operFlag", and it skips JSON whose first key
            // is different.
            if (Regex.IsMatch(Encoding.UTF8.GetString(m_WWW.bytes.Take(11).ToArray()), "operFlag"))
            {
                JsonData jd = JsonMapper.ToObject(m_WWW.text);
                string operFlag = JsonMapper.ToObject(m_WWW.text)["operFlag"].ToString();
                // On "1001" the error names the server's errorCode and the request URL. With
                // ignoreException set, the coroutine ends here with isDone true and that error
                // kept; otherwise OK on the dialog re-sends the request from the top.
                if (operFlag == "1001")
                {
                    m_Error = string.Format("服务器异常：[{0}]\n地址:{1}", jd["errorCode"].ToString(), url);
                    UDebug.LogError(m_Error);
                    errorCount = 0;
                    if (!ignoreException)
                    {
                        Manager.DisplayDialog("服务器繁忙.", "确定", string.Empty);
                        while (true)
                        {
                            switch (Manager.dialogState)
                            {
                                case DialogState.Wait:
                                    yield return new WaitForEndOfFrame();
                                    break;
                                case DialogState.Cancel:
                                    m_IsDone = true;
                                    yield break;
                                case DialogState.OK:
                                    m_WWW.Dispose();
                                    m_WWW = new WWW(m_URL, m_PostData, m_Headers);
                                    goto Retry;
                            }
                        }
                    }
                }
            }

            yield break;
        }


        /* Properties */
        public AssetBundle assetBundle
        {
            // The pass-through properties read the current m_WWW, which each retry replaces, so
            // read them after WaitComplete.
            get { return m_WWW.assetBundle; }
        }

        public AudioClip audioClip
        {
            get { return m_WWW.audioClip; }
        }

        public byte[] bytes
        {
            get { return m_WWW.bytes; }
        }

        public int bytesDownloaded
        {
            get { return m_WWW.bytesDownloaded; }
        }

        public string error
        {
            // Returns m_Error rather than the WWW's error, so a "1001" server response shows up
            // here even though the transfer succeeded.
            get { return m_Error; }
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_WWW.progress; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_WWW.responseHeaders; }
        }

        public int size
        {
            get { return m_WWW.size; }
        }

        public string text
        {
            get { return m_WWW.text; }
        }

        public Texture2D texture
        {
            get { return m_WWW.texture; }
        }

        public Texture2D textureNonReadable
        {
            get { return m_WWW.textureNonReadable; }
        }

        public ThreadPriority threadPriority
        {
            get { return m_WWW.threadPriority; }
            set { m_WWW.threadPriority = value; }
        }

        public float uploadProgress
        {
            get { return m_WWW.uploadProgress; }
        }

        public string url
        {
            get { return m_WWW.url; }
        }

        /* Methods */
        public void Dispose()
        {
            // Disposes the WWW of the latest attempt.
            m_WWW.Dispose();
        }

        [ExcludeFromDocs]
        public static string EscapeURL(string s)
        {
            return WWW.EscapeURL(s);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            return WWW.EscapeURL(s, e);
        }

        public AudioClip GetAudioClip(bool threeD)
        {
            return m_WWW.GetAudioClip(threeD);
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return m_WWW.GetAudioClip(threeD, stream);
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return m_WWW.GetAudioClip(threeD, stream, audioType);
        }

        public AudioClip GetAudioClipCompressed()
        {
            return m_WWW.GetAudioClipCompressed();
        }

        public AudioClip GetAudioClipCompressed(bool threeD)
        {
            return m_WWW.GetAudioClipCompressed(threeD);
        }

        public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType)
        {
            return m_WWW.GetAudioClipCompressed(threeD, audioType);
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            m_WWW.LoadImageIntoTexture(tex);
        }

        [ExcludeFromDocs]
        public static string UnEscapeURL(string s)
        {
            return WWW.UnEscapeURL(s);
        }

        public static string UnEscapeURL(string s, Encoding e)
        {
            return WWW.UnEscapeURL(s, e);
        }
    }
}
