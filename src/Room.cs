/*
 * Builds and controls one room object. Awake moves values out of renamed serialized fields, hides
 * the room, places its views, box, wall and controls under its own transform, points the views and
 * triggers at the shared controls, and then waits for Manager.loadDoneEvent to set up the camera
 * in Init. Load must finish as a coroutine before isDone turns true; it loads the asset bundle and
 * then places light, size and other meshes under their parent objects. The Show methods switch
 * between the preset views. While the size view is shown, a polling coroutine shows or hides the
 * dimension labels by viewing angle.
 */
using VELNELIA;
using VELNELIA.VALDEZO.Internal;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using System.Linq;

namespace VELNELIA.VALDEZO
{
    [AddComponentMenu("")]
    public sealed class Room : MonoBehaviour, IAssetBundle
    {
        /// <summary>
        /// Legacy field: ChangeOldAsset copies it into m_Ctrls when m_Ctrls is empty, then sets it
        /// to null.
        /// </summary>
        [SerializeField] private UControls m_OverLookCtrls = null;
        [SerializeField, FormerlySerializedAs("m_OverLookCtrls")] private UControls m_Ctrls = null;
        /// <summary>
        /// Only used by ChangeOldAsset, which deactivates this object when it is assigned.
        /// </summary>
        [SerializeField] private UControls m_WalkCtrls = null;

        [SerializeField] private UControlsSet m_TypeView = null;
        [SerializeField] private UControlsSet m_WalkView = null;
        [SerializeField] private UControlsSet m_OverLookView = null;
        [SerializeField] private UControlsSet m_WallView = null;
        [SerializeField] private UControlsSet m_SizeView = null;

        [SerializeField] private GameObject m_SizeObject = null;//已过时
        /// <summary>
        /// Parent for the size meshes that Load instantiates from m_SizeObjectInfo. Awake also
        /// hides it when it is assigned.
        /// </summary>
        [SerializeField, FormerlySerializedAs("m_SizeObject")] private GameObject m_Size = null;
        [SerializeField] GameObjectBundleData m_SizeObjectInfo = new GameObjectBundleData();

        [SerializeField] private UControlsSet[] m_Triggers = null;

        [SerializeField] private GameObject m_Box = null;

        [SerializeField] private GameObject m_Wall = null;

        [SerializeField] private GameObject m_OtherMesh = null;//已过时
        [SerializeField, FormerlySerializedAs("m_OtherMesh")] private GameObject m_Mesh = null;
        [SerializeField] private GameObject m_LightMesh = null;
        [SerializeField] GameObjectBundleData m_LightMeshInfo = new GameObjectBundleData();
        [SerializeField] GameObjectBundleData m_OtherMeshInfo = new GameObjectBundleData();

        [SerializeField] DLAssetBundle m_AssetBundle = new DLAssetBundle(string.Empty);

        [SerializeField] private UDictionaryGameObject m_TypeBox = new UDictionaryGameObject();

        /// <summary>
        /// Set true only at the end of Load and false only at the end of Unload, so callers can
        /// poll it while Load is still running.
        /// </summary>
        private bool m_IsDone = false;

        public UControls controls { get { return m_Ctrls; } }

        public DLAssetBundle assetBundle { get { return m_AssetBundle; } }

        public UControlsSet[] triggers { get { return m_Triggers; } }

        [System.Obsolete("Room.typeBox 已经迁到 RoomGroup.typeBox")]
        public UDictionary<string, GameObject> typeBox { get { return m_TypeBox; } set { m_TypeBox = value as UDictionaryGameObject; } }

        public bool isDone { get { return m_IsDone; } }

        [System.Obsolete("Room.typeView 已经迁到 RoomGroup.typeView")]
        public UControlsSet typeView { get { return m_TypeView; } }

        public UControlsSet walkView { get { return m_WalkView; } }
        public UControlsSet sizeView { get { return m_SizeView; } }
        public GameObject sizeObject { get { return m_Size; } }
        public UControlsSet overLookView { get { return m_OverLookView; } }
        public UControlsSet wallView { get { return m_WallView; } }
        public GameObject box { get { return m_Box; } }
        public GameObject wall { get { return m_Wall; } }
        public GameObject mesh { get { return m_Mesh; } }

        /// <summary>
        /// Filled in Awake with every Label3D under the room, including inactive ones, and switched
        /// on or off by SizeUpdate.
        /// </summary>
        private List<GameObject> m_SizeLabelGOList = new List<GameObject>();

        /// <summary>
        /// Each value selects one Settings culling mask in SetCameraLayer.
        /// </summary>
        public enum CameraLayer
        {
            OverLook,
            Walk_In,
            Walk_Out,
            Walk_InOut,


        }
        /// <summary>
        /// Replaces the whole culling mask of the controls' camera. Any value without its own case
        /// falls back to the overlook mask.
        /// </summary>
        public void SetCameraLayer(CameraLayer layer)
        {
            var cam = m_Ctrls.dirCamera;
            switch (layer)
            {
                case CameraLayer.OverLook:
                    cam.cullingMask = (int)Manager.settings.roomOverlookCameraLayer;
                    break;
                case CameraLayer.Walk_In:
                    cam.cullingMask = (int)Manager.settings.roomWalkCameraLayerIn;
                    break;
                case CameraLayer.Walk_Out:
                    cam.cullingMask = (int)Manager.settings.roomWalkCameraLayerOut;
                    break;
                case CameraLayer.Walk_InOut:
                    cam.cullingMask = (int)Manager.settings.roomWalkCameraLayerInOut;
                    break;
                default:
                    cam.cullingMask = (int)Manager.settings.roomOverlookCameraLayer;
                    break;
            }
        }

        /// <summary>
        /// Showing plays the size view and starts the label polling. Hiding plays the overlook view
        /// and stops the polling.
        /// </summary>
        public void ShowSize(bool state)
        {
            if (state)
            {
                sizeView.Play();
                // A polling coroutine still running from an earlier show is stopped first.
                UCoroutine.Stop(m_SizeCor);
                m_SizeCor = UCoroutine.Start(SizeUpdate());
            }
            else
            {
                overLookView.Play();
                UCoroutine.Stop(m_SizeCor);
            }
            // The size meshes follow the same flag, so the labels are only visible while the size
            // view is up.
            sizeObject.SetActive(state);
        }

        public void ShowWall(bool state)
        {
            if (state)
                wallView.Play();
            else
                overLookView.Play();
            wall.SetActive(state);
        }

        public void ShowWalk(bool state)
        {
            if (state)
                walkView.Play();
            else
                overLookView.Play();
        }

        /// <summary>
        /// Runs as a coroutine, and each step waits for the one before it. The bundle loads first
        /// because all three mesh sets load from it. Each set is loaded only when its parent object
        /// is assigned.
        /// </summary>
        public IEnumerator Load()
        {
            yield return UCoroutine.Start(assetBundle.Load());
            if (m_LightMesh != null)
            {
                m_LightMeshInfo.assetEvent =
                    (go) =>
                    {
                        // Each loaded asset is cloned and the clone is placed under m_LightMesh
                        // with the asset's own local position, rotation and scale.
                        var obj = Instantiate(go);
                        var fTs = obj.transform;
                        var t = go.transform;
                        // The parent is set before the local values are copied. Setting the parent
                        // keeps the world pose, and the local values written after it then place
                        // the clone relative to the room part in the same way the asset was
                        // authored.
                        obj.transform.parent = m_LightMesh.transform;
                        fTs.localPosition = t.localPosition;
                        fTs.localEulerAngles = t.localEulerAngles;
                        fTs.localScale = t.localScale;
                        return obj;
                    };
                yield return UCoroutine.Start(m_LightMeshInfo.Load(assetBundle));
            }
            if (m_Size != null)
            {
                m_SizeObjectInfo.assetEvent =
                    (go) =>
                    {
                        // Same placement as the light mesh clones, but under m_Size.
                        var obj = Instantiate(go);
                        var fTs = obj.transform;
                        var t = go.transform;
                        obj.transform.parent = m_Size.transform;
                        fTs.localPosition = t.localPosition;
                        fTs.localEulerAngles = t.localEulerAngles;
                        fTs.localScale = t.localScale;
                        return obj;
                    };
                yield return UCoroutine.Start(m_SizeObjectInfo.Load(assetBundle));
            }
            if (m_Mesh != null)
            {
                m_OtherMeshInfo.assetEvent =
                    (go) =>
                    {
                        // Same placement again, under m_Mesh.
                        var obj = Instantiate(go);
                        var fTs = obj.transform;
                        var t = go.transform;
                        obj.transform.parent = m_Mesh.transform;
                        fTs.localPosition = t.localPosition;
                        fTs.localEulerAngles = t.localEulerAngles;
                        fTs.localScale = t.localScale;
                        return obj;
                    };
                yield return UCoroutine.Start(m_OtherMeshInfo.Load(assetBundle));
            }

            // Waits one frame end after all instances exist. Only after that is the bundle
            // unloaded with false and isDone raised.
            yield return new WaitForEndOfFrame();
            this.assetBundle.Unload(false);
            m_IsDone = true;
        }

        /// <summary>
        /// Unloads the three mesh sets in the reverse role of Load, lets Unity free assets that
        /// nothing uses any more, and only then clears isDone.
        /// </summary>
        public IEnumerator Unload()
        {
            m_LightMeshInfo.Unload();
            m_SizeObjectInfo.Unload();
            m_OtherMeshInfo.Unload();
            yield return Resources.UnloadUnusedAssets();
            m_IsDone = false;
        }

        /// <summary>
        /// Moves each legacy field into its newer field when the newer one is empty. The legacy
        /// field is cleared either way, so a value already in the newer field is never overwritten.
        /// </summary>
        private void ChangeOldAsset()
        {
            if (null != m_WalkCtrls)
            {
                m_WalkCtrls.gameObject.SetActive(false);
            }
            if (null != m_OverLookCtrls)
            {
                if (null == m_Ctrls)
                {
                    m_Ctrls = m_OverLookCtrls;
                }
                m_OverLookCtrls = null;
            }
            if (null != m_SizeObject)
            {
                if (null == m_Size)
                {
                    m_Size = m_SizeObject;
                }
                m_SizeObject = null;
            }
            if (null != m_OtherMesh)
            {
                if (null == m_Mesh)
                {
                    m_Mesh = m_OtherMesh;
                }
                m_OtherMesh = null;
            }
        }

        /// <summary>
        /// ChangeOldAsset runs first, so everything after it reads the migrated m_Ctrls and m_Size.
        /// </summary>
        private void Awake()
        {
            ChangeOldAsset();
            // The room starts hidden. Callers activate it after loading.
            gameObject.SetActive(false);
            if (null != m_Size)
            {
                m_Size.SetActive(false);
                // The search covers the whole room, not just m_Size. Passing true includes
                // inactive children, which matters because m_Size was just deactivated.
                m_SizeLabelGOList = GetComponentsInChildren<Label3D>(true).Select((Label3D l) => l.gameObject).ToList();
            }
            if (null != sizeView)
            {
                sizeView.transform.SetParent(transform);
            }
            box.SetActive(false);
            box.transform.SetParent(transform);
            wall.SetActive(false);
            wall.transform.SetParent(transform);
            wallView.transform.SetParent(transform);
            // Binding the views to m_Ctrls with isLocal set makes each view act on this room's own
            // controls.
            wallView.target = m_Ctrls;
            wallView.isLocal = true;
            controls.transform.SetParent(transform);
            controls.speedDis = 0.1f;
            controls.speedTgt = 0.1f;
            if (null != m_LightMesh)
            {
                m_LightMesh.transform.SetParent(transform);
            }
            overLookView.transform.SetParent(transform);
            overLookView.target = m_Ctrls;
            overLookView.isLocal = true;
            // Every trigger is pointed at the same controls as the views.
            m_Triggers.ToList().ForEach(
                (t) =>
                {
                    t.target = m_Ctrls;
                }
            );
            walkView.transform.SetParent(transform);
            walkView.target = m_Ctrls;
            walkView.isLocal = true;

            m_TypeBox.ToList().ForEach(
                (kvp) =>
                {
                    kvp.value.SetActive(false);
                }
            );

            // Camera setup is deferred until the manager reports that loading is done, because
            // Init reads Manager.settings.
            Manager.loadDoneEvent += Init;
        }

        /// <summary>
        /// Turns on the controls and sets up their camera: solid background, depth 1, a near clip
        /// of 0.01, and a raycaster for clicks on the box.
        /// </summary>
        private void Init()
        {
            controls.gameObject.SetActive(true);
            controls.dirCamera.gameObject.AddComponent<SizeCamera>();
            controls.dirCamera.clearFlags = CameraClearFlags.Color;
            controls.dirCamera.backgroundColor = new Color32(34, 34, 34, 255);
            controls.dirCamera.depth =1;
            controls.dirCamera.nearClipPlane = 0.01f;
            // eventMask limits which layers the event system's physics raycasts can hit. The box
            // is moved onto the matching layer so that it can be clicked.
            var rc = controls.dirCamera.gameObject.AddComponent<PhysicsRaycaster>();
            rc.eventMask = Manager.settings.roomBoxLayerMask;
            box.layer = (int)Manager.settings.roomBoxLayer;

            if (null != m_Size)
            {
                // Renderer.material gives each renderer its own material instance, so the plan
                // shader is set per size mesh without changing shared materials.
                m_Size.GetComponentsInChildren<MeshRenderer>(true).ToList().ForEach(
                (mr) =>
                {
                    mr.material.shader = Manager.settings.planShader;
                }
                );
            }
            // The far clip and the overlook culling mask are only applied in play mode.
            if (Application.isPlaying)
            {
                CtrlsInit();
                return;
            }
        }

        private void CtrlsInit()
        {
            controls.dirCamera.farClipPlane = 10000.0f;
            SetCameraLayer(Room.CameraLayer.OverLook);
        }

        /// <summary>
        /// Handle of the running SizeUpdate loop, so that ShowSize can stop it.
        /// </summary>
        private Coroutine m_SizeCor = null;

        /// <summary>
        /// Loops until ShowSize stops it, checking every 0.1 s. Labels are shown when angleVA is
        /// above 55 and hidden otherwise. An angle of exactly 55 hides them.
        /// </summary>
        private IEnumerator SizeUpdate()
        {
            while (true)
            {

                if (controls.data.angleVA > 55)
                {
                    m_SizeLabelGOList.ForEach((l) =>
                    {
                        // Only labels whose state differs are changed, so an unchanged frame makes
                        // no SetActive calls.
                        if (!l.activeInHierarchy)
                        {
                            l.SetActive(true);
                        }
                    });
                }
                else
                {
                    m_SizeLabelGOList.ForEach((l) =>
                    {
                        if (l.activeInHierarchy)
                        {
                            l.SetActive(false);
                        }
                    });
                }
                yield return new WaitForSeconds(0.1f);
            }
        }


    }
}
