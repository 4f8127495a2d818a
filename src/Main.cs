/*
 * Coordinates the property scene. Awake registers this object with Manager, turns single rooms
 * into room groups and copies each group's type view and boxes, prepares the camera, and
 * subscribes Init to Manager.loadDoneEvent. Init runs once loading finishes: it sets the culling
 * and raycast masks, hides the label groups of the four MainFuncEvent sections and can start
 * auto-rotation. AutoRotate and CheckRotateDirection hand control back and forth: rotation runs
 * until the first touch, and the watcher restarts it after three seconds with no touch.
 * MainFuncEvent pairs a label group with a UControlsSet view, so that one section can be shown or
 * hidden.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using UnityEngine.EventSystems;

namespace VELNELIA
{
    namespace VALDEZO
    {
        [AddComponentMenu("")]
        public sealed class Main : MonoBehaviour
        {
            [SerializeField]
            bool m_AutoRotateOnAwake;
            [SerializeField]
            UControls m_Controls;
            [SerializeField]
            UControlsSet m_DefaultView;
            [SerializeField]
            OutMesh m_OutMesh;
            [SerializeField]
            MainFuncEvent m_Intro;
            [SerializeField]
            MainFuncEvent m_Supports;
            [SerializeField]
            MainFuncEvent m_Roads;
            [SerializeField]
            MainFuncEvent m_RoomType;
            [SerializeField]
            UDictionaryRoom m_Room = new UDictionaryRoom();
            [SerializeField]
            UDictionaryRoomGroup m_RoomGroup = new UDictionaryRoomGroup();

            /// <summary>
            /// Handles are kept so that StartRotate and StopRotate can stop whichever of the two
            /// loops is active.
            /// </summary>
            Coroutine m_CheckRotateDirectionCor, m_AutoRotateCor;

            public bool autoRotateOnAwake { get { return m_AutoRotateOnAwake; } set { m_AutoRotateOnAwake = value; } }
            public MainFuncEvent intro { get { return m_Intro; } }
            public MainFuncEvent supports { get { return m_Supports; } }
            public MainFuncEvent roads { get { return m_Roads; } }
            public MainFuncEvent roomType { get { return m_RoomType; } }
            public OutMesh outMesh { get { return m_OutMesh; } }
            public UDictionary<string, RoomGroup> roomGroup { get { return m_RoomGroup; } }
            public UControls controls { get { return m_Controls; } }
            public UControlsSet defaultView { get { return m_DefaultView; } }

            /// <summary>
            /// Ends a rotation already running and cancels any pending touch watcher, so that only
            /// one rotation runs and StopRotate can end it.
            /// </summary>
            public void StartRotate()
            {
                UCoroutine.Stop(this.m_AutoRotateCor);
                this.m_AutoRotateCor = UCoroutine.Start(this.AutoRotate());
                UCoroutine.Stop(m_CheckRotateDirectionCor);
            }
            public void StopRotate()
            {
                UCoroutine.Stop(this.m_AutoRotateCor);
                UCoroutine.Stop(m_CheckRotateDirectionCor);
            }
            /// <summary>
            /// Waits one frame, then starts OutMesh loading without waiting for it and plays the
            /// default view at once.
            /// </summary>
            public IEnumerator Load()
            {
                yield return null;
                UCoroutine.Start(this.m_OutMesh.Load());
                this.m_DefaultView.Play();
            }
            /// <summary>
            /// Waits for the outer mesh to unload, then unloads every room of every group one at a
            /// time, in order.
            /// </summary>
            public IEnumerator Unload()
            {
                yield return UCoroutine.Start(this.outMesh.Unload());
                for (int i = 0, count = this.m_RoomGroup.Count; i < count; i++)
                {
                    var rg = this.m_RoomGroup[i].value;
                    for (int j = 0, jMax = rg.Count; j < jMax; j++)
                    {
                        yield return UCoroutine.Start(rg[j].value.Unload());
                    }
                }
            }

            #region Unity Message
            void Awake()
            {
                if (!this.enabled)
                    this.enabled = true;
                // Includes inactive labels (true), so every room-type label uses the BuildNumber
                // style.
                this.m_RoomType.labelGroup.GetComponentsInChildren<ILabel>(true).ToList().ForEach(l => l.style = LabelStyle.BuildNumber);
                Manager.main = this;

                // Data that fills only m_Room is moved into groups: m_Room {"A": roomA} becomes
                // m_RoomGroup {"A": {F1: roomA}} under the same key.
                if (this.m_RoomGroup.Count == 0 && this.m_Room.Count > 0)
                {
                    this.m_Room.ToList().ForEach(r =>
                    {
                        var group = new RoomGroup();
                        group[RoomFloor.F1] = r.value;
                        this.m_RoomGroup.Add(r.key, group);
                    });
                }
                // For each group, the first room's private m_TypeView and m_TypeBox are read by
                // reflection and copied to the group only where the group's own value is empty. A
                // failure skips only that group.
                this.m_RoomGroup.ToList().ForEach(rg =>
                {
                    try
                    {
                        Room firstRoom = rg.value.First().value;
                        var tView = (UControlsSet)firstRoom.GetType().FindField("m_TypeView").GetValue(firstRoom);
                        var tBox = (UDictionaryGameObject)firstRoom.GetType().FindField("m_TypeBox").GetValue(firstRoom);
                        if (tView != null && rg.value.typeView == null)
                        {
                            rg.value.GetType().FindField("m_TypeView").SetValue(rg.value, tView);
                        }
                        if (tBox.Count > 0 && rg.value.typeBox.Count == 0)
                        {
                            rg.value.typeBox.Clear();
                            rg.value.typeBox.AddRange(tBox);
                        }
                        rg.value.typeView.target = controls;
                        rg.value.typeBox.ToList().ForEach(kvp =>
                        {
                            // Moves each box to the room-box layer and replaces every material
                            // slot with the shared box material while keeping the slot count;
                            // three slots give three copies.
                            kvp.value.layer = (int)Manager.settings.roomBoxLayer;
                            var mr = kvp.value.GetComponent<MeshRenderer>();
                            if (mr != null)
                            {
                                var materials = new System.Collections.Generic.List<Material>();
                                for (int i = 0, count = mr.materials.Length; i < count; i++)
                                {
                                    materials.Add(Manager.settings.boxMaterial);
                                }
                                mr.materials = materials.ToArray();
                            }
                        });
                    }
                    catch { }
                });

                // Adds a FlareLayer only when none exists, so the camera never gets two.
                if (this.m_Controls.dirCamera.GetComponent<FlareLayer>() == null)
                {
                    this.m_Controls.dirCamera.gameObject.AddComponent<FlareLayer>();
                }
                this.m_Controls.dirCamera.depth = 0;
                // Every building's view drives the same controls as the room views.
                this.m_OutMesh.build.ToList().ForEach(kvp =>
                {
                    kvp.value.view.target = this.m_Controls;
                });

                // The rest of the setup waits until Manager signals that loading is done.
                Manager.loadDoneEvent += Init;
            }
            void Start()
            {
            }
            void Init()
            {
                this.m_Controls.dirCamera.cullingMask = (int)Manager.settings.mainCameraLayer;
                // Lets EventSystem pointer events hit colliders on the room-type box layers seen
                // by this camera.
                var raycaster = this.m_Controls.dirCamera.gameObject.AddComponent<PhysicsRaycaster>();
                raycaster.eventMask = Manager.settings.roomTypeBoxLayerMask;

                this.intro.Init();
                this.supports.Init();
                this.roads.Init();
                this.roomType.Init();

                // Reparents the controls under this object.
                this.controls.transform.SetParent(this.transform);

                if (this.autoRotateOnAwake)
                {
                    StartRotate();
                }
            }
            #endregion

            #region 动画
            /// <summary>
            /// Plays the default view and waits for its movement to finish. Then, each frame, it
            /// eases angleVA toward 30 with SmoothDamp (smooth time 2) and snaps to 30 within 0.1,
            /// resetting the velocity. angleHA grows by 5 per second, so 60 frames of 1/60 s add 5.
            /// </summary>
            IEnumerator AutoRotate()
            {
                float va_V = 0f;
                this.m_DefaultView.Play();
                while (this.m_Controls.isAutoMoving)
                    yield return new WaitForEndOfFrame();

                while (true)
                {
                    if (this.m_Controls.data.angleVA != 30f)
                    {
                        this.m_Controls.data.angleVA = Mathf.SmoothDamp(this.m_Controls.data.angleVA, 30f, ref va_V, 2f);
                        if (Mathf.Abs(this.m_Controls.data.angleVA - 30f) < 0.1f)
                        {
                            this.m_Controls.data.angleVA = 30f;
                            va_V = 0f;
                        }
                    }
                    this.m_Controls.data.angleHA += Time.deltaTime * 5f;
                    // The first touch hands over to the watcher and ends this loop, so user input
                    // takes over the camera.
                    if (Input.touchCount != 0)
                    {
                        this.m_CheckRotateDirectionCor = UCoroutine.Start(this.CheckRotateDirection());
                        yield break;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            /// <summary>
            /// Every frame with a touch resets the start time; touches until 12.0 mean rotation
            /// restarts near 15.0.
            /// </summary>
            IEnumerator CheckRotateDirection()
            {
                float time = Time.time;
                while (Time.time - time < 3)
                {
                    if (Input.touchCount != 0)
                        time = Time.time;
                    yield return new WaitForEndOfFrame();
                }
                // The new AutoRotate plays the default view again before orbiting.
                this.m_AutoRotateCor = UCoroutine.Start(AutoRotate());
            }
            #endregion
        }

        [AddComponentMenu("")]
        public sealed class MainFuncEvent : MonoBehaviour
        {
            [SerializeField]
            GameObject m_LabelGroup;
            [SerializeField]
            UControlsSet m_View;

            /// <summary>
            /// Only code in the same assembly can replace the view.
            /// </summary>
            public UControlsSet view { get { return m_View; } internal set { m_View = value; } }
            public GameObject labelGroup { get { return m_LabelGroup; } }

            public void Init()
            {
                if (this.labelGroup != null) { this.labelGroup.SetActive(false); }
            }
            /// <summary>
            /// The view plays only when the section is shown; hiding only hides the labels.
            /// </summary>
            public void Show(bool state)
            {
                if (this.labelGroup != null)
                {
                    this.labelGroup.SetActive(state);
                }
                if (state)
                {
                    this.m_View.Play();
                }
            }
            #region Unity Message
            /// <summary>
            /// In play mode every Label2D in the group is turned off, inactive ones included;
            /// showing the group later leaves them off until other code turns them on.
            /// </summary>
            void Awake()
            {
                if (Application.isPlaying && this.labelGroup != null)
                {
                    this.labelGroup.GetComponentsInChildren<Label2D>(true).ToList().ForEach(l2d => l2d.gameObject.SetActive(false));
                }
                if (this.labelGroup != null)
                    this.labelGroup.SetActive(false);
            }
            /// <summary>
            /// Both menu entries only log a message; they remove and copy nothing.
            /// </summary>
            [ContextMenu("Remove Component")]
            void RemoveComponent()
            {
                UDebug.Log("MainFuncEvent不能被移除。");
            }
            [ContextMenu("Copy Component")]
            void CopyComponent()
            {
                UDebug.Log("MainFuncEvent不能被复制。");
            }
            #endregion
        }
    }
}
