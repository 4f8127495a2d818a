/*
 * Instantiates a configured list of prefabs from a loaded DLAssetBundle and keeps the instances,
 * so the next Load or Unload can destroy them. Load runs as a coroutine, loading each named prefab
 * asynchronously in list order. When assetEvent is set, each prefab is passed to it so the caller
 * can create and place the copy itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA
{
    namespace VALDEZO
    {
        /// <summary>
        /// AssetBundle中需要实例化的预制列表
        /// </summary>
        [Serializable]
        public sealed class GameObjectBundleData
        {
            #region 变量

            // 预制在AssetBundle中的名称
            [SerializeField]
            List<string> m_AssetNames = new List<string>();

            /// <summary>
            /// Holds only what Load created; it is not serialized.
            /// </summary>
            List<GameObject> m_Instances = new List<GameObject>();

            #endregion

            #region 属性

            /// <summary>
            /// 由预制生成实例，为null时直接Instantiate
            /// </summary>
            public Func<GameObject, GameObject> assetEvent { get; set; }

            #endregion

            #region 方法

            /// <summary>
            /// 实例化assetBundle中的各个预制，先销毁上次生成的实例
            /// </summary>
            public IEnumerator Load(DLAssetBundle assetBundle)
            {
                // Earlier instances are destroyed first, even when this load then stops because
                // the bundle is not loaded.
                Unload();
                if (assetBundle.assetBundle == null)
                {
                    UDebug.LogError("AssetBundle未加载：" + assetBundle.name);
                    yield break;
                }
                for (int i = 0; i < m_AssetNames.Count; i++)
                {
                    AssetBundleRequest request = assetBundle.assetBundle.LoadAssetAsync<GameObject>(m_AssetNames[i]);
                    yield return request;
                    GameObject go = request.asset as GameObject;
                    // A missing name, or an asset of another type, is logged and skipped; the
                    // remaining prefabs still load.
                    if (go == null)
                    {
                        UDebug.LogWarningFormat("{0}中没有预制{1}", assetBundle.name, m_AssetNames[i]);
                        continue;
                    }
                    m_Instances.Add(assetEvent != null ? assetEvent(go) : UnityEngine.Object.Instantiate(go));
                }
            }

            /// <summary>
            /// 销毁生成的实例
            /// </summary>
            public void Unload()
            {
                m_Instances.ForEach(go =>
                {
                    // Instances already destroyed elsewhere compare equal to null in Unity and are
                    // skipped.
                    if (go != null)
                        UnityEngine.Object.Destroy(go);
                });
                m_Instances.Clear();
            }

            #endregion
        }
    }
}
