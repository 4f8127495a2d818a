/*
 * Keeps a building's mesh object and its UControlsSet as inspector-set fields with read-write
 * properties, and on Awake during play moves the mesh under this object's transform.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 在此脚本中预设了建筑模型和UControls脚本
    /// </summary>
    [AddComponentMenu("")]
    public sealed class Build : MonoBehaviour
    {
        #region Properties

        [SerializeField]
        GameObject m_Mesh;
        [SerializeField]
        UControlsSet m_View;
        #endregion

        #region Functions

        void Awake()
        {
            // Runs only in play mode, and then needs the mesh field assigned.
            if (Application.isPlaying)
                mesh.transform.parent = transform;
        }

        public UControlsSet view
        {
            get { return m_View; }
            set { m_View = value; }
        }

        public GameObject mesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
        #endregion
    }
}
