/*
 * Describes a downloadable image as a DLItem, identified by an id, a type and a file name that
 * AddFields sends to the download service. Load runs as a coroutine: it queues the item with
 * DLManager, waits for isDone, then decodes the cached bytes into a Texture2D, setting error when
 * decoding fails. Unlike DLAssetBundle it keeps the default CheckSize, so any downloaded length is
 * accepted.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA
{
    namespace VALDEZO
    {
        /// <summary>
        /// 可下载图片的信息（即download.action的表单字段）
        /// </summary>
        public interface IDLTexture
        {
            string id { get; }
            DLTextureType type { get; }
            DLMediaType mediaType { get; }
            string name { get; }
        }

        /// <summary>
        /// 可下载图片，缓存于Cache的Image目录（与PictureViewer相同）
        /// </summary>
        public sealed class DLTexture : DLItem, IDLTexture
        {
            #region 变量

            string m_ID;
            DLTextureType m_Type;
            string m_Name;
            Texture2D m_Texture;

            #endregion

            #region 构造

            /// <summary>
            /// fileName is both the cache file name and the fileName form field.
            /// </summary>
            public DLTexture(string id, DLTextureType type, string fileName)
            {
                m_ID = id;
                m_Type = type;
                m_Name = fileName;
            }

            #endregion

            #region 属性

            public string id { get { return m_ID; } }

            public DLTextureType type { get { return m_Type; } }

            public DLMediaType mediaType { get { return DLMediaType.Image; } }

            public override string name { get { return m_Name; } }

            /// <summary>
            /// Load完成后的纹理，失败时为null
            /// </summary>
            public Texture2D texture { get { return m_Texture; } }

            internal override string cachePath { get { return Config.imageFolder + "/" + m_Name; } }

            #endregion

            #region 方法

            internal override void AddFields(WWWForm form)
            {
                form.AddField("downloadId", m_ID);
                // The enum's numeric value is sent: LocationMap as 0, Plan as 1, Avatar as 2.
                form.AddField("downloadType", (int)m_Type);
                form.AddField("mediaType", (int)mediaType);
                form.AddField("fileName", m_Name);
            }

            /// <summary>
            /// 等待下载完成后从缓存读取纹理
            /// </summary>
            public IEnumerator Load()
            {
                DLManager.Add(this);
                while (!isDone)
                    yield return new WaitForEndOfFrame();
                // A failed download leaves texture null and keeps the download's error.
                if (!string.IsNullOrEmpty(error))
                    yield break;
                // LoadImage replaces the 2x2 size with the decoded image's size.
                Texture2D tex = new Texture2D(2, 2);
                if (tex.LoadImage(Cache.Read(cachePath)))
                    m_Texture = tex;
                else
                {
                    error = "图片格式错误：" + m_Name;
                    UDebug.LogError(error);
                }
            }

            #endregion
        }
    }
}
