/*
 * Registers the first Prefabs instance to wake as Manager.prefabs, the holder of the viewer prefab
 * that PictureViewer.Open instantiates; any other instance removes this component in its first
 * LateUpdate and logs a warning naming both objects.
 */
using UnityEngine;

namespace VELNELIA
{
    namespace VALDEZO
    {
		using Debug = UDebug;

        /// <summary>
        /// 预制组类
        /// </summary>
		[AddComponentMenu("")]
        public sealed class Prefabs : MonoBehaviour
        {
            [SerializeField]
			PictureViewer m_PictureViewer;

            /// <summary>
            /// 图片查看器预制
            /// </summary>
            public PictureViewer pictureViewer
            {
                get { return m_PictureViewer; }
            }

			void Awake()
			{
                if (Manager.prefabs == null)
                {
                    Manager.prefabs = this;
                }
            }

			void LateUpdate()
			{
				if(Manager.prefabs != this)
				{
					Destroy(this);
					Debug.LogWarning(string.Format("{0}.Prefabs be destroyed,because Prefabs has been added on {1}(GameObject).", name, Manager.prefabs.name));
				}
			}
        }
    }
}
