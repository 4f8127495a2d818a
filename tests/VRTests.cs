// VR mode and voice commands: the VR button after a sample load enters VR, the 2D back leaves it, gaze
// buttons and toggles, the levels, the heads and the player, and the Speech_* messages. The placeholder VR
// scene holds blank stand-ins; what a job needs beyond them is built here as the VR scene would hold it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using VELNELIA.VALDEZO;
using VELNELIA.VALDEZO.UI;
using VELNELIA.VALDEZO.VR;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Each test builds its own VR fixture in a using block, so the session and data server are
    /// released even when an assertion throws. The tests read and write static state on Manager,
    /// such as displayMode, activeRoomTypeName and roomGroup.
    /// </summary>
    public class VRTests
    {
        // A loaded sample in landscape, then frames of a fixed 1/60 s; Dispose unloads and stops the data server.
        sealed class VR : IDisposable
        {
            /// <summary>
            /// The server is created by a field initializer, which runs before the constructor
            /// body, so Dispose can call server.Dispose even when new Session() throws.
            /// </summary>
            public readonly DataServer server = new DataServer();
            /// <summary>
            /// Assigned only in the constructor. It stays null if new Session() throws, which is
            /// why Dispose checks it before disposing.
            /// </summary>
            public readonly Session s;
            /// <summary>
            /// Null until Setup finds the VRManager after the sample has loaded.
            /// </summary>
            public VRManager vm;

            public VR()
            {
                // A failing setup disposes what it started: the data server and the session.
                try { s = new Session(); Setup(); }
                catch { Dispose(); throw; }
            }

            /// <summary>
            /// Each Send is followed by a WaitFor on its reply, so landscape is requested only
            /// after the load is done. A false from WaitFor fails the Assert, which throws into the
            /// constructor's catch.
            /// </summary>
            void Setup()
            {
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                s.Send("MessageReceiver Landscape");
                Assert.True(s.WaitFor("unityLandscape"));
                // With a fixed step of 1/60 s, frame counts in the tests map directly to time:
                // Frames(30) is 0.5 s and Frames(80) is about 1.33 s. Dispose sets it back to 0.
                EngineLoop.fixedDeltaTime = 1.0 / 60;
                vm = Object.FindObjectOfType<VRManager>();
                // The placeholder sand table's camera rig holds no camera; the scene's has one.
                var cam = (Transform)Field(typeof(UControls), "m_CamTrans").GetValue(Manager.main.controls);
                // The camera is added only when it is absent, so a rig that already carries one
                // keeps it.
                if (cam.GetComponent<Camera>() == null) cam.gameObject.AddComponent<Camera>();
                // One head as the scene has it: the UI head, the stereo head and the player's controller.
                var p = vm.vrPlayer;
                // The UI head, the stereo head model and the CharacterController are wired into
                // the player's controls before any test taps VR. The gyro, zoom and walk tests
                // read all three.
                p.vrControl.headUI = p.vrHeadUI;
                // m_Head and m_Character are not public, so they are set through Field with the
                // declaring type VRControls.
                Field(typeof(VRControls), "m_Head").SetValue(p.vrControl, p.vrHeadModel);
                Field(typeof(VRControls), "m_Character").SetValue(p.vrControl, p.GetComponent<CharacterController>());
            }

            /// <summary>
            /// Finds the NUIVR button and clicks it, then advances two frames before the caller
            /// asserts on the new mode.
            /// </summary>
            public void Tap()
            {
                var button = Object.FindObjectOfType<NUIVR>();
                Assert.NotNull(button);
                // ExecuteEvents.Execute calls the object's IPointerClickHandler directly, with no
                // raycast, so where the button sits on screen does not matter.
                ExecuteEvents.Execute(button.button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                s.Frames(2);
            }

            /// <summary>
            /// The fixed step is reset first, then the session is disposed before the server it
            /// talks to.
            /// </summary>
            public void Dispose()
            {
                EngineLoop.fixedDeltaTime = 0;
                if (s != null) s.Dispose();
                server.Dispose();
            }
        }

        /// <summary>
        /// Looks up instance fields, public or not, on exactly type t. Private fields declared on a
        /// base type are not found this way, so callers pass the declaring type. It returns null
        /// when no field matches, and Make relies on that.
        /// </summary>
        static FieldInfo Field(Type t, string name)
        {
            return t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        // A component on a new object under parent, its fields set before it wakes, as the scene holds it.
        static T Make<T>(Component parent, VRManager vm, Vector3 localPos, Action<T> set = null) where T : Component
        {
            // The object starts inactive, so AddComponent does not run Awake or OnEnable before
            // the fields are set.
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            // worldPositionStays false keeps localPos relative to the parent, so (0, 0, 5) under
            // the player means 5 ahead of it.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPos;
            var c = go.AddComponent<T>();
            // The ?. skips types on which this lookup finds no vrManager field, so Make also works
            // for components that have none.
            Field(typeof(T), "vrManager")?.SetValue(c, vm);
            set?.Invoke(c);
            // Activation runs Awake and OnEnable only now, with vrManager and the caller's fields
            // already in place.
            go.SetActive(true);
            return c;
        }

        // Holds the phone so that the gyroscope turns the head to pitch/yaw (Android attitude, right-handed).
        static void Look(float pitch, float yaw)
        {
            // For Look(90, 0), c is Inverse(Euler(90,0,0)) * Euler(90,0,0), which is identity. The
            // attitude is then (0, 0, -0, -1), the same rotation as the identity attitude that the
            // gyro test expects to look straight down.
            Quaternion c = Quaternion.Inverse(Quaternion.Euler(90, 0, 0)) * Quaternion.Euler(pitch, yaw, 0);
            // Negating z and w converts c into the attitude handedness noted above. Together with
            // the -90° x offset in c, this makes Look(0, 0) face straight ahead.
            Input.gyro.attitude = new Quaternion(c.x, c.y, -c.z, -c.w);
        }

        /// <summary>
        /// Each call leaves a new "view" object in the scene. It sets a target position, a
        /// horizontal angle and a distance, aimed at the main controls.
        /// </summary>
        static UControlsSet View(Vector3 pos, float angleHA, float distance)
        {
            var set = new GameObject("view").AddComponent<UControlsSet>();
            set.data.tgtPos = pos;
            set.data.angleHA = angleHA;
            set.data.distance = distance;
            set.target = Manager.main.controls;
            return set;
        }

        // Room type "A" of the sample with one room on F1, made active, as a load with rooms leaves it.
        static Room ActiveRoom()
        {
            var go = new GameObject("RoomA");
            // The object is left inactive. The room becomes active only in Manager's sense,
            // through the type name and floor set below.
            go.SetActive(false);
            var room = go.AddComponent<Room>();
            // Walk view: position (1,1,1), facing yaw 90. The level and walk tests assert this
            // position, and the gyro test uses the 90° heading.
            Field(typeof(Room), "m_WalkView").SetValue(room, View(new Vector3(1, 1, 1), 90, 0));
            // Overlook view: position (0,5,0), distance 12. The level test checks both values
            // after SwitchToRoomOverlook.
            Field(typeof(Room), "m_OverLookView").SetValue(room, View(new Vector3(0, 5, 0), 0, 12));
            Field(typeof(Room), "m_SizeView").SetValue(room, View(new Vector3(0, 5, 0), 0, 20));
            Field(typeof(Room), "m_Size").SetValue(room, new GameObject("size"));
            Field(typeof(Room), "m_Ctrls").SetValue(room, Manager.main.controls);
            // The trigger names are what the speech test looks up. Speech_Livingroom lands on t1
            // at (2,1,0), and Speech_Bedroom lands on t2 at (4,1,0).
            var t1 = View(new Vector3(2, 1, 0), 0, 0); t1.name = "客厅";
            var t2 = View(new Vector3(4, 1, 0), 0, 0); t2.name = "主卧";
            // The order matters: in the level test, the walk's position toggle moves to (4,1,0),
            // the second entry.
            Field(typeof(Room), "m_Triggers").SetValue(room, new[] { t1, t2 });
            var group = new RoomGroup();
            group[RoomFloor.F1] = room;
            Field(typeof(RoomGroup), "m_TypeView").SetValue(group, View(Vector3.zero, 0, 80));
            Manager.main.roomGroup.Add("A", group);
            Manager.activeRoomTypeName = "A";
            Manager.activeFloor = RoomFloor.F1;
            // Checks that the type name "A" and floor F1 now resolve to this room before any test
            // relies on it.
            Assert.Same(room, Manager.activeRoom);
            return room;
        }

        [Fact]
        public void VRButtonEntersVRAndTheWelcomeCloseShowsTheTriggerMenu()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                var bar = vm.vr2DUIRoot.vr3DUITipsBar;
                // The tips bar is given a close button, made with vrManager set, so the welcome
                // bar can be closed.
                var close = Make<VRButtonTipsBarClose>(bar, vm, Vector3.zero);
                bar.vrButtonClose = close;
                vr.Tap();
                Assert.Equal(DisplayMode.VR, Manager.displayMode);
                // In VR the 2D UI is fully transparent and takes no input, and the direct camera
                // control is off.
                Assert.Equal(0f, Manager.nui.canvasGroup.alpha);
                Assert.False(Manager.nui.canvasGroup.interactable);
                Assert.False(Manager.main.controls.dirCamera.enabled);
                // Entering VR also asks the activity to start speech control.
                Assert.Contains("unityInitSpeechControl", vr.s.activity.calls);
                // Landscape layer First: the overview level.
                Assert.Equal(MenuLeve.MainTotal, vm.curMenuLevel);
                Assert.True(vm.vrPlayer.gameObject.activeSelf && vm.vr2DUIRoot.gameObject.activeSelf && vm.vr3DLabelRoot.gameObject.activeSelf);
                Assert.True(bar.gameObject.activeInHierarchy);
                // The trigger menu stays hidden while the welcome bar is showing.
                Assert.False(vm.vrPlayer.vr3DUIMainMenuTrigger.gameObject.activeSelf);
                // OnGazeTimeout is called directly, which acts as a finished dwell without aiming
                // the gaze.
                close.OnGazeTimeout();
                // 80 frames (about 1.33 s) give the bar time to close before the menu is checked.
                vr.s.Frames(80);
                Assert.True(vm.vrPlayer.vr3DUIMainMenuTrigger.gameObject.activeSelf);
                Assert.False(bar.gameObject.activeSelf);
            }
        }

        [Fact]
        public void BackAndEscapeLeaveVR()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                vr.Tap();
                Assert.Equal(DisplayMode.VR, Manager.displayMode);
                // The 2D back button is clicked the same way Tap clicks the VR button.
                ExecuteEvents.Execute(vm.vr2DUIRoot.back.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                vr.s.Frames(2);
                Assert.Equal(DisplayMode.Normal, Manager.displayMode);
                // Leaving VR clears the menu level to None and brings back the 2D UI, its input
                // and the direct camera.
                Assert.Equal(MenuLeve.None, vm.curMenuLevel);
                Assert.Equal(1f, Manager.nui.canvasGroup.alpha);
                Assert.True(Manager.nui.canvasGroup.interactable && Manager.main.controls.dirCamera.enabled);
                Assert.False(vm.vrPlayer.gameObject.activeSelf || vm.vr2DUIRoot.gameObject.activeSelf || vm.vr3DLabelRoot.gameObject.activeSelf);
                // Again, and out by the device's back key.
                vr.Tap();
                Assert.Equal(DisplayMode.VR, Manager.displayMode);
                // The key is held for two frames and then released, so later frames do not see
                // Escape still pressed.
                Input.SetKey(KeyCode.Escape, true);
                vr.s.Frames(2);
                Input.SetKey(KeyCode.Escape, false);
                Assert.Equal(DisplayMode.Normal, Manager.displayMode);
                Assert.False(vm.vrPlayer.gameObject.activeSelf);
                // A reset in VR starts the new session in the normal view.
                vr.Tap();
                // A Reset while in VR must end with the new session in Normal mode once unityReady
                // arrives.
                vr.s.Send("MessageReceiver Reset");
                Assert.True(vr.s.WaitFor("unityReady"));
                Assert.Equal(DisplayMode.Normal, Manager.displayMode);
            }
        }

        [Fact]
        public void GazeFiresOnceWithProgressAndTogglesActAsAGroup()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                var p = vm.vrPlayer;
                vr.Tap();
                // The 80 frames close out the entry before the gaze checks start.
                vr.s.Frames(80);
                var trigger = p.vr3DUIMainMenuTrigger;
                trigger.Show();
                // A trigger-menu button straight ahead, 5 away, a dwell of 0.5 s.
                var button = Make<VRButtonTriggerMenu>(p, vm, new Vector3(0, 0, 5), b => b.duration = 0.5f);
                // A pitch of 60 looks down and away from the button, so 5 frames there start
                // nothing.
                Look(60, 0);
                vr.s.Frames(5);
                Assert.False(p.vr3DUIMain.gameObject.activeSelf);
                Look(0, 0);
                vr.s.Frames(15);
                var ring = p.vrHeadUI.vrCrosshairs;
                Assert.True(ring.transGazeOutRing.gameObject.activeSelf);
                // After 15 of the 30 frames, the fill is about 0.5. The range 0.3–0.6 allows a
                // frame or so of lag.
                Assert.InRange(ring.imageGazeOutRing.fillAmount, 0.3f, 0.6f);
                Assert.False(p.vr3DUIMain.gameObject.activeSelf);
                // After 35 frames of gaze in all, past the 30-frame dwell, the main menu opens and
                // the trigger menu hides.
                vr.s.Frames(20);
                Assert.True(p.vr3DUIMain.gameObject.activeSelf);
                Assert.False(trigger.gameObject.activeSelf);
                // Held on, it does not fire again; looked away and back, it does.
                p.vr3DUIMain.gameObject.SetActive(false);
                vr.s.Frames(60);
                Assert.False(p.vr3DUIMain.gameObject.activeSelf);
                // Three frames away from the button hide the progress ring. Looking back then
                // needs a full new dwell: 40 frames, more than 30.
                Look(60, 0);
                vr.s.Frames(3);
                Assert.False(ring.transGazeOutRing.gameObject.activeSelf);
                Look(0, 0);
                vr.s.Frames(40);
                Assert.True(p.vr3DUIMain.gameObject.activeSelf);
                // Two floor toggles in a group: ahead and to the right.
                button.gameObject.SetActive(false);
                var group = Make<VRToggleGroup>(p, vm, Vector3.zero);
                // A dwell of 0.2 s is 12 frames. Toggle a sits ahead at yaw 0, and b2 at (5,0,0)
                // sits to the right, at yaw 90.
                var a = Make<VRToggleRoomFloor>(p, vm, new Vector3(0, 0, 5), t => { t.group = group; t.duration = 0.2f; });
                var b2 = Make<VRToggleRoomFloor>(p, vm, new Vector3(5, 0, 0), t => { t.group = group; t.duration = 0.2f; });
                vr.s.Frames(20);
                Assert.True(a.Value);
                Look(0, 90);
                // Gazing at b2 for 20 frames turns it on, and the group turns a off.
                vr.s.Frames(20);
                Assert.True(b2.Value);
                Assert.False(a.Value);
                // The one on stays on while the group allows no switch-off.
                vr.s.Frames(40);
                Assert.True(b2.Value);
                group.allowSwitchOff = true;
                // Two frames looking away end the current gaze, so the look back starts a new
                // dwell that can now switch b2 off.
                Look(60, 0);
                vr.s.Frames(2);
                Look(0, 90);
                vr.s.Frames(20);
                Assert.False(b2.Value);
                // A toggle in no group, to the left, switches on and off.
                var lone = Make<VRToggleRoomFloor>(p, vm, new Vector3(-5, 0, 0), t => t.duration = 0.2f);
                Look(0, 270);
                vr.s.Frames(20);
                Assert.True(lone.Value);
                Look(60, 0);
                vr.s.Frames(2);
                Look(0, 270);
                vr.s.Frames(20);
                Assert.False(lone.Value);
            }
        }

        [Fact]
        public void FlightsBetweenHeadingsAcrossNorthTurnTheShortWay()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                var p = vm.vrPlayer;
                var total = p.vr3DUIMain.vr3DUI_MainTotal;
                // The overview's build-number toggle is supplied in the overview toggle group
                // before VR starts.
                total.toggleBuildingNumber = Make<VRToggleBuildNumbers>(total, vm, Vector3.zero, t => t.group = total.toggleGroupMainTotal);
                // The overview faces 10 degrees, the room types 350.
                Manager.main.defaultView.data.angleHA = 10;
                // The headings 10 and 350 are 20° apart across north. The long way round would be
                // 340°.
                Manager.main.roomType.view.data.angleHA = 350;
                vr.Tap();
                vr.s.Frames(80);
                // After entry the player faces the overview heading of 10.
                Assert.InRange(p.transform.eulerAngles.y, 9.9f, 10.1f);
                vr.s.Send("SpeechManager Speech_RoomType");
                vr.s.Frames(30);
                float y = p.transform.eulerAngles.y;
                // Halfway (30 frames), the yaw must lie within 10.1 below north or 10.1 above
                // 349.9. A turn through 180 would fail this check.
                Assert.True(y < 10.1f || y > 349.9f, y.ToString());
                vr.s.Frames(50);
                // After 80 frames in all, the flight has arrived at the room-type heading of 350.
                Assert.InRange(p.transform.eulerAngles.y, 349.9f, 350.1f);
                vr.s.Send("SpeechManager Speech_Back");
                vr.s.Frames(30);
                y = p.transform.eulerAngles.y;
                // Speech_Back flies back across north the same short way and ends at 10.
                Assert.True(y < 10.1f || y > 349.9f, y.ToString());
                vr.s.Frames(50);
                Assert.InRange(p.transform.eulerAngles.y, 9.9f, 10.1f);
            }
        }

        [Fact]
        public void LevelsSwitchWithTheLandscape()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                var p = vm.vrPlayer;
                var main = p.vr3DUIMain;
                var total = main.vr3DUI_MainTotal;
                // The overview toggles in their group.
                var group = total.toggleGroupMainTotal;
                total.toggleIntroduction = Make<VRToggleIntroductions>(total, vm, Vector3.zero, t => t.group = group);
                total.toggleSupports = Make<VRToggleSupports>(total, vm, Vector3.zero, t => t.group = group);
                total.toggleRoads = Make<VRToggleRoads>(total, vm, Vector3.zero, t => t.group = group);
                total.toggleBuildingNumber = Make<VRToggleBuildNumbers>(total, vm, Vector3.zero, t => t.group = group);
                vr.Tap();
                vr.s.Frames(80);
                Assert.Equal(MenuLeve.MainTotal, vm.curMenuLevel);
                main.Show();
                // The first landscape layer's buttons are checked alongside the VR toggles they
                // mirror.
                var first = Manager.nui.landscape.first.buttons;
                total.toggleIntroduction.OnGazeTimeout();
                Assert.True(first.intro.isOn && vm.vr3DLabelRoot.transIntroductions.gameObject.activeSelf);
                total.toggleRoads.OnGazeTimeout();
                Assert.True(first.roads.isOn && vm.vr3DLabelRoot.transRoads.gameObject.activeSelf);
                // Roads and the introduction share one group, so turning on roads turns off the
                // intro toggle, its landscape button and its labels.
                Assert.False(total.toggleIntroduction.Value || first.intro.isOn || vm.vr3DLabelRoot.transIntroductions.gameObject.activeSelf);
                // Room types: one VR toggle per landscape room-type button.
                var rt = main.vr3DUI_MainRoomType;
                // The room-type prefab needs a RectTransform, a child Text and the room-type
                // toggle group.
                rt.prefab = Make<VRToggleRoomType>(rt, vm, Vector3.zero, t =>
                {
                    t.gameObject.AddComponent<RectTransform>();
                    t.text = new GameObject("text").AddComponent<UnityEngine.UI.Text>();
                    t.text.transform.SetParent(t.transform, false);
                    t.group = rt.togglesGroup;
                }).gameObject;
                // The prefab is deactivated so it serves only as a template that the VR menu
                // copies.
                rt.prefab.SetActive(false);
                Field(typeof(VR3DUI_MainRoomType), "rectTrans").SetValue(rt, rt.gameObject.AddComponent<RectTransform>());
                var room = ActiveRoom();
                // The active type name is cleared, so no room type is selected until a toggle
                // picks "A".
                Manager.activeRoomTypeName = string.Empty;
                // "B" is an empty second group, giving two landscape buttons to mirror.
                Manager.main.roomGroup.Add("B", new RoomGroup());
                var second = Manager.nui.landscape.second.buttons;
                // CreateButtons is a private coroutine, so it is fetched by reflection and started
                // on the second-layer buttons. The 5 frames let it run.
                var create = (System.Collections.IEnumerator)typeof(NUI2ndButtons).GetMethod("CreateButtons", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(second, null);
                second.StartCoroutine(create);
                vr.s.Frames(5);
                // One VR toggle per group, in order "A" then "B". Each is bound to the matching
                // landscape button.
                Assert.Equal(new[] { "A", "B" }, rt.listToggleRoomType.Select(t => t.name));
                Assert.Equal(second.list.Take(2), rt.listToggleRoomType.Select(t => t.button));
                // The build-number toggle moves to the room-type level and the second landscape
                // layer, and shows the building-number labels.
                total.toggleBuildingNumber.OnGazeTimeout();
                Assert.Equal(MenuLeve.MainRoomType, vm.curMenuLevel);
                Assert.Equal(NUI.Layer.Second, Manager.nui.currentLayer);
                Assert.True(rt.gameObject.activeSelf && vm.vr3DLabelRoot.transBuildingNumbers.gameObject.activeSelf);
                rt.listToggleRoomType[0].OnGazeTimeout();
                Assert.Equal("A", Manager.activeRoomTypeName);
                Assert.True(second.list[0].isOn && rt.listToggleRoomType[0].Value);
                // Overlook of the room: its zoom range, size, walk, next viewpoint, back to overlook.
                vm.SwitchToRoomOverlook(false);
                Assert.Equal(MenuLeve.RoomOverLook, vm.curMenuLevel);
                Assert.Equal(new Vector3(0, 5, 0), p.transform.position);
                Assert.Equal(12f, p.vrControl.distance);
                // The info bar shows the active room type's info string.
                Assert.Equal(Manager.activeRoomTypeData.GetInfoString(), p.vrHeadUI.vr3DUIRoot.vr3DUIInformationBar.infoText.text);
                Assert.True(main.vr3DUI_RoomOverlook.gameObject.activeSelf);
                var size = Manager.nui.landscape.third.buttons.size;
                bool wasSize = size.isOn;
                // The overlook size toggle flips the third-layer size button, whatever state it
                // started in.
                main.vr3DUI_RoomOverlook.size.OnGazeTimeout();
                Assert.NotEqual(wasSize, size.isOn);
                main.vr3DUI_RoomOverlook.roaming.OnGazeTimeout();
                // The flight to the walk view (1,1,1) takes under 80 frames.
                vr.s.Frames(80);
                Assert.Equal(MenuLeve.RoomWalk, vm.curMenuLevel);
                Assert.Equal(new Vector3(1, 1, 1), p.transform.position);
                Assert.True(main.vr3DUI_RoomWalk.gameObject.activeSelf && !main.vr3DUI_RoomOverlook.gameObject.activeSelf);
                // At the walk level the trigger menu shows the walk button and hides zoom-in.
                Assert.True(p.vr3DUIMainMenuTrigger.buttonWalk.gameObject.activeSelf && !p.vr3DUIMainMenuTrigger.buttonZoomIn.gameObject.activeSelf);
                // The position toggle moves straight to (4,1,0), the second trigger.
                main.vr3DUI_RoomWalk.togglePosition.OnGazeTimeout();
                Assert.Equal(new Vector3(4, 1, 0), p.transform.position);
                main.vr3DUI_RoomWalk.overlook.OnGazeTimeout();
                vr.s.Frames(80);
                Assert.Equal(MenuLeve.RoomOverLook, vm.curMenuLevel);
                Assert.Equal(new Vector3(0, 5, 0), p.transform.position);
                // Back to the room types, and back to the overview.
                main.vr3DUI_RoomOverlook.back.OnGazeTimeout();
                // 200 frames, about 3.3 s, cover the flight back to the room-type level.
                vr.s.Frames(200);
                Assert.Equal(MenuLeve.MainRoomType, vm.curMenuLevel);
                Assert.True(rt.gameObject.activeSelf);
                rt.back.OnGazeTimeout();
                Assert.Equal(MenuLeve.MainTotal, vm.curMenuLevel);
                Assert.True(total.gameObject.activeSelf && !rt.gameObject.activeSelf);
                // Returning to the overview hides the building-number labels again.
                Assert.False(vm.vr3DLabelRoot.transBuildingNumbers.gameObject.activeSelf);
            }
        }

        [Fact]
        public void GyroTurnsTheHeadsZoomKeepsItsLimitsAndWalkStopsAtAWallOrASteepLook()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                var p = vm.vrPlayer;
                vr.Tap();
                vr.s.Frames(80);
                // The phone lying flat, screen up: the head looks down; held upright facing on: ahead.
                Input.gyro.attitude = Quaternion.identity;
                vr.s.Frames(2);
                // Identity is the phone lying flat, and the gaze points straight down, within
                // 1e-3.
                Assert.True(Vector3.Distance(p.vrHeadUI.gaze.direction, Vector3.down) < 1e-3f);
                Look(0, 30);
                vr.s.Frames(2);
                // A yaw of 30 turns the UI head, the 3D-label head and the head model alike.
                Assert.InRange(p.vrHeadUI.transform.localEulerAngles.y, 29.9f, 30.1f);
                Assert.InRange(p.vrControl.head3DLabel.transform.localEulerAngles.y, 29.9f, 30.1f);
                Assert.InRange(p.vrHeadModel.transform.localEulerAngles.y, 29.9f, 30.1f);
                // The overview zooms between 100 and 500.
                for (int i = 0; i < 300; i++) p.vrControl.ZoomInOrOut(false);
                Assert.Equal(500f, p.vrControl.distance);
                for (int i = 0; i < 300; i++) p.vrControl.ZoomInOrOut(true);
                Assert.Equal(100f, p.vrControl.distance);
                // Walking in the room along the head's yaw.
                ActiveRoom();
                vm.SwitchToRoomWalk(false);
                // Only layer 9 counts as wall. The wall built below is put on that layer.
                vm.vrSetting.layerMaskForWallCollider = 1 << 9;
                // The walk button sits 50 below the player and is fired by OnGazeTimeout rather
                // than by gaze.
                var walk = Make<VRButtonRoamingWalk>(p, vm, new Vector3(0, -50, 0));
                Look(0, 90);
                vr.s.Frames(2);
                Vector3 from = p.transform.position;
                walk.OnGazeTimeout();
                vr.s.Frames(30);
                Vector3 moved = p.transform.position - from;
                // The room's walk view faces yaw 90, the head turns 90 more: along -z.
                Assert.True(moved.z < -0.2f && Math.Abs(moved.x) < 1e-3f && Math.Abs(moved.y) < 1e-3f, moved.ToString());
                // A steep look stops it, a level one goes on.
                Look(60, 90);
                vr.s.Frames(2);
                from = p.transform.position;
                vr.s.Frames(10);
                Assert.Equal(from, p.transform.position);
                Look(0, 90);
                vr.s.Frames(10);
                Assert.True(p.transform.position.z < from.z);
                // A wall ahead stops it.
                var wall = new GameObject("wall") { layer = 9 };
                wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 0.1f);
                wall.transform.position = p.vrHeadModel.transform.position + new Vector3(0, 0, -0.4f);
                vr.s.Frames(2);
                from = p.transform.position;
                vr.s.Frames(10);
                Assert.Equal(from, p.transform.position);
            }
        }

        [Fact]
        public void SpeechActsOnlyInVRAsTheGazeWould()
        {
            using (var vr = new VR())
            {
                var vm = vr.vm;
                var p = vm.vrPlayer;
                var t = p.vr3DUIMainMenuTrigger;
                // The trigger menu's zoom buttons are supplied so that the zoom commands have
                // buttons to act as.
                t.buttonZoomIn = Make<VRButtonZoomIn>(t, vm, Vector3.zero);
                t.buttonZoomOut = Make<VRButtonZoomOut>(t, vm, Vector3.zero);
                var total = p.vr3DUIMain.vr3DUI_MainTotal;
                total.toggleIntroduction = Make<VRToggleIntroductions>(total, vm, Vector3.zero, x => x.group = total.toggleGroupMainTotal);
                float d = p.vrControl.distance;
                vr.s.Send("SpeechManager Speech_ZoomOut");
                vr.s.Send("SpeechManager Speech_Intro");
                vr.s.Frames(40);
                // Before Tap, in Normal mode, neither command changes the distance or the intro
                // toggle.
                Assert.Equal(d, p.vrControl.distance);
                Assert.False(total.toggleIntroduction.Value);
                vr.Tap();
                vr.s.Frames(80);
                d = p.vrControl.distance;
                vr.s.Send("SpeechManager Speech_ZoomOut");
                vr.s.Frames(40);
                // In VR, Speech_ZoomOut must raise the distance by 45 (30 × 1.5) within 0.01 after
                // 40 frames. Speech_ZoomIn brings it back to d.
                Assert.InRange(p.vrControl.distance, d + 30 * 1.5f - 0.01f, d + 30 * 1.5f + 0.01f);
                vr.s.Send("SpeechManager Speech_ZoomIn");
                vr.s.Frames(40);
                Assert.InRange(p.vrControl.distance, d - 0.01f, d + 0.01f);
                vr.s.Send("SpeechManager Speech_Intro");
                // Speech_Intro acts at once, with no frames, and also turns on the first-layer
                // intro button.
                Assert.True(total.toggleIntroduction.Value && Manager.nui.landscape.first.buttons.intro.isOn);
                // Walk-level words at the overview do nothing.
                vr.s.Send("SpeechManager Speech_Walk");
                // Walk-level commands at the overview leave the level at MainTotal.
                vr.s.Send("SpeechManager Speech_ActiveRoomFloor x");
                Assert.Equal(MenuLeve.MainTotal, vm.curMenuLevel);
                // In the room's walk: overlook, and a room by its name.
                ActiveRoom();
                vm.SwitchToRoomWalk(false);
                // The room commands move to their triggers at once, with no frames run.
                vr.s.Send("SpeechManager Speech_Bedroom");
                Assert.Equal(new Vector3(4, 1, 0), p.transform.position);
                vr.s.Send("SpeechManager Speech_Livingroom");
                Assert.Equal(new Vector3(2, 1, 0), p.transform.position);
                // At the walk level, Speech_Back flies to the overlook within 80 frames.
                vr.s.Send("SpeechManager Speech_Back");
                vr.s.Frames(80);
                Assert.Equal(MenuLeve.RoomOverLook, vm.curMenuLevel);
                // Out of VR the words do nothing again.
                vm.ChangeToNormalMode();
                vr.s.Send("SpeechManager Speech_Walk");
                vr.s.Frames(5);
                Assert.Equal(MenuLeve.None, vm.curMenuLevel);
            }
        }
    }
}
