/*
 * Gives a MeshRenderer a slot in the global LightmapSettings.lightmaps array for its far and near
 * textures, letting components with the same textures share one slot. A static dictionary counts
 * the enabled components per slot. OnEnable pads the array, picks a matching or empty slot, writes
 * the array back and points the renderer at that index. OnDisable lowers the count and empties the
 * slot when it reaches zero. SetLightmapData swaps textures by releasing the slot and taking one
 * again while enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace VELNELIA.VALDEZO
{
    [AddComponentMenu("My Flying/Lightmap")]
    [RequireComponent(typeof(MeshRenderer))]
    public class Lightmap : MonoBehaviour
    {
        [SerializeField]
        private Texture2D m_Far;
        [SerializeField]
        private Texture2D m_Near;
        /// <summary>
        /// Slot held by this component, -1 when none; it is also the key into the shared counter.
        /// </summary>
        [SerializeField]
        private int m_Index = -1;
        /// <summary>
        /// Unity reads x and y as scale and z and w as offset, so this default covers the whole
        /// lightmap unscaled.
        /// </summary>
        [SerializeField]
        private Vector4 m_ScaleOffset = new Vector4(1f, 1f, 0f, 0f);

        public Texture2D far
        {
            get
            {
                return m_Far;
            }
            set
            {
                m_Far = value;
            }
        }

        public Texture2D near
        {
            get
            {
                return m_Near;
            }
            set
            {
                m_Near = value;
            }
        }

        public Vector4 scaleOffset
        {
            get
            {
                return m_ScaleOffset;
            }
            set
            {
                m_ScaleOffset = value;
            }
        }

        public bool isValid
        {
            get
            {
                // With both textures null, OnEnable and OnDisable return at once and no slot is
                // taken or released.
                return m_Far != null || m_Near != null;
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance: slot index mapped to the number of enabled
        /// components using it.
        /// </summary>
        static Dictionary<int, int> m_Dic = new Dictionary<int, int>();

        void OnEnable()
        {
            if (!isValid)
            {
                return;
            }

            List<LightmapData> datas = LightmapSettings.lightmaps.ToList();
            int count = datas.Count;
            // Padding the list to 254 entries makes every index the search reads exist; the added
            // empty entries count as free slots.
            int max = 254;

            if (count < max)
            {
                for (; count < max; count++)
                {
                    datas.Add(new LightmapData());
                }
            }

            // Takes the first slot, in index order, that holds this far texture, holds this near
            // texture, or is empty. For example, if slots 0 and 1 hold other textures and slot 2
            // is empty, count ends at 2 and the textures go there.
            for (count = 0; count < max; count++)
            {
                LightmapData data = datas[count];

                // The non-null guards keep a null texture here from matching an empty field in a
                // slot.
                if (data.lightmapFar != null && far == data.lightmapFar)
                {
                    break;
                }
                else if (data.lightmapNear != null && near == data.lightmapNear)
                {
                    break;
                }
                else if (data.lightmapFar == null && data.lightmapNear == null)
                {
                    // LightmapData is a class, so filling the element also fills the list entry
                    // written back below.
                    data.lightmapFar = far;
                    data.lightmapNear = near;
                    break;
                }
            }

            LightmapSettings.lightmaps = datas.ToArray();

            // Count reaches 254 only when no slot matched or was free; the renderer then still
            // gets index 254.
            if (count >= max)
            {
                UDebug.LogError("LightmapSettings.lightmaps.Length == 254");
            }

            MeshRenderer renderer = GetComponent<MeshRenderer>();
            renderer.lightmapIndex = count;
            renderer.lightmapScaleOffset = scaleOffset;

            // m_Index follows the slot taken on each enable, so the counter key is the slot in use.
            m_Index = count;

            if (m_Dic.ContainsKey(m_Index))
            {
                m_Dic[m_Index]++;
            }
            else
            {
                m_Dic.Add(m_Index, 1);
            }
        }

        void OnDisable()
        {
            if (!isValid)
            {
                return;
            }

            try
            {
                // The counter is keyed by m_Index, the slot the renderer's lightmapIndex holds.
                if (m_Dic.ContainsKey(m_Index))
                {
                    m_Dic[m_Index]--;

                    // Zero means no enabled component uses the slot any more. For example, two
                    // components sharing slot 3 drop the count to 1 and then 0, and only the
                    // second disable replaces the slot with an empty LightmapData that OnEnable
                    // treats as free.
                    if (m_Dic[m_Index] == 0)
                    {
                        List<LightmapData> datas = LightmapSettings.lightmaps.ToList();
                        MeshRenderer renderer = GetComponent<MeshRenderer>();
                        datas[renderer.lightmapIndex] = new LightmapData();
                        LightmapSettings.lightmaps = datas.ToArray();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 设置光照贴图数据
        /// </summary>
        /// <param name="scaleOffset"></param>
        /// <param name="data"></param>
        public void SetLightmapData(Vector4 scaleOffset, LightmapData data)
        {
            // An enabled component gives up its old slot first and takes the new one at once; a
            // disabled one takes it on its next enable.
            bool active = enabled && gameObject.activeInHierarchy;
            if (active) OnDisable();
            this.m_ScaleOffset = scaleOffset;
            this.m_Far = data.lightmapFar;
            this.m_Near = data.lightmapNear;
            // No slot is held until OnEnable takes one for the new textures.
            this.m_Index = -1;
            if (active) OnEnable();
        }

        /// <summary>
        /// 设置光照贴图数据
        /// </summary>
        /// <param name="scaleOffset"></param>
        /// <param name="far"></param>
        /// <param name="near"></param>
        public void SetLightmapData(Vector4 scaleOffset, Texture2D far, Texture2D near)
        {
            // OnDisable must run before m_Index is reset, because it lowers the counter under the
            // old index.
            bool active = enabled && gameObject.activeInHierarchy;
            if (active) OnDisable();
            this.m_Far = far;
            this.m_Near = near;
            this.m_ScaleOffset = scaleOffset;
            this.m_Index = -1;
            if (active) OnEnable();
        }
    }
}
