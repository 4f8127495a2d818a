/*
 * Switches the application between its normal display and a VR view, and moves the VR view between
 * menu levels: the total overview, the building and room-type menu, a room overlook and a room
 * walk. It subscribes to Manager's display-mode event, and on entering VR it picks the starting
 * level from whether Manager has an active room and which NUI layer is current. Each Switch method
 * sets curMenuLevel, which VRPlayer.Update reads every frame, then sets up both eye cameras, the
 * zoom limits in vrControl and the menus, and places the player either at once or through a
 * VRPlayer flight coroutine. ChangeToNormalMode hides the VR roots and uses SetDefault to hide
 * every sub-menu, so the next entry starts with nothing shown.
 */
using VELNELIA.VALDEZO.Internal;
using VELNELIA.VALDEZO.UI;
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Awake already reaches through vrPlayer and the three roots, so vrSetting, vr2DUIRoot,
    /// vrPlayer and vr3DLabelRoot must be assigned before it runs.
    /// </summary>
    public class VRManager : MonoBehaviour
    {
        // 记录当前菜单层级
        public MenuLeve curMenuLevel;

        // VR设置
        public VRSetting vrSetting;

        // VR2DUIRoot
        public VR2DUIRoot vr2DUIRoot;

        // VRPlayer
        public VRPlayer vrPlayer;

        // VR3DLabelRoot
        public VR3DLabelRoot vr3DLabelRoot;

        /// <summary>
        /// The handler is subscribed before the roots are hidden. From then on only ChangeToVRMode
        /// shows them again. If vrPlayer was active, deactivating it runs its OnDisable, which
        /// returns it to its parent's local origin.
        /// </summary>
        private void Awake()
        {
            // 订阅 虚拟VR模式事件
            Manager.changeDisplayModeEvent += OnDisplayModeChange;
            // 订阅 室内楼栋
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.RegistCallback();
            // 订阅 查看户型按钮
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.vrButtonDetail.RegistCallback();

            vr2DUIRoot.gameObject.SetActive(false);
            vrPlayer.gameObject.SetActive(false);
            vr3DLabelRoot.gameObject.SetActive(false);
        }

        /// <summary>
        /// 虚拟VR模式变化回调
        /// </summary>
        /// <param name="displayMode">Display mode.</param>
        private void OnDisplayModeChange(DisplayMode displayMode)
        {
            // Only a change to VR is handled here. Leaving VR goes through ChangeToNormalMode,
            // which sets Manager.displayMode itself.
            if (displayMode == DisplayMode.VR)
            {
                // 切换为虚拟VR模式
                ChangeToVRMode();
            }
        }

        /// <summary>
        /// 转换到普通模式.
        /// </summary>
        public void ChangeToNormalMode()
        {
            // Clearing isMoving also resets VRPlayer.moveDir to forward through its setter.
            // Deactivating the player then returns it to its parent's origin through OnDisable.
            UDebug.Log("VRManager : Change to Normal DisplayMode");

            //停止滑动
            vrPlayer.isMoving = false;
            // 禁用VR相关物体
            vrPlayer.gameObject.SetActive(false);
            vr2DUIRoot.gameObject.SetActive(false);
            vr3DLabelRoot.gameObject.SetActive(false);

            Manager.displayMode = DisplayMode.Normal;

            // SetDefault runs after the roots are hidden. It clears the toggle groups, sub-menus
            // and label groups, so the next ChangeToVRMode shows only what the chosen Switch
            // method enables.
            SetDefault();

            // With None set, VRPlayer.Update skips its wall and head-angle checks, which run only
            // on the RoomWalk level.
            curMenuLevel = MenuLeve.None;
        }

        /// <summary>
        /// 转换到VR模式.
        /// </summary>
        public void ChangeToVRMode()
        {
            UDebug.Log("VRManager : Change to VR DisplayMode");

            // Welcome is only a starting value. The Switch calls below overwrite it. It stays when
            // an active room is on a layer other than Third or Fourth, or when no room is active
            // and the layer is neither First nor Second.
            curMenuLevel = MenuLeve.Welcome;

            // 激活VR相关物体
            vr2DUIRoot.gameObject.SetActive(true);
            vrPlayer.gameObject.SetActive(true);
            vr3DLabelRoot.gameObject.SetActive(true);

            // 激活总模式菜单
            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.gameObject.SetActive(true);

            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.gameObject.SetActive(false);

            vr2DUIRoot.Enter();

            // 由NormalMode转换到VRMode
            if (Manager.activeRoom != null)
            {
                // With an active room, the NUI layer picks a room level with no flight: Third
                // snaps to the overlook and Fourth to the walk.
                if (Manager.nui.currentLayer == NUI.Layer.Third)
                {
                    // 前往户型全景层级
                    SwitchToRoomOverlook(false);
                }
                else if (Manager.nui.currentLayer == NUI.Layer.Fourth)
                {
                    // 前往户型漫游层级
                    SwitchToRoomWalk(false);
                }
            }
            else
            {
                //移动控制初始变量
                vrPlayer.vrControl.ifClampValue = true;
                // 移除屏幕裁剪缩放相机的相关脚本
                AddOrRemoveSizeCameraScripts(false);
                // 设置相机的渲染层
                vrPlayer.vrHeadModel.leftEye.cullingMask = Manager.settings.mainCameraLayer;
                vrPlayer.vrHeadModel.rightEye.cullingMask = Manager.settings.mainCameraLayer;
                // 设置相机的近裁剪距离
                vrPlayer.vrHeadModel.leftEye.nearClipPlane = 1;
                vrPlayer.vrHeadModel.rightEye.nearClipPlane = 1;

                // Without an active room, the eyes have just been given the main camera layer, a
                // near clip of 1 and no SizeCamera. First leads to the total menu and Second to
                // the room-type menu, and both fly from the current pose.
                if (Manager.nui.currentLayer == NUI.Layer.First)
                {
                    // 第一次进入虚拟VR模式，应该前往总模式层级
                    SwitchToMainTotal();
                }
                else if (Manager.nui.currentLayer == NUI.Layer.Second)
                {
                    // 第一次进入虚拟VR模式，应该前往室内楼栋层级
                    SwitchToMainRoomType();
                }
            }

            // 直接隐藏主菜单按钮
            vrPlayer.vr3DUIMainMenuTrigger.gameObject.SetActive(false);

            // 刷新户型切换栏
            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.Init();
        }

        /// <summary>
        /// 欢迎界面启动VR模式
        /// </summary>
        public void WelcomeToVRMode()
        {
            // This shows the main menu trigger that ChangeToVRMode hides at its end, including
            // after a room Switch call has already shown it.
            vrPlayer.vr3DUIMainMenuTrigger.Show();
        }

        /// <summary>
        /// 显示隐藏范围标识(种类:AreaBorder,RoomSize)
        /// </summary>
        /// <param name="active">是否显示.</param>
        public void ShowOrHideRoomSize(bool active)
        {
            // This acts only on the active room's sizeObject, so Manager.activeRoom must be set
            // before it is called.
            Room activeRoom = Manager.activeRoom;
            activeRoom.sizeObject.SetActive(active);
        }

        /// <summary>
        /// 添加或移除 范围测量相关相机组件
        /// </summary>
        /// <param name="isToAdd">If set to <c>true</c> is to add.</param>
        public void AddOrRemoveSizeCameraScripts(bool isToAdd)
        {
            // Adding skips an eye that already has a SizeCamera, so repeated calls do not stack
            // components. Removing does nothing for an eye that has none.
            if (isToAdd)
            {
                if (vrPlayer.vrHeadModel.leftEye.gameObject.GetComponent<SizeCamera>() == null)
                {
                    vrPlayer.vrHeadModel.leftEye.gameObject.AddComponent<SizeCamera>();
                }

                if (vrPlayer.vrHeadModel.rightEye.gameObject.GetComponent<SizeCamera>() == null)
                {
                    vrPlayer.vrHeadModel.rightEye.gameObject.AddComponent<SizeCamera>();
                }
            }
            else
            {
                SizeCamera leftSizeCamera = vrPlayer.vrHeadModel.leftEye.gameObject.GetComponent<SizeCamera>();
                if (leftSizeCamera != null)
                {
                    // DestroyImmediate removes the component during this call rather than at the
                    // end of the frame. A GetComponent later in the same frame, such as an add
                    // right after, no longer finds it.
                    DestroyImmediate(leftSizeCamera);
                }

                SizeCamera rightSizeCamera = vrPlayer.vrHeadModel.rightEye.gameObject.GetComponent<SizeCamera>();
                if (rightSizeCamera != null)
                {
                    DestroyImmediate(rightSizeCamera);
                }
            }
        }

        /// <summary>
        /// This only hides and resets: both toggle groups, every room panel, the information and
        /// space bars, the head label, the menu trigger and the four label groups. Each Switch
        /// method then shows what its level needs.
        /// </summary>
        private void SetDefault()
        {
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.togglesGroup.SetDefalut();
            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.toggleGroupMainTotal.SetDefalut();
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.gameObject.SetActive(false);
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.gameObject.SetActive(false);
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(false);
            vrPlayer.vr3DUIMainMenuTrigger.gameObject.SetActive(false);
            vr3DLabelRoot.transBuildingNumbers.gameObject.SetActive(false);
            vr3DLabelRoot.transIntroductions.gameObject.SetActive(false);
            vr3DLabelRoot.transRoads.gameObject.SetActive(false);
            vr3DLabelRoot.transSupports.gameObject.SetActive(false);
        }

        /// <summary>
        /// 前往户型漫游层级(视点:当前激活户型的漫游视点)
        /// </summary>
        /// <param name="ifUseFly">是否使用飞行.</param>
        public void SwitchToRoomWalk(bool ifUseFly)
        {
            // On the walk level the zoom range is 0 to 30 and unlocked, the eyes use the room
            // background and a 0.01 near clip, and SizeCamera and the room size marker are off.
            curMenuLevel = MenuLeve.RoomWalk;
            //------------------------------------

            vrPlayer.vr3DUIMainMenuTrigger.vrButtonDetailTrigger.transform.parent.gameObject.SetActive(false);
            // The menu canvas is tilted 10 degrees here and 15 degrees on the other levels.
            vrPlayer.vr3DUIMain.canvasGroup.transform.localEulerAngles = new Vector3(10, 0, 0);
            vrPlayer.vr3DUIMainMenuTrigger.buttonZoomIn.gameObject.SetActive(false);
            vrPlayer.vr3DUIMainMenuTrigger.buttonZoomOut.gameObject.SetActive(false);
            // 此处活动显示 buttonWalk和buttonStop按钮
            vrPlayer.vr3DUIMainMenuTrigger.buttonWalk.gameObject.SetActive(true);
            vrPlayer.vr3DUIMainMenuTrigger.buttonStop.gameObject.SetActive(true);
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(false);

            vrPlayer.vr3DUIMain.Hide();
            // 设置缩放限制
            vrPlayer.vrControl.SetMaxMinClampDistance(0.0f, 30.0f);
            // 取消固定缩放
            vrPlayer.vrControl.ifClampValue = false;
            // 切换背景色
            vrPlayer.vrHeadModel.leftEye.backgroundColor = vrSetting.cameraRoomBackgroundColor;
            vrPlayer.vrHeadModel.rightEye.backgroundColor = vrSetting.cameraRoomBackgroundColor;
            // 启用面积测量(目测不启用)
            ShowOrHideRoomSize(false);
            // 切换近裁剪面
            vrPlayer.vrHeadModel.leftEye.nearClipPlane = 0.01f;
            vrPlayer.vrHeadModel.rightEye.nearClipPlane = 0.01f;

            // Remove Size Camera Component
            AddOrRemoveSizeCameraScripts(false);

            // This requires Manager.activeRoom. The target keeps only the walk view's horizontal
            // angle, so the player arrives with pitch and roll at 0.
            Room activeRoom = Manager.activeRoom;
            // 获取当前户型的漫游视图位置,并设为 Player移动到的目标位置
            Vector3 v3_Pos = activeRoom.walkView.data.tgtPos;
            // 此处设置Player目标角度为朝前
            Vector3 v3_Angle = new Vector3(0, activeRoom.walkView.data.angleHA, 0);
            vrPlayer.vrControl.speedZoom = 1;

            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.gameObject.SetActive(true);
            // The info text comes from Manager.activeRoomTypeData, so that value must be set along
            // with activeRoom.
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.UpdateText(Manager.activeRoomTypeData.GetInfoString());

            // When flying, the coroutine applies the culling mask and shows the walk panels after
            // arrival. The snap path applies them at once and sets the distance to 0, the same
            // target the flight uses.
            if (ifUseFly)
            {
                UCoroutine.Start(CoroutineToRoomWalk(v3_Pos, v3_Angle, 0));
            }
            else
            {
                vrPlayer.vrHeadModel.leftEye.cullingMask = Manager.settings.roomWalkCameraLayerIn;
                vrPlayer.vrHeadModel.rightEye.cullingMask = Manager.settings.roomWalkCameraLayerIn;
                vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(false);
                vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(true);
                vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(true);

                vrPlayer.gameObject.transform.position = v3_Pos;
                vrPlayer.gameObject.transform.eulerAngles = v3_Angle;
                vrPlayer.vrControl.distance = 0;
            }

            // The player has just been placed at the walk view, so walking stops and moveDir
            // returns to forward.
            vrPlayer.isMoving = false;

            // 刷新获取视点列表
            vrPlayer.UpdatePositionsCurrentRoom();
            // 直接显示主菜单按钮
            vrPlayer.vr3DUIMainMenuTrigger.Show();
        }

        /// <summary>
        /// This waits for the end of the frame, hides the overlook panel and resets the crosshairs.
        /// It then yields the started VRPlayer flight from the player's present pose. Only after
        /// the flight does it set the walk culling mask and show the walk panel and space bar, so
        /// during the flight the eyes keep their previous mask.
        /// </summary>
        private System.Collections.IEnumerator CoroutineToRoomWalk(Vector3 toPos, Vector3 toEulerAngle, float toDis)
        {
            // 等待渲染一帧
            yield return new WaitForEndOfFrame();

            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(false);
            vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();

            // 前往目标位置
            yield return UCoroutine.Start(vrPlayer.CoroutineBeginFly(vrPlayer.transform.position,
                                        vrPlayer.transform.eulerAngles, vrPlayer.vrControl.distance,
                                        toPos, toEulerAngle, toDis));

            // 此处 大厅漫游视图 使用在 主相机 相同的熔断
            vrPlayer.vrHeadModel.leftEye.cullingMask = Manager.settings.roomWalkCameraLayerIn;
            vrPlayer.vrHeadModel.rightEye.cullingMask = Manager.settings.roomWalkCameraLayerIn;
            vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(true);
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(true);
        }

        /// <summary>
        /// 前往户型全景层级（视点：当前激活户型的全景视点）
        /// </summary>
        /// <param name="ifUseFly">是否使用飞行.</param>
        public void SwitchToRoomOverlook(bool ifUseFly)
        {
            // The overlook level allows zoom between 5 and 30 and adds SizeCamera to both eyes,
            // while the walk level removes it.
            curMenuLevel = MenuLeve.RoomOverLook;
            //------------------------------------

            vrPlayer.vr3DUIMainMenuTrigger.vrButtonDetailTrigger.transform.parent.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.canvasGroup.transform.localEulerAngles = new Vector3(15, 0, 0);
            vrPlayer.vr3DUIMainMenuTrigger.buttonZoomIn.gameObject.SetActive(true);
            vrPlayer.vr3DUIMainMenuTrigger.buttonZoomOut.gameObject.SetActive(true);
            vrPlayer.vr3DUIMainMenuTrigger.buttonWalk.gameObject.SetActive(false);
            vrPlayer.vr3DUIMainMenuTrigger.buttonStop.gameObject.SetActive(false);
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.Hide();
            // 设置移动停止
            vrPlayer.isMoving = false;
            //取消锁定缩放
            vrPlayer.vrControl.ifClampValue = false;
            // 设置缩放限制
            vrPlayer.vrControl.SetMaxMinClampDistance(5, 30.0f);
            // 设置缩放速度
            vrPlayer.vrControl.speedZoom = 1;
            vrPlayer.vrControl.ZoomInOrOut(true);

            vrPlayer.vrHeadModel.leftEye.backgroundColor = vrSetting.cameraRoomBackgroundColor;
            vrPlayer.vrHeadModel.rightEye.backgroundColor = vrSetting.cameraRoomBackgroundColor;
            // Set Pref Clip Plane
            vrPlayer.vrHeadModel.leftEye.nearClipPlane = 0.01f;
            vrPlayer.vrHeadModel.rightEye.nearClipPlane = 0.01f;

            // Add Size Camera Component
            AddOrRemoveSizeCameraScripts(true);

            // 刷新户型切换菜单,激活当前户型排版
            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.UpdateList();

            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.gameObject.SetActive(true);
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.UpdateText(Manager.activeRoomTypeData.GetInfoString());

            Room activeRoom = Manager.activeRoom;
            // 获取当前户型的全景视图位置,并设为 Player移动到的目标位置
            Vector3 v3_Pos = activeRoom.overLookView.data.tgtPos;
            // 此处设置Player目标角度为朝前
            Vector3 v3_Angle = new Vector3(0, activeRoom.overLookView.data.angleHA, 0);
            // The overlook target carries its own stored distance, whereas the walk target always
            // uses 0. As in the walk, only the horizontal angle is kept.
            float f_Dis = activeRoom.overLookView.data.distance;

            // When flying, the coroutine sets the overlook culling mask before the flight and
            // shows the overlook panel after it. The snap path does both at once and also hides
            // the space bar, which the fly path hides at the start of its coroutine.
            if (ifUseFly)
            {
                UCoroutine.Start(CoroutineToRoomOverlook(v3_Pos, v3_Angle, f_Dis));
            }
            else
            {
                // 此处全景视角 使用在 主相机 相同的熔断
                vrPlayer.vrHeadModel.leftEye.cullingMask = Manager.settings.roomOverlookCameraLayer;
                vrPlayer.vrHeadModel.rightEye.cullingMask = Manager.settings.roomOverlookCameraLayer;

                vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(false);
                vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(true);
                vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(false);

                vrPlayer.gameObject.transform.position = v3_Pos;
                vrPlayer.gameObject.transform.eulerAngles = v3_Angle;
                vrPlayer.vrControl.distance = f_Dis;
            }

            vrPlayer.vr3DUIMainMenuTrigger.Show();
        }

        /// <summary>
        /// Unlike the walk coroutine, this one applies the culling mask before the flight starts,
        /// so the flight is drawn with the overlook layers.
        /// </summary>
        private System.Collections.IEnumerator CoroutineToRoomOverlook(Vector3 toPos, Vector3 toEulerAngle, float todDis)
        {
            // 等待渲染一帧
            yield return new WaitForEndOfFrame();

            vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(false);
            vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(false);

            // 此处全景视角 使用在 主相机 相同的熔断
            vrPlayer.vrHeadModel.leftEye.cullingMask = Manager.settings.roomOverlookCameraLayer;
            vrPlayer.vrHeadModel.rightEye.cullingMask = Manager.settings.roomOverlookCameraLayer;

            // 前往目标位置
            yield return UCoroutine.Start(vrPlayer.CoroutineBeginFly(vrPlayer.transform.position,
                                        vrPlayer.transform.eulerAngles, vrPlayer.vrControl.distance,
                                        toPos, toEulerAngle, todDis));

            // After arrival, the zoom limits, the speed and the ZoomInOrOut call from
            // SwitchToRoomOverlook are applied again, once the flight has stopped writing
            // vrControl.distance each frame.
            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(true);

            // 设置缩放限制
            vrPlayer.vrControl.SetMaxMinClampDistance(5, 30.0f);
            // 设置缩放速度
            vrPlayer.vrControl.speedZoom = 1;
            vrPlayer.vrControl.ZoomInOrOut(true); 
        }

        /// <summary>
        /// 前往总模式层级
        /// </summary>
        public void SwitchToMainTotal()
        {
            // The total level uses a locked zoom range of 100 to 500 at speed 30 with the main
            // background colour, and it resets both toggle groups.
            curMenuLevel = MenuLeve.MainTotal;
            //------------------------------------

            vrPlayer.vr3DUIMainMenuTrigger.vrButtonDetailTrigger.transform.parent.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.canvasGroup.transform.localEulerAngles = new Vector3(15, 0, 0);
            // 设置缩放限制
            vrPlayer.vrControl.SetMaxMinClampDistance(100.0f, 500.0f);
            // 设置缩放速度
            vrPlayer.vrControl.speedZoom = 30;
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.togglesGroup.SetDefalut();
            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.toggleGroupMainTotal.SetDefalut();
            // 锁定缩放
            vrPlayer.vrControl.ifClampValue = true;
            vrPlayer.vrHeadModel.leftEye.backgroundColor = vrSetting.cameraMainBackgroundColor;
            vrPlayer.vrHeadModel.rightEye.backgroundColor = vrSetting.cameraMainBackgroundColor;

            vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(false);
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(false);
            // 激活主菜单
            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.gameObject.SetActive(true);
            // 激活头盔头顶的Label
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(true);
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.gameObject.SetActive(false);

            // Reset to default position
            Vector3 mV3Pos = Manager.main.defaultView.data.tgtPos;
            // The default view's height is replaced by standingHeight. For example, a tgtPos of
            // (12, 0, 40) with a standingHeight of 1.7 becomes (12, 1.7, 40).
            mV3Pos.y = vrPlayer.standingHeight;
            Vector3 mV3Angle = new Vector3(0, Manager.main.defaultView.data.angleHA, 0);
            float mDistance = Manager.main.defaultView.data.distance;
            // The three-argument flight reads its start pose when the coroutine body first runs,
            // not at this call, because C# iterator bodies run lazily.
            UCoroutine.Start(vrPlayer.CoroutineBeginFly(mV3Pos, mV3Angle, mDistance));

            // 激活头盔头顶的Label
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(true);
        }

        /// <summary>
        /// 前往室内楼栋层级
        /// </summary>
        public void SwitchToMainRoomType()
        {
            // 锁定菜单层级为室内楼栋层级
            curMenuLevel = MenuLeve.MainRoomType;
            //------------------------------------

            // 微调画布菜单动画
            vrPlayer.vr3DUIMain.canvasGroup.transform.localEulerAngles = new Vector3(15, 0, 0);
            // 此处使用大厅漫游版的熔断数据
            vrPlayer.vrHeadModel.leftEye.cullingMask = Manager.settings.mainCameraLayer;
            vrPlayer.vrHeadModel.rightEye.cullingMask = Manager.settings.mainCameraLayer;
            // 近裁剪距离
            vrPlayer.vrHeadModel.leftEye.nearClipPlane = 1;
            vrPlayer.vrHeadModel.rightEye.nearClipPlane = 1;

            // 激活总菜单按钮显示(放大+缩小)
            vrPlayer.vr3DUIMainMenuTrigger.buttonZoomIn.gameObject.SetActive(true);
            vrPlayer.vr3DUIMainMenuTrigger.buttonZoomOut.gameObject.SetActive(true);
            // 隐藏总菜单漫游和停止状态按钮
            vrPlayer.vr3DUIMainMenuTrigger.buttonWalk.gameObject.SetActive(false);
            vrPlayer.vr3DUIMainMenuTrigger.buttonStop.gameObject.SetActive(false);
            // 设置缩放限制(使用大厅漫游版的Clamp参数,无具体意义)
            vrPlayer.vrControl.SetMaxMinClampDistance(60.0f, 500.0f);
            // 设置缩放速度
            vrPlayer.vrControl.speedZoom = 30;
            // 锁定缩放
            vrPlayer.vrControl.ifClampValue = true;
            vrPlayer.vrHeadModel.leftEye.backgroundColor = vrSetting.cameraMainBackgroundColor;
            vrPlayer.vrHeadModel.rightEye.backgroundColor = vrSetting.cameraMainBackgroundColor;

            vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.gameObject.SetActive(false);
            vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.gameObject.SetActive(false);
            vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.gameObject.SetActive(false);

            // 隐藏总菜单激活其他菜单
            vrPlayer.vr3DUIMain.vr3DUI_MainTotal.gameObject.SetActive(false);
            // Here the room-type menu is shown and the total menu is hidden, so the two are not
            // left visible together.
            vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.gameObject.SetActive(true);
            // 激活头盔头顶的Label
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(true);

            // 激活头盔头顶的Label
            vrPlayer.vrControl.head3DLabel.gameObject.SetActive(true);

            // 激活标牌文字显示
            vr3DLabelRoot.transBuildingNumbers.gameObject.SetActive(true);
            // 保持玩家当前位置
            Vector3 v3_PosOld = vrPlayer.transform.position;
            // 保持玩家当前角度
            Vector3 v3_AngleOld = vrPlayer.transform.eulerAngles;
            // 保持玩家当前缩放
            float f_DisOld = vrPlayer.vrControl.distance;

            // tempSet picks the flight target. With no active room type it is the room-type
            // default view. Otherwise it is the typeView of the RoomGroup whose name matches the
            // selected toggle.
            UControlsSet tempSet = null;

            // 当不存在激活户型时使用室内楼栋默认设置
            if (string.IsNullOrEmpty(Manager.activeRoomTypeName))
            {
                tempSet = Manager.main.roomType.view;
            }
            else
            {
                // 使用当前激活户型的默认设置
                foreach (VRToggleRoomType vrToggleRoomType in vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.listToggleRoomType)
                {
                    // Only the first toggle whose button name equals activeRoomTypeName is used.
                    // It is switched on, its info text is shown, and the loop stops.
                    if (vrToggleRoomType.button.data.name == Manager.activeRoomTypeName)
                    {
                        // Manager.main.roomGroup is indexed by the same name, so a room group must
                        // exist for every name that can match.
                        RoomGroup roomGroup = Manager.main.roomGroup[vrToggleRoomType.button.data.name];
                        tempSet = roomGroup.typeView;
                        vrToggleRoomType.Value = true;

                        vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.gameObject.SetActive(true);
                        vrPlayer.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.UpdateText(vrToggleRoomType.button.data.GetInfoString());
                        break;
                    }
                }

                // 激活室内楼栋主菜单的查看户型按钮
                vrPlayer.vr3DUIMainMenuTrigger.vrButtonDetailTrigger.transform.parent.gameObject.SetActive(true);
            }

            // If a name is set but no toggle matches, tempSet stays null. The error is then logged
            // and the player is not moved, though the detail button above has already been shown.
            if (tempSet != null)
            {
                Vector3 mV3Pos = tempSet.data.tgtPos;
                mV3Pos.y = vrPlayer.standingHeight;
                Vector3 mV3Angle = new Vector3(0, tempSet.data.angleHA, 0);
                float mDistance = tempSet.data.distance;
                // The flight starts from the pose captured above when this method ran and lands at
                // standingHeight, as in SwitchToMainTotal.
                UCoroutine.Start(vrPlayer.CoroutineBeginFly(v3_PosOld, v3_AngleOld, f_DisOld, mV3Pos, mV3Angle, mDistance));
            }
            else
            {
                Debug.LogError("VRManager -> SwitchToMainRoomType -> 获取当前激活户型失败！");
            }

            // The crosshairs are reset whether or not a flight was started.
            vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();
        }
    }
}
