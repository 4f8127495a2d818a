/*
 * Describes one downloadable AssetBundle as a DLItem. It supplies the form fields and cache path
 * that DLManager's worker uses, and checks a downloaded or cached length against
 * NetDataManager.fileInfo. Once the queue marks it done, it reads the cached bytes into an
 * AssetBundle. Load must run as a coroutine: it queues the item, waits, then loads once.
 * Unload(bool) drops only the loaded bundle, while Unload() also cancels the item and resets its
 * download state so Load can start over.
 */
using System;
using System.Collections;
using UnityEngine;

namespace VELNELIA
{
    namespace VALDEZO
    {
        /// <summary>
        /// 可下载的AssetBundle，缓存于Cache的AssetBundles目录
        /// </summary>
        [Serializable]
        public class DLAssetBundle : DLItem
        {
            #region 变量

            /// <summary>
            /// Serialized, so the bundle's file name can be set in the inspector; it is both the
            /// cache file name and the fileName form field.
            /// </summary>
            [SerializeField]
            string m_Name = string.Empty;

            // 加入下载队列时排在最前
            [SerializeField]
            bool m_Priority;

            /// <summary>
            /// Set only by Load and cleared by Unload; it is not serialized.
            /// </summary>
            AssetBundle m_AssetBundle;

            #endregion

            #region 构造

            public DLAssetBundle(string name) : this(name, false)
            {
            }

            public DLAssetBundle(string name, bool priority)
            {
                m_Name = name;
                m_Priority = priority;
            }

            #endregion

            #region 属性

            public override string name { get { return m_Name; } }

            public bool priority { get { return m_Priority; } }

            /// <summary>
            /// Load完成后可用，Unload后为null
            /// </summary>
            public AssetBundle assetBundle { get { return m_AssetBundle; } }

            /// <summary>
            /// Example: with the name "room1" the path is Config.assetBundleFolder + "/room1".
            /// </summary>
            internal override string cachePath { get { return Config.assetBundleFolder + "/" + m_Name; } }

            #endregion

            #region 方法

            internal override void AddFields(WWWForm form)
            {
                // Bundles are requested under the project ID and the data version set by
                // DLManager.Init, unlike DLTexture, which sends its own id and type.
                form.AddField("downloadId", Manager.projectID);
                form.AddField("downloadType", DLManager.version);
                form.AddField("mediaType", (int)DLMediaType.AssetBundle);
                form.AddField("fileName", m_Name);
            }

            /// <summary>
            /// 与NetDataManager.fileInfo中记录的大小比较，没有记录时视为正确
            /// </summary>
            internal override bool CheckSize(long length)
            {
                string size;
                if (NetDataManager.fileInfo == null || !NetDataManager.fileInfo.TryGetValue(m_Name, out size))
                    return true;
                // The recorded size is a string, so the length is compared as its decimal text:
                // 1024 matches only "1024".
                return size == length.ToString();
            }

            /// <summary>
            /// 等待下载完成后从缓存加载AssetBundle，失败时设置error
            /// </summary>
            public IEnumerator Load()
            {
                DLManager.Add(this);
                while (!isDone)
                    yield return new WaitForEndOfFrame();
                // A failed download, or a bundle already loaded by an earlier Load, ends here so
                // the bundle is not loaded twice.
                if (!string.IsNullOrEmpty(error) || m_AssetBundle != null)
                    yield break;
                byte[] bytes;
                if (Cache.TryRead(cachePath, out bytes))
                {
                    // A failed read or load leaves assetBundle null without setting error, so
                    // callers check assetBundle itself.
                    try { m_AssetBundle = AssetBundle.LoadFromMemory(bytes); }
                    catch (Exception e) { UDebug.LogException(e); }
                }
            }

            /// <summary>
            /// 卸载已加载的AssetBundle，下载状态保留
            /// </summary>
            public void Unload(bool unloadAllLoadedObjects)
            {
                if (m_AssetBundle != null)
                    m_AssetBundle.Unload(unloadAllLoadedObjects);
                m_AssetBundle = null;
            }

            /// <summary>
            /// 卸载并移出下载队列，之后可重新Add
            /// </summary>
            public void Unload()
            {
                Unload(false);
                // Cancel resets isDone, so a later Load queues the item again and either re-reads
                // the cache or downloads it.
                DLManager.Cancel(this);
            }

            internal override void Release()
            {
                Unload();
            }

            #endregion
        }

        /// <summary>
        /// 清单AssetBundle（Android），其中的AssetBundleManifest由NetDataManager读取
        /// </summary>
        public sealed class DLAssetBundleManifest : DLAssetBundle
        {
            public DLAssetBundleManifest(string name, bool priority) : base(name, priority)
            {
            }
        }
    }
}
