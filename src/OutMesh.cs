/*
 * Component for the outdoor scenery: one bundle handle, a load entry for the surrounding mesh and
 * one per building. Load loads the bundle, then gives each entry a callback that instantiates the
 * loaded prefab under a parent and copies the prefab's local position, rotation and scale. It
 * loads the entries one after another, unloads the bundle with false and static-batches this
 * hierarchy. Unload clears lightmaps, releases the entries and frees unused assets, after which
 * isDone is false again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VELNELIA
{
    namespace VALDEZO
    {
		using AssetBundle = DLAssetBundle;
		using Debug = UDebug;

        /// <summary>
        /// 户外Mesh类
        /// </summary>
		[AddComponentMenu("")]
        public sealed class OutMesh : MonoBehaviour, IAssetBundle
        {
            /// <summary>
            /// Building load entries, loaded in list order after the surrounding mesh.
            /// </summary>
            [SerializeField]
			List<GameObjectBundleData> m_BuildInfos = new List<GameObjectBundleData>();

            [SerializeField]
            GameObject m_OtherMesh;
			[SerializeField]
            GameObjectBundleData m_OtherMeshInfo = new GameObjectBundleData();
			/// <summary>
			/// NetDataManager queues this handle with DLManager and waits for it before
			/// Manager.main.Load runs.
			/// </summary>
			[SerializeField]
			AssetBundle m_AssetBundle = new AssetBundle(Config.outMeshName, true);
            [SerializeField]
            private UDictionaryBuild m_Build = new UDictionaryBuild();
            /// <summary>
            /// Set true only at the end of Load and reset by Unload.
            /// </summary>
            bool m_IsDone = false;

			public AssetBundle assetBundle 
			{ 
				get{
					return m_AssetBundle;
				} 
			}

			public bool isDone
			{ 
				get
				{ 
					return m_IsDone; 
				}
			}
            
            public UDictionary<string, Build> build
            {
                get { return m_Build; }
            }

            public GameObject otherMesh
            {
                get { return m_OtherMesh; }
            }

            /// <summary>
            /// 加载户外数据
            /// </summary>
            public IEnumerator Load()
            {
				yield return UCoroutine.Start(assetBundle.Load());
				yield return new WaitForEndOfFrame();
				// The local values are copied after reparenting, so the clone sits relative to its
				// new parent as the prefab did in its own space.
				m_OtherMeshInfo.assetEvent = (GameObject go) => {
					GameObject newObj = Instantiate(go);
                    Transform newObjTran = newObj.transform;
                    Transform goTran = go.transform;
					newObj.transform.parent = m_OtherMesh.transform;
                    newObjTran.localPosition = goTran.localPosition;
                    newObjTran.localEulerAngles = goTran.localEulerAngles;
                    newObjTran.localScale = goTran.localScale;
					return newObj;
                };
                yield return UCoroutine.Start(m_OtherMeshInfo.Load(assetBundle));
                yield return new WaitForEndOfFrame();
                for (int i = 0, count = m_BuildInfos.Count; i < count; ++i)
                {
					GameObjectBundleData buildInfo = m_BuildInfos[i];
					buildInfo.assetEvent = (GameObject go) => {
                        GameObject newBuild = Instantiate(go);
                        Transform newBuildTran = newBuild.transform;
                        Transform goTran = go.transform;
                        newBuild.transform.parent = m_Build[i].value.mesh.transform;
                        newBuildTran.localPosition = goTran.localPosition;
                        newBuildTran.localEulerAngles = goTran.localEulerAngles;
                        newBuildTran.localScale = goTran.localScale;
                        return newBuild;
                    };
                    yield return UCoroutine.Start(buildInfo.Load(assetBundle));
                }

                // Unloaded with false only after every entry has loaded.
                assetBundle.Unload(false);
                m_IsDone = true;
                // Batching runs last, so the clones made above are included under this object.
                StaticBatchingUtility.Combine(gameObject);
            }

            /// <summary>
            /// 卸载缓存数据
            /// </summary>
            public IEnumerator Unload()
            {
                // Lightmaps are cleared and the entries released before UnloadUnusedAssets runs.
                LightmapSettings.lightmaps = new LightmapData[0];
                m_OtherMeshInfo.Unload();
                m_BuildInfos.ForEach(bi =>
                {
                    bi.Unload();
                });
                yield return Resources.UnloadUnusedAssets();
                m_IsDone = false;
            }

            /// <summary>
            /// Moves the other mesh and every build's object under this component, so the batching
            /// in Load covers them as children.
            /// </summary>
            void Awake()
            {
                m_OtherMesh.transform.SetParent(transform);
                m_Build.values.ToList().ForEach(v => {
                    v.gameObject.transform.SetParent(transform);
                });
            }
        }
    }
}
