/*
 * Holds the app's global state as statics on one MonoBehaviour and drives its lifecycle. A caller
 * hands a JSON string to Load or LoadOfRoomType; these parse it into static properties, wait for
 * the NUI reference, download project data through NetDataManager with a retry dialog, and raise
 * the load events in a fixed order. Unload tears that state down and clears every event, and Reset
 * then reloads the start scene. The flags m_UnloadDone and m_ResetDone keep these phases apart: a
 * load waits until both are true and then sets both false, so Unload and then Reset must finish
 * before the next load starts.
 */
using VELNELIA.VALDEZO.Internal;
using VELNELIA.VALDEZO.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 管理器
    /// </summary>
    [AddComponentMenu("")]
    public sealed class Manager : MonoBehaviour
    {
        /// <summary>
        /// 显示模式回调
        /// </summary>
        public static DisplayModeCallback changeDisplayModeEvent;
        /// <summary>
        /// 关闭全息会话
        /// </summary>
        public static CloseRemoteCallback closeRemoteEvent;
        /// <summary>
        /// 开始加载
        /// </summary>
        public static Callback startLoadEvent;
        /// <summary>
        /// 开始加载数据
        /// </summary>
        public static CoroutineCallback beginLoadEvent;
        /// <summary>
        /// 加载数据结束
        /// </summary>
        public static CoroutineCallback endLoadEvent;
        /// <summary>
        /// 下载进度
        /// </summary>
        public static FloatCallback downloadProgressEvent;
        /// <summary>
        /// 加载完成后才开始执行的回调
        /// </summary>
        public static Callback loadDoneEvent;
        /// <summary>
        /// Intro被调用回调
        /// </summary>
        public static Callback introEvent;
        /// <summary>
        /// Supports被调用回调
        /// </summary>
        public static Callback supportsEvent;
        /// <summary>
        /// Roads被调用回调
        /// </summary>
        public static Callback roadsEvent;
        /// <summary>
        /// RoomType被调用回调
        /// </summary>
        public static StringCallback roomTypeEvent;
        public static StringCallback openRoomTypeEvent;
        /// <summary>
        /// 竖屏模式回调
        /// </summary>
        public static Callback portraitEvent;
        /// <summary>
        /// 横屏模式回调
        /// </summary>
        public static Callback landscapeEvent;

        /// <summary>
        /// Backing field for displayMode; Internal_Unload writes it directly, so resetting it there
        /// raises no changeDisplayModeEvent.
        /// </summary>
        static DisplayMode m_DisplayMode;
        /// <summary>
        /// Dialog state runs None, then Wait once DisplayDialog shows a dialog, then OK or Cancel
        /// through the internal dialogState setter; DisplayDialog turns OK or Cancel back into None
        /// on its next call.
        /// </summary>
        static DialogState m_DialogState = DialogState.None;
        /// <summary>
        /// Both flags start true, which counts as idle; a load sets both false, Internal_Unload
        /// sets m_UnloadDone back to true and Internal_Reset sets m_ResetDone back to true.
        /// </summary>
        static bool m_ResetDone = true;
        static bool m_UnloadDone = true;

        /// <summary>
        /// Set by the first Manager to run Start and cleared in OnDestroy and Internal_Reset; it
        /// decides which component survives as the single manager.
        /// </summary>
        internal static Manager instance;

        /// <summary>
        /// The Obsolete attribute with error set to true makes any use of this property a compile
        /// error, so callers have to read startMode.
        /// </summary>
        [Obsolete("using Manager.startMode", true)]
        public static bool isRemote { get; private set; }
        /// <summary>
        /// 推荐选购户型开启
        /// </summary>
        public static bool showChoose { get; internal set; }

        /*竖屏分辨率*/
        public static int portraitWidth { get; private set; }
        public static int portraitHeight { get; private set; }

        public static bool isDone { get; private set; }/*初始化加载完成*/
        public static string projectName { get; private set; }
        public static string locationMap { get; set; }/*地理位置图片名*/
        public static string projectID { get; private set; }/*户型ID*/
        public static string userID { get; private set; }/*用户（置业顾问）ID*/
        public static UserType userType { get; private set; }/*相应的身份为置业顾问，观众，其他共享这个全息会话的人员*/
        /// <summary>
        /// True only when the mobileNetworkDownload field of the load JSON reads exactly "1".
        /// </summary>
        public static bool mobileNetworkDownload { get; private set; }/*是否允许使用移动网络*/
        /// <summary>
        /// Remote only when the optional isRemote field reads "1"; a missing field or any other
        /// value gives Normal, and Internal_Unload sets it back to Normal.
        /// </summary>
        public static StartMode startMode { get; private set; }/*启动模式*/
        public static string frameworkVersion { get; internal set; }/*框架版本*/
        public static string remoteServer { get; private set; }/*全息会话区域*/
        public static string remoteUserID { get; private set; }/*远程用户ID*/

        /// <summary>
        /// 显示模式
        /// </summary>
        public static DisplayMode displayMode
        {
            // Returns the stored mode only; reading it does not raise changeDisplayModeEvent.
            get
            {
                return m_DisplayMode;
            }
            set
            {
                // Setting the same mode again returns early, so handlers run only on a real
                // change.
                if (m_DisplayMode == value)
                    return;
                // The event fires before the field is updated, so a handler that reads displayMode
                // still sees the previous mode and gets the new one as its argument.
                if (changeDisplayModeEvent != null)
                    changeDisplayModeEvent(value);
                m_DisplayMode = value;
            }
        }
        public static DialogState dialogState
        {
            get
            {
                return m_DialogState;
            }
            // Only the assembly can set this, which is how a finished dialog reports OK or Cancel
            // back to the load coroutines.
            internal set
            {
                m_DialogState = value;
            }
        }

        /// <summary>
        /// 当前选中的户型类型名称
        /// </summary>
        public static string activeRoomTypeName { get; internal set; }
        /// <summary>
        /// 当前选中的户型类型数据
        /// </summary>
        public static RoomTypeData activeRoomTypeData
        {
            get
            {
                // Resolved from Data by name on each read, not cached, so it follows
                // activeRoomTypeName at once and depends on what Data holds at that moment.
                return Data.GetRoomTypeData(activeRoomTypeName);
            }
        }

        /// <summary>
        /// 当前选中的楼栋名称
        /// </summary>
        public static string activeBuildName { get; internal set; }
        /// <summary>
        /// 当前选中的楼栋数据
        /// </summary>
        public static BuildData activeBuildData
        {
            get
            {
                return Data.GetBuildData(activeBuildName);
            }
        }
        /// <summary>
        /// Looks up the active build inside the active room type's buildList rather than the global
        /// build data, so the same name can give a different object than activeBuildData.
        /// </summary>
        public static BuildData activeBuildDataOfRoomType
        {
            get
            {
                // Any exception, such as a null activeRoomTypeData or no build with a matching
                // name, which makes First throw, gives null instead.
                try
                {
                    return activeRoomTypeData.buildList.First((b) => {
                        return b.name == activeBuildName;
                    });
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 当前选中的栋座名称
        /// </summary>
        public static string activeUnitName { get; internal set; }
        /// <summary>
        /// 当前选中的栋座数据
        /// </summary>
        public static BuildData.Unit activeUnitData
        {
            // Chains through activeBuildData, so an empty or unknown build name gives null here as
            // well.
            get
            {
                try
                {
                    return activeBuildData.units.First((u) => {
                        return u.name == activeUnitName;
                    });
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Same unit lookup as activeUnitData, but inside the room type's copy of the build.
        /// </summary>
        public static BuildData.Unit activeUnitDataOfRoomType
        {
            get
            {
                try
                {
                    return activeBuildDataOfRoomType.units.First((u) => {
                        return u.name == activeUnitName;
                    });
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 当前选中的房间门牌
        /// </summary>
        public static string activeRoomNumber { get; internal set; }
        /// <summary>
        /// 当前选中的房间数据
        /// </summary>
        public static RoomData activeRoomData
        {
            // Needs the whole chain of build, unit and room number to resolve; any break in it
            // gives null.
            get
            {
                try
                {
                    return activeUnitData.rooms.First((r) => {
                        return r.number == activeRoomNumber;
                    });
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Room lookup through the room type's build and unit rather than the global build data.
        /// </summary>
        public static RoomData activeRoomDataOfRoomType
        {
            get
            {
                try
                {
                    return activeUnitDataOfRoomType.rooms.First((r) => {
                        return r.number == activeRoomNumber;
                    });
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 当前选中的户型
        /// </summary>
        public static Room activeRoom
        {
            // Indexes main.roomGroup first by room type name, then by floor.
            get
            {
                // Any exception from the lookup, including a null main after Unload, gives null.
                try
                {
                    return main.roomGroup[activeRoomTypeName][activeFloor];
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 当前选中的楼层
        /// </summary>
        public static RoomFloor activeFloor { get; set; }

        /// <summary>
        /// IOS渠道
        /// </summary>
        public static bool iosVerify { get; private set; }
        /// <summary>
        /// Set only from inside the assembly.
        /// </summary>
        public static bool activeVR { get; internal set; }
        /// <summary>
        /// NUI引用
        /// </summary>
        public static NUI nui { get; set; }
        /// <summary>
        /// 场景引用
        /// </summary>
        public static Main main { get; internal set; }
        /// <summary>
        /// Prefabs引用
        /// </summary>
        public static Prefabs prefabs { get; internal set; }
        /// <summary>
        /// 配置信息引用
        /// </summary>
        public static Settings settings { get; internal set; }

        /// <summary>
        /// 显示对话框
        /// <para>message:提示消息</para>
        /// <para>ok:确定按钮文字</para>
        /// <para>cancel:撤销按钮文字</para>
        /// </summary>
        public static void DisplayDialog(string message, string ok, string cancel)
        {
            // A finished dialog is put back to None here so a new one can open.
            if (m_DialogState == DialogState.Cancel || m_DialogState == DialogState.OK)
                m_DialogState = DialogState.None;
            // While a dialog is still open the call only logs an error: the state stays Wait and
            // no second dialog is shown.
            if (m_DialogState == DialogState.Wait)
                UDebug.LogError("DisplayDialog已经被启用，并在等待中,必须等待该次完成才能继续调用");
            if (m_DialogState == DialogState.None)
            {
                // The dialog is shown through ExternalCall and the state becomes Wait until
                // something sets dialogState to OK or Cancel.
                ExternalCall.DisplayDialog(message, ok, cancel);
                m_DialogState = DialogState.Wait;
            }
        }

        /// <summary>
        /// Shorthand for closing with CloseRemoteState.Normal.
        /// </summary>
        public static void CloseRemote()
        {
            CloseRemote(CloseRemoteState.Normal);
        }

        /// <summary>
        /// 关闭全息会话
        /// </summary>
        public static void CloseRemote(CloseRemoteState state)
        {
            // Runs as a coroutine so closeRemoteEvent handlers can finish before the outside close
            // is requested.
            UCoroutine.Start(Internal_CloseRemote(state));
        }
        /// <summary>
        /// 分享房间
        /// <param name="roomID">房间ID</param>
        /// </summary>
        public static void ShareRoom(string roomID)
        {
            // Passes the id straight to ExternalCall with no check here.
            ExternalCall.ShareRoom(roomID);
        }
        /// <summary>
        /// 打开规划
        /// <param name="roomID">房间ID</param>
        /// </summary>
        public static void OpenPlan(string roomID)
        {
            // Passes the id straight to ExternalCall with no check here.
            ExternalCall.OpenPlan(roomID);
        }
        /// <summary>
        /// 加载（开始）
        /// <para>info:加载信息</para>
        /// </summary>
        public static void Load(string info)
        {
            UDebug.Log("Load(info):" + info);
            // Returns at once; the work happens in Internal_Load, which may first wait for an
            // earlier session's Unload and Reset.
            UCoroutine.Start(Internal_Load(info));
        }
        /// <summary>
        /// 加载推荐户型（开始）
        /// <para>info:加载信息</para>
        /// </summary>
        public static void LoadOfRoomType(string info)
        {
            UDebug.Log("LoadOfRoomType(info):" + info);
            // Like Load, but Internal_LoadOfRoomType also opens the room chosen by the roomID and
            // roomFloor fields of the JSON.
            UCoroutine.Start(Internal_LoadOfRoomType(info));
        }
        /// <summary>
        /// 横屏
        /// </summary>
        public static void Landscape()
        {
            // Sets the orientation first, then stops rotation on main when a scene reference
            // exists, then notifies local handlers and finally ExternalCall.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            if (main != null)
                main.StopRotate();
            if (landscapeEvent != null)
                landscapeEvent();
            ExternalCall.Landscape();
        }
        /// <summary>
        /// 竖屏
        /// </summary>
        public static void Portrait()
        {
            // Mirrors Landscape: portrait orientation, rotation started on main when it exists,
            // then handlers and ExternalCall.
            Screen.orientation = ScreenOrientation.Portrait;
            if (main != null)
                main.StartRotate();
            if (portraitEvent != null)
                portraitEvent();
            ExternalCall.Protrait();
        }
        /// <summary>
        /// 呼叫Intro
        /// </summary>
        public static void CallIntro()
        {
            // Only forwards to ExternalCall; introEvent is not raised here.
            ExternalCall.Intro();
        }
        /// <summary>
        /// 呼叫Supports
        /// </summary>
        public static void CallSupports()
        {
            ExternalCall.Supports();
        }
        /// <summary>
        /// 呼叫Roads
        /// </summary>
        public static void CallRoads()
        {
            ExternalCall.Roads();
        }
        /// <summary>
        /// 呼叫推荐户型
        /// </summary>
        public static void CallRoomType()
        {
            // An empty string is passed where the overload below passes a specific id.
            ExternalCall.RoomType(string.Empty);
        }
        /// <summary>
        /// 呼叫指定ID的推荐户型
        /// </summary>
        public static void CallRoomType(string id)
        {
            ExternalCall.RoomType(id);
        }
        /// <summary>
        /// 复位到初始可用状态
        /// </summary>
        public static void Reset()
        {
            // Returns when Reset has already completed since the last load, so calling it twice
            // does no harm.
            if (m_ResetDone)
                return;
            // When the session has not been unloaded yet, Unload is started first; Internal_Reset
            // then waits for it to finish.
            if (!m_UnloadDone)
                Unload();
            UCoroutine.Start(Internal_Reset());
        }
        /// <summary>
        /// 卸载
        /// </summary>
        public static void Unload()
        {
            // Starts the teardown each time it is called; the coroutine itself does not check
            // whether an unload is already running.
            UCoroutine.Start(Internal_Unload());
        }

        static IEnumerator Internal_CloseRemote(CloseRemoteState state)
        {
            // Handlers get the close state and are awaited as a coroutine through UTools.Execute
            // before anything else happens.
            if (closeRemoteEvent != null)
                yield return UCoroutine.Start(UTools.Execute(closeRemoteEvent, state));
            // Waits one more frame so the handlers' changes settle before ExternalCall closes the
            // session.
            yield return new WaitForEndOfFrame();
            ExternalCall.CloseRemote(state);
        }

        static IEnumerator Internal_Reset()
        {
            // Waits frame by frame until Internal_Unload has set m_UnloadDone.
            while (!m_UnloadDone)
                yield return new WaitForEndOfFrame();
            // Cleared before the scene load so a Manager that appears after the load is not
            // destroyed as a duplicate in Start or LateUpdate.
            instance = null;
            // Non-additive load of the start scene, which replaces the scenes loaded so far.
            yield return Application.LoadLevelAsync(Config.startSceneIndex);
            yield return new WaitForEndOfFrame();
            // Set only after the scene has loaded and a frame has passed, which lets a waiting
            // Load go ahead.
            m_ResetDone = true;
        }

        static IEnumerator Internal_LoadOfRoomType(string info)
        {
            // Waits until any earlier session has finished both Unload and Reset; after startup
            // both flags are true and this loop is skipped.
            while (!m_UnloadDone || !m_ResetDone)
                yield return new WaitForEndOfFrame();
            // Marks the session as active so a later load waits and Reset knows it has work to do.
            m_ResetDone = false;
            m_UnloadDone = false;

            // The fields from projectID to portraitHeight are read without a guard; the later ones
            // are optional and fall back to defaults in their catch blocks.
            var data = LitJson.JsonMapper.ToObject(info);

            projectID = data["projectID"].ToString();
            projectName = data["projectName"].ToString();

            Config.url = data["dataServer"].ToString();
            showChoose = true;
            // Ensures a trailing slash so paths can be appended; for example "a/b" becomes "a/b/"
            // while "a/b/" stays as it is.
            if (!Config.url.EndsWith("/"))
                Config.url += "/";//格式化URL

            mobileNetworkDownload = data["mobileNetworkDownload"].ToString() == "1";
            userID = data["userID"].ToString();
            // userType and the portrait size must be integer strings; "2" becomes (UserType)2.
            userType = (UserType)int.Parse(data["userType"].ToString());
            portraitWidth = int.Parse(data["portraitWidth"].ToString());
            portraitHeight = int.Parse(data["portraitHeight"].ToString());

            try { remoteUserID = data["remoteUserID"].ToString(); }
            catch { remoteUserID = string.Empty; }
            try { startMode = data["isRemote"].ToString() == "1" ? StartMode.Remote : StartMode.Normal; }
            catch { startMode = StartMode.Normal; }

            try { remoteServer = data["remoteServer"].ToString(); }
            catch { remoteServer = string.Empty; }

            // Debug output stays on when the debug field is missing.
            try { UDebug.show = data["debug"].ToString() == "1"; }
            catch { UDebug.show = true; }

            try { iosVerify = data["hideShare"].ToString() == "1"; }
            catch { iosVerify = false; }

            // The cache is set up for the project before timing starts, so the logged load time
            // does not include it.
            yield return UCoroutine.Start(Cache.Init(projectID));

            float t = Time.time;
            // Waits until the UI scene has assigned the static nui reference.
            while (nui == null)
                yield return new WaitForEndOfFrame();

            if (startLoadEvent != null)
                startLoadEvent();

            yield return UCoroutine.Start(nui.Init());
            // Input is blocked during the download and is turned back on below according to the
            // start mode.
            UControls.canCtrl = false;

        // The retry label starts over from NetDataManager.Init, so a retry repeats init,
        // beginLoadEvent and the whole download.
        retry:
            yield return UCoroutine.Start(NetDataManager.Init(projectID));
            if (beginLoadEvent != null)
                yield return UCoroutine.Start(UTools.Execute(beginLoadEvent));
            // The download handle is kept so that OK in the error dialog can stop it before the
            // retry.
            var cor = UCoroutine.Start(NetDataManager.Load(projectID));
            while (!NetDataManager.isDone)
            {
                // Reports progress each frame while the download runs; after it is done,
                // Progress(1f) below reports completion.
                Progress(NetDataManager.progress);
                yield return new WaitForEndOfFrame();//下载数据
            }
            if (!string.IsNullOrEmpty(NetDataManager.error))
            {
                // Only OK text is given and cancel is empty; the loop below polls dialogState
                // every frame.
                DisplayDialog("初始化出错，请检查您的网络.", "确定", string.Empty);
                while (true)
                {
                    switch (dialogState)
                    {
                        case DialogState.Wait: yield return new WaitForEndOfFrame(); continue;
                        // Cancel, or an Unload that cleared the dialog (None), ends the load here.
                        case DialogState.None: case DialogState.Cancel: yield break;
                        // OK stops the old download, switches NetDataManager to offline and starts
                        // over at retry.
                        case DialogState.OK: UCoroutine.Stop(cor); NetDataManager.offline = true; goto retry;
                    }
                }
            }

            // Always reports full progress once the download finished without an error.
            Progress(1f);

            // In a remote session only the property consultant gets control and the gyro is not
            // set up; in a normal session the gyro is set up and control is on.
            if (startMode == StartMode.Remote)
                UControls.canCtrl = userType == UserType.PropertyConsultant; // 当全息会话且身份是置业顾问可以控制
            else
            {
                Gyro.Init();
                UControls.canCtrl = true;
            }

            // Set before endLoadEvent runs, so its handlers already see the load as done.
            isDone = true;//初始化加载完成

            if (endLoadEvent != null)
                yield return UCoroutine.Start(UTools.Execute(endLoadEvent));

            // Opens the room type list by invoking the first landscape page's roomType button as
            // if it were clicked.
            nui.landscape.first.buttons.roomType.onClick.Invoke();
            yield return new WaitForEndOfFrame();

            bool createDone = false;
            nui.landscape.second.buttons.onCreateDone += () => { createDone = true; };
            while (createDone)
                yield return new WaitForEndOfFrame();
            // Turns on the list button whose GetID for the floor from the roomFloor field equals
            // the roomID field; these fields are read without a guard.
            nui.landscape.second.buttons.list.First((btn) =>
            {
                return btn.data.GetID((RoomFloor)int.Parse(data["roomFloor"].ToString())) == data["roomID"].ToString();
            }).isOn = true;

            yield return new WaitForEndOfFrame();
            // Opens the detail view for the selected room, then waits each frame until Loading
            // reports nothing is loading.
            nui.landscape.second.func.detail.onClick.Invoke();//触发详细信息按钮
            yield return new WaitForEndOfFrame();
            while (Loading.isLoading)
                yield return new WaitForEndOfFrame();
            // Raised only after the detail view has finished loading.
            if (loadDoneEvent != null)
                loadDoneEvent();//载入完成后开始执行回调
            yield return new WaitForEndOfFrame();
            // Linear fog from 600 units, where it begins, to 1500 units, where it is full.
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogStartDistance = 600.0f;
            RenderSettings.fogEndDistance = 1500.0f;
            // Reports completion outside, then logs the seconds since t, which includes the wait
            // for nui and the download.
            ExternalCall.LoadDone();
            UDebug.Log("加载用时：" + (Time.time - t));
        }

        static IEnumerator Internal_Load(string info)
        {
            // Same sequence as Internal_LoadOfRoomType up to endLoadEvent, but no room is opened
            // afterwards.
            while (!m_UnloadDone || !m_ResetDone)
                yield return new WaitForEndOfFrame();
            // Marks the session as active; both flags stay false until Unload and Reset run, even
            // if the load ends early at the error dialog.
            m_ResetDone = false;
            m_UnloadDone = false;

            // The fields from projectID to portraitHeight are read without a guard; the later ones
            // are optional and fall back to defaults in their catch blocks.
            var data = LitJson.JsonMapper.ToObject(info);

            projectID = data["projectID"].ToString();
            projectName = data["projectName"].ToString();

            Config.url = data["dataServer"].ToString();
            showChoose = true;
            // Adds a trailing slash when missing, so "a/b" becomes "a/b/".
            if (!Config.url.EndsWith("/"))
                Config.url += "/";//格式化URL

            mobileNetworkDownload = data["mobileNetworkDownload"].ToString() == "1";
            userID = data["userID"].ToString();
            userType = (UserType)int.Parse(data["userType"].ToString());
            portraitWidth = int.Parse(data["portraitWidth"].ToString());
            portraitHeight = int.Parse(data["portraitHeight"].ToString());

            try { remoteUserID = data["remoteUserID"].ToString(); }
            catch { remoteUserID = string.Empty; }
            try { startMode = data["isRemote"].ToString() == "1" ? StartMode.Remote : StartMode.Normal; }
            catch { startMode = StartMode.Normal; }

            try { remoteServer = data["remoteServer"].ToString(); }
            catch { remoteServer = string.Empty; }

            try { UDebug.show = data["debug"].ToString() == "1"; }
            catch { UDebug.show = true; }

            try { iosVerify = data["hideShare"].ToString() == "1"; }
            catch { iosVerify = false; }

            // Cache setup comes before timing starts, so the logged time does not include it.
            yield return UCoroutine.Start(Cache.Init(projectID));

            float t = Time.time;
            // Waits until nui has been assigned.
            while (nui == null)
                yield return new WaitForEndOfFrame();

            if (startLoadEvent != null)
                startLoadEvent();

            yield return UCoroutine.Start(nui.Init());
            UControls.canCtrl = false;

        // Jumped back to after the user confirms the error dialog with OK.
        retry:
            yield return UCoroutine.Start(NetDataManager.Init(projectID));
            if (beginLoadEvent != null)
                yield return UCoroutine.Start(UTools.Execute(beginLoadEvent));
            // Kept so the download can be stopped before a retry.
            var cor = UCoroutine.Start(NetDataManager.Load(projectID));
            while (!NetDataManager.isDone)
            {
                Progress(NetDataManager.progress);
                yield return new WaitForEndOfFrame();//下载数据
            }
            if (!string.IsNullOrEmpty(NetDataManager.error))
            {
                // Only OK text is given; the loop below waits for the outcome.
                DisplayDialog("初始化出错，请检查您的网络.", "确定", string.Empty);
                while (true)
                {
                    switch (dialogState)
                    {
                        case DialogState.Wait: yield return new WaitForEndOfFrame(); continue;
                        // Cancel, or an Unload that cleared the dialog (None), ends the load here.
                        case DialogState.None: case DialogState.Cancel: yield break;
                        // Stops the old download, switches to offline and repeats the whole data
                        // phase.
                        case DialogState.OK: UCoroutine.Stop(cor); NetDataManager.offline = true; goto retry;
                    }
                }
            }

            Progress(1f);

            // The remote rule gives control only to a property consultant; a normal start sets up
            // the gyro and allows control.
            if (startMode == StartMode.Remote)
                UControls.canCtrl = userType == UserType.PropertyConsultant; // 当全息会话且身份是置业顾问可以控制
            else
            {
                Gyro.Init();
                UControls.canCtrl = true;
            }

            // Set before endLoadEvent so its handlers see the load as done.
            isDone = true;//初始化加载完成

            if (endLoadEvent != null)
                yield return UCoroutine.Start(UTools.Execute(endLoadEvent));

            // Raised right after endLoadEvent, since no room is opened in this path.
            if (loadDoneEvent != null)
                loadDoneEvent();//载入完成后开始执行回调
            yield return new WaitForEndOfFrame();
            // Linear fog from 600 to 1500 units, as in the room type load.
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogStartDistance = 600.0f;
            RenderSettings.fogEndDistance = 1500.0f;
            ExternalCall.LoadDone();
            UDebug.Log("加载用时：" + (Time.time - t));
        }

        static IEnumerator Internal_Unload()
        {
            // The scene's own unload is awaited first, while main and the other references are
            // still set.
            if (main != null)
                yield return UCoroutine.Start(main.Unload());
            main = null;
            nui = null;
            // prefabs and settings are destroyed immediately and their references set to null, so
            // nothing can reach them after this.
            DestroyImmediate(prefabs);
            DestroyImmediate(settings);
            prefabs = null;
            settings = null;
            // Any open dialog state is dropped; a load still waiting on its error dialog sees None
            // and stops.
            dialogState = DialogState.None;
            isDone = false;
            startMode = StartMode.Normal;
            remoteUserID = string.Empty;
            userID = string.Empty;
            projectName = string.Empty;
            projectID = string.Empty;
            locationMap = string.Empty;
            mobileNetworkDownload = false;
            userType = UserType.Visitor;
            activeUnitName = string.Empty;
            activeRoomTypeName = string.Empty;
            activeRoomNumber = string.Empty;
            activeBuildName = string.Empty;
            // Together with the names above this clears the whole active selection, so the active
            // getters return null or empty results.
            activeFloor = RoomFloor.None;
            m_DisplayMode = DisplayMode.Normal;
            // Every event is set to null, so subscribers have to register again for the next
            // session.
            startLoadEvent = null;
            closeRemoteEvent = null;
            beginLoadEvent = null;
            changeDisplayModeEvent = null;
            downloadProgressEvent = null;
            loadDoneEvent = null;
            introEvent = null;
            supportsEvent = null;
            roadsEvent = null;
            roomTypeEvent = null;
            openRoomTypeEvent = null;
            portraitEvent = null;
            landscapeEvent = null;
            endLoadEvent = null;
            Loading.Clear();
            Data.Clear();
            // Downloaded content is released before unused assets are unloaded, so assets it held
            // can be freed in the same pass.
            DLManager.UnloadAll();
            yield return Resources.UnloadUnusedAssets();
            yield return new WaitForEndOfFrame();
            // Set only at the very end, which lets Internal_Reset and any waiting load go ahead,
            // and then the outside is told.
            m_UnloadDone = true;
            ExternalCall.UnloadDone();
        }

        static void Progress(float value)
        {
            // Does nothing when no handler is registered.
            if (downloadProgressEvent != null)
                downloadProgressEvent(value);
        }

        IEnumerator Start()
        {
            // Only the first Manager becomes the instance; a duplicate removes itself at Start and
            // loads no scene, and LateUpdate catches one that shows up later.
            if (instance != this)
            {
                if (instance == null)
                    instance = this;
                else
                {
                    Destroy(this);
                    UDebug.LogWarning(string.Format("{0}.MMannager be destroyed,because MMannager has been added on {1}(GameObject).", name, instance.name));
                    yield break;
                }
            }

            // Caps the frame rate at 30, then loads the UI scene and then the VR scene additively,
            // each awaited in that order.
            Application.targetFrameRate = 30;
            yield return Application.LoadLevelAdditiveAsync(Config.uiSceneIndex);
            yield return Application.LoadLevelAdditiveAsync(Config.vrSceneIndex);
            yield return new WaitForEndOfFrame();
            // Reported only after both scenes have loaded and one frame has passed.
            ExternalCall.Ready();
        }

        void LateUpdate()
        {
            // Removes only this component, not its GameObject, when another Manager already holds
            // instance.
            if (instance != null && instance != this)
            {
                Destroy(this);
                UDebug.LogWarning(string.Format("{0}.Mannager be destroyed,because Mannager has been added on {1}(GameObject).", name, instance.name));
            }
        }

        void OnDestroy()
        {
            // The static instance is cleared when the registered Manager goes, so a later Manager
            // can register; a destroyed duplicate leaves it alone.
            if (instance == this)
                instance = null;
        }
    }
}
