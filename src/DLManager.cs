/*
 * Runs one download at a time from a shared queue. Enqueue puts an item first or last, or finishes
 * it straight from the cache, and StartWorker starts the Work coroutine when none is running. Work
 * posts each item's form to Config.url + Config.downloadURL, copies progress every frame, writes a
 * good response to Cache and calls Finish with or without an error. Init, Cancel and UnloadAll
 * change the queue under a running worker: the generation counter makes an older worker stop at
 * its next check, and the queued flag drops items taken out of the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA
{
    namespace VALDEZO
    {
        /// <summary>
        /// 下载管理：按队列逐个从download.action下载，结果存入Cache
        /// </summary>
        public static class DLManager
        {
            #region 变量

            /// <summary>
            /// Items still waiting, in download order; the item being downloaded is removed from
            /// here and held in m_Current.
            /// </summary>
            static List<DLItem> m_List = new List<DLItem>();
            /// <summary>
            /// Every item enqueued since the last UnloadAll, so that UnloadAll can release them; an
            /// item is added only once.
            /// </summary>
            static List<DLItem> m_Items = new List<DLItem>();
            static DLItem m_Current;
            /// <summary>
            /// True while a Work coroutine of the current generation runs; StartWorker uses it to
            /// keep to one worker.
            /// </summary>
            static bool m_Running;
            // Bumped to retire a running worker.
            static int m_Generation;
            /// <summary>
            /// Sent as downloadType by DLAssetBundle; it is empty until Init.
            /// </summary>
            static string m_Version = string.Empty;

            #endregion

            #region 属性

            public static AssetBundleManifest assetBundleManifest { get; set; }

            internal static string version { get { return m_Version; } }

            #endregion

            #region 方法

            /// <summary>
            /// Sets the data version and restarts the worker, so a queue whose coroutine was
            /// destroyed runs again; the item being downloaded starts over.
            /// </summary>
            public static void Init(string version)
            {
                m_Version = version;
                // Retires any running worker at its next check; putting m_Current back at the
                // front makes the new worker repeat its download.
                m_Generation++;
                m_Running = false;
                if (m_Current != null)
                    m_List.Insert(0, m_Current);
                m_Current = null;
                StartWorker();
            }

            public static void Add(DLAssetBundle assetBundle)
            {
                Enqueue(assetBundle, assetBundle.priority);
            }

            public static void Add(DLTexture texture)
            {
                Enqueue(texture, false);
            }

            /// <summary>
            /// 优先下载（移到队列最前）
            /// </summary>
            public static void Priority(DLAssetBundle assetBundle)
            {
                Enqueue(assetBundle, true);
            }

            /// <summary>
            /// Stops the queue and unloads every item added so far.
            /// </summary>
            public static void UnloadAll()
            {
                // Incrementing the generation ends a running worker before the items are released,
                // so nothing is written or finished for them afterwards.
                m_Generation++;
                m_Running = false;
                m_Current = null;
                m_List.Clear();
                // DLAssetBundle overrides Release to unload and cancel, which resets its state;
                // other items that are not done are finished with a cancel error.
                m_Items.ForEach(i => i.Release());
                m_Items.Clear();
                assetBundleManifest = null;
            }

            internal static void Cancel(DLItem item)
            {
                // Clearing queued through Reset makes a running worker skip this item, or leave
                // its wait loop and drop the result.
                m_List.Remove(item);
                if (m_Current == item)
                    m_Current = null;
                item.Reset();
            }

            /// <summary>
            /// A valid cached copy finishes the item at once; any other is downloaded.
            /// </summary>
            static void Enqueue(DLItem item, bool first)
            {
                // Finished items, failed ones included, are not queued again until Cancel resets
                // them.
                if (item.isDone)
                    return;
                if (!item.queued)
                {
                    if (!m_Items.Contains(item))
                        m_Items.Add(item);
                    // A cached copy of the right size finishes the item without a download, so it
                    // never enters the list.
                    if (item.LoadCache())
                        return;
                    item.queued = true;
                }
                else if (!first || item == m_Current)
                    return;
                // An item already queued is only moved to the front, when priority is asked and it
                // is not the one downloading; example: with the list [A,B,C], Priority(C) gives
                // [C,A,B].
                m_List.Remove(item);
                if (first)
                    m_List.Insert(0, item);
                else
                    m_List.Add(item);
                StartWorker();
            }

            static void StartWorker()
            {
                // A running worker takes new items from the list itself, so only an idle queue
                // starts a coroutine.
                if (!m_Running && m_List.Count > 0)
                    UCoroutine.Start(Work(m_Generation));
            }

            static IEnumerator Work(int generation)
            {
                m_Running = true;
                // Each pass takes the head of the list; items whose queued flag was cleared by
                // Cancel are skipped.
                while (generation == m_Generation && m_List.Count > 0)
                {
                    DLItem item = m_List[0];
                    m_List.RemoveAt(0);
                    if (!item.queued)
                        continue;
                    m_Current = item;
                    WWWForm form = new WWWForm();
                    item.AddFields(form);
                    UWWW www = new UWWW(Config.url + Config.downloadURL, form);
                    UDebug.LogFormat("开始下载：{0}", item.name);
                    // Progress is copied each frame; the wait ends early if the item is cancelled
                    // or the generation changes.
                    while (!www.isDone && item.queued && generation == m_Generation)
                    {
                        item.progress = www.progress;
                        yield return new WaitForEndOfFrame();
                    }
                    // A retired worker leaves m_Current and the list to the code that bumped the
                    // generation.
                    if (generation != m_Generation)
                        yield break;
                    m_Current = null;
                    // Unloaded while downloading.
                    if (!item.queued)
                        continue;
                    // The response is cached only if it has no error and its length passes
                    // CheckSize; for DLTexture any length passes.
                    if (string.IsNullOrEmpty(www.error) && item.CheckSize(www.bytes.LongLength))
                    {
                        Cache.Write(item.cachePath, www.bytes);
                        // beCached is set before Finish, so a Load that sees isDone can read the
                        // file from Cache.
                        item.beCached = true;
                        item.Finish(null);
                        continue;
                    }
                    // A failed download ends the item with its error.
                    item.Finish(string.IsNullOrEmpty(www.error) ? "文件大小不符：" + item.name : www.error);
                    UDebug.LogError("下载出错：" + item.name + "\n" + item.error);
                }
                // Example: a worker started in generation 3 that ends after Init made it 4 leaves
                // m_Running alone, because the new worker has already set it.
                if (generation == m_Generation)
                    m_Running = false;
            }

            #endregion
        }

        /// <summary>
        /// 下载项：DLManager队列中的一个文件
        /// </summary>
        public abstract class DLItem
        {
            #region 属性

            public abstract string name { get; }
            public bool isDone { get; internal set; }
            public float progress { get; internal set; }
            public string error { get; internal set; }
            /// <summary>
            /// 文件已在缓存中
            /// </summary>
            public bool beCached { get; internal set; }

            /// <summary>
            /// Set by Enqueue while the item waits or downloads and cleared by Finish and Reset;
            /// the worker reads it to notice cancellation.
            /// </summary>
            internal bool queued { get; set; }
            internal abstract string cachePath { get; }

            #endregion

            #region 方法

            /// <summary>
            /// download.action的表单字段
            /// </summary>
            internal abstract void AddFields(WWWForm form);

            /// <summary>
            /// The default accepts any length; DLAssetBundle compares the length with the server's
            /// recorded size.
            /// </summary>
            internal virtual bool CheckSize(long length)
            {
                return true;
            }

            /// <summary>
            /// Finishes the item from a cached copy of the right size; a wrong one is deleted.
            /// </summary>
            internal bool LoadCache()
            {
                long length;
                if (!Cache.Exists(cachePath, out length))
                    return false;
                if (!CheckSize(length))
                {
                    // A cache file of the wrong size is deleted, so the download that follows
                    // replaces it.
                    Cache.Delete(cachePath);
                    return false;
                }
                beCached = true;
                Finish(null);
                return true;
            }

            /// <summary>
            /// Sets error before isDone, so a coroutine polling isDone sees the final error; a null
            /// error means success.
            /// </summary>
            internal void Finish(string error)
            {
                this.error = error;
                progress = 1;
                queued = false;
                isDone = true;
            }

            /// <summary>
            /// Returns the item to its initial state, so Enqueue treats it as new.
            /// </summary>
            internal void Reset()
            {
                error = null;
                progress = 0;
                queued = false;
                beCached = false;
                isDone = false;
            }

            /// <summary>
            /// Called by DLManager.UnloadAll: a pending item fails.
            /// </summary>
            internal virtual void Release()
            {
                if (!isDone)
                    Finish("下载已取消：" + name);
            }

            #endregion
        }
    }
}
