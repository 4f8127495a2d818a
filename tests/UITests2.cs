// Jobs 5-10 of the landscape UI (walk-through, labels, compass, camera controls, start and loading
// screens, designer events), through the program's own classes; helpers from UITests.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VELNELIA.VALDEZO;
using VELNELIA.VALDEZO.UI;
using Xunit;
using static Tests.UITests;

namespace Tests
{
    /// <summary>
    /// Each test opens a Session, plus a DataServer where sample data is needed, and disposes both
    /// when the using blocks end. Loads go through UITests' Load or LoadWithRooms, which run
    /// ResetFirst so that an Unload left by an earlier test does not block the new load.
    /// </summary>
    public class UITests2
    {
        /// <summary>
        /// Builds a screen-space point for simulated mouse input, with z always 0.
        /// </summary>
        static Vector3 V(float x, float y) { return new Vector3(x, y, 0); }
        /// <summary>
        /// Returns the object a UIPlayTween animates: its tweenTarget when one is set, otherwise
        /// its own GameObject. The tests put UITweenAlpha on this object and read the CanvasGroup
        /// found there.
        /// </summary>
        static GameObject Target(UIPlayTween p) { return p.tweenTarget != null ? p.tweenTarget : p.gameObject; }
        /// <summary>
        /// Compares angles through Mathf.DeltaAngle so that wrap-around counts as near. For
        /// example, 359.8 and 0.1 differ by 0.3, which is inside the default tolerance of 0.5.
        /// </summary>
        static bool Near(float a, float b, float e = 0.5f) { return Math.Abs(Mathf.DeltaAngle(a, b)) < e; }

        /// <summary>Simulated time (0.02 s a frame) for timed fades and moves; the network waits keep real time.</summary>
        static void Timed(Action a)
        {
            // At 0.02 s a frame, 50 frames make one simulated second, so s.Frames(400) covers 8 s.
            // The finally block puts the value back to 0 even when an assertion inside the action
            // throws, so a failed test does not leave later code on fixed steps.
            EngineLoop.fixedDeltaTime = 0.02;
            try { a(); } finally { EngineLoop.fixedDeltaTime = 0; }
        }

        // 5. Walk-through: walk plays the walk view and unlocks the panel when it ends; a trigger
        // button plays its path; the building and room lists choose a flat; position flies to it
        // (layer 5); back returns to layer 4, then to layer 3.
        [Fact]
        public void WalkThroughTriggersFlatsPositionAndBack()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // LoadWithRooms swaps in BuildMain's sand table. Type A then has floors F1 and F2,
                // and F1's room carries the single UControlsSet trigger.
                LoadWithRooms(s, server);
                var l = Manager.nui.landscape;
                var shell = Build<Build>();
                // The shell is registered under "1#" in the outer mesh's buildings. Choosing
                // building "1#" and flying to a flat are what show and hide it below.
                Manager.main.outMesh.build.Add("1#", shell);
                Tap(l.first.buttons.roomType);
                Tap(F<Toggle>(l.second.buttons.list[0], "m_Toggle"));
                // Floor 1's room is taken before the double tap because opening the detail always
                // starts on F1.
                var room = Manager.main.roomGroup["A"][RoomFloor.F1];
                Tap(Manager.main.roomGroup["A"].typeBox["1#"].GetComponent<UIEventListener>(), 2);
                // One Until waits for all three conditions together, since the layer can change
                // before the floor's bundle has finished loading.
                Assert.True(Until(() => !Loading.isLoading && Manager.nui.currentLayer == NUI.Layer.Third && room.isDone), "detail never opens");

                Tap(l.third.buttons.walk);
                Assert.Equal(NUI.Layer.Fourth, Manager.nui.currentLayer);
                Assert.True(room.controls.isAutoMoving);
                // The fourth layer's panel blocks no raycasts while the walk view is auto-moving.
                // It unlocks only when that move ends.
                var panel = F<CanvasGroup>(l.fourth.buttons, "m_CanvasGroup");
                Assert.False(panel.blocksRaycasts);
                Assert.True(Until(() => panel.blocksRaycasts), "the walk view never ends");

                // Exactly one trigger button appears, coming from the UControlsSet that BuildMain
                // gave to RoomA's floor 1.
                Assert.Single(l.fourth.buttons.list);
                Tap(F<Toggle>(l.fourth.buttons.list[0], "m_Toggle"));
                Assert.True(room.controls.isAutoMoving);
                Assert.True(Until(() => !room.controls.isAutoMoving));

                // The building list fills after the walk view, so its count is polled rather than
                // read straight away.
                Assert.True(Until(() => l.fourth.buildList.list.Count == 1), "no building list");
                Tap(F<Toggle>(l.fourth.buildList.list[0], "m_Toggle"));
                Assert.Equal("1#", Manager.activeBuildName);
                // Choosing a building fills the room list with that building's flats from the
                // sample data. Index 2 is the flat numbered "201".
                Assert.True(Until(() => l.fourth.roomList.list.Count == 4), "rooms " + l.fourth.roomList.list.Count);
                Tap(F<Toggle>(l.fourth.roomList.list[2], "m_Toggle"));
                Assert.Equal("201", Manager.activeRoomNumber);
                // Choosing a flat hides the building shell.
                Assert.False(shell.gameObject.activeSelf);

                // The zoom speed is recorded here so the test can check that the trip to layer 5
                // and back leaves it unchanged.
                float speed = room.controls.speedDis;
                Tap(l.fourth.func.position);
                // Position opens layer 5. It shows the shell again along with the flat's box, then
                // flies the rig to the flat.
                Assert.Equal(NUI.Layer.Fifth, Manager.nui.currentLayer);
                Assert.True(shell.gameObject.activeSelf);
                Assert.True(room.box.activeSelf);
                Assert.True(Until(() => !room.controls.isAutoMoving), "the flight never ends");
                // The yaw expected at the end of the flight is the flat's view angle in the sample
                // data.
                Assert.True(Near(room.controls.transform.eulerAngles.y, 30), "yaw " + room.controls.transform.eulerAngles.y);

                // A double tap on the flat's box is the fifth layer's back; one more on the way back
                // leaves the zoom speed as it was.
                Tap(room.box.GetComponent<UIEventListener>(), 2);
                Assert.Equal(NUI.Layer.Fourth, Manager.nui.currentLayer);
                Tap(room.box.GetComponent<UIEventListener>(), 2);
                // The second double tap, on the way back, must not change speedDis. The test waits
                // until the move has ended and the box is hidden.
                Assert.True(Until(() => !room.controls.isAutoMoving && !room.box.activeSelf), "back never lands");
                Assert.Equal(speed, room.controls.speedDis);
                Assert.False(shell.gameObject.activeSelf);

                // The flat chosen off shows its building; the building list's none hides it again.
                Tap(F<Toggle>(l.fourth.roomList.list[2], "m_Toggle"));
                Assert.True(shell.gameObject.activeSelf);
                Tap(l.fourth.buildList.unactive);
                Assert.False(shell.gameObject.activeSelf);

                Tap(l.fourth.topbar.back);
                Assert.Equal(NUI.Layer.Third, Manager.nui.currentLayer);
                // Back to layer 3 empties the room list, so reopening the walk-through starts
                // without a chosen flat.
                Assert.Empty(l.fourth.roomList.list);
            }
        }

        // 6. Labels: each style gets its own UI label under the layer its mode and space name; it
        // shows and hides with its object; landscape keeps the label layer shown, portrait fades it
        // out after 5 s; landscape stops the sand table's turning, even after two portraits.
        [Fact]
        public void LabelsGetTheirStyleShowWithObjectAndLayerFades()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // Labels need only the plain sample load, not the rebuilt sand table.
                Load(s, server);
                var lm = Manager.nui.autoFit.labelManager;
                // Each of the three label prefabs gets a RectTransform and a 0.1 s alpha tween
                // from 0 to 1 on its tween target. This makes showing and hiding a label readable
                // as CanvasGroup alpha 1 or 0.
                foreach (var p in new Component[] { F<NUILabelNormal>(lm, "m_NormalPrefab"), F<NUILabelBuild>(lm, "m_BuildPrefab"), F<NUILabelIcon>(lm, "m_IconPrefab") })
                {
                    p.gameObject.AddComponent<RectTransform>();
                    var t = Target(F<UIPlayTween>(p, "m_PlayTween")).AddComponent<UITweenAlpha>();
                    t.from = 0; t.to = 1; t.duration = 0.1f;
                }
                var icons = F<System.Collections.Generic.List<Sprite>>(F<NUILabelIcon>(lm, "m_IconPrefab"), "m_Icons");
                // The icon prefab's sprite list gains sprites named Normal and Subway, so a label
                // whose icon is Subway can be checked by its sprite's name.
                foreach (var n in new[] { "Normal", "Subway" }) icons.Add(new Sprite { name = n });
                // One Label is built for each style, all in screen space with the Subway icon.
                // Each Label should get a UI label of the matching class.
                var labels = new[] { Label.Style.Normal, Label.Style.Build, Label.Style.Icon }.Select(st => Build<Label>(x => { x.style = st; x.space = Label.Space.Screen; x.text = st.ToString(); x.icon = Label.Icon.Subway; })).ToList();
                // Two frames let each Label create its UI label before m_Label is read.
                s.Frames(2);
                var ui = labels.Select(x => F<NUILabel>(x, "m_Label")).ToList();
                Assert.IsType<NUILabelNormal>(ui[0]);
                Assert.IsType<NUILabelBuild>(ui[1]);
                Assert.Equal("Subway", F<Image>(Assert.IsType<NUILabelIcon>(ui[2]), "m_IconImage").sprite.name);
                // Screen-space labels are parented under the label manager's mainLabelScreen.
                Assert.All(ui, u => Assert.Equal(lm.mainLabelScreen, u.transform.parent));
                Func<int, float> alpha = i => Target(F<UIPlayTween>(ui[i], "m_PlayTween")).GetComponent<CanvasGroup>().alpha;
                Assert.True(Until(() => alpha(1) == 1), "label never shows");
                // Deactivating a Label's object fades its UI label out, and reactivating fades it
                // back in. Assert.Same shows the same NUILabel is reused rather than rebuilt.
                labels[1].gameObject.SetActive(false);
                Assert.True(Until(() => alpha(1) == 0), "label never hides");
                labels[1].gameObject.SetActive(true);
                Assert.True(Until(() => alpha(1) == 1));
                Assert.Same(ui[1], F<NUILabel>(labels[1], "m_Label"));

                Timed(() =>
                {
                    s.Send("MessageReceiver Landscape");
                    Assert.True(s.WaitFor("unityLandscape"));
                    // 400 frames are 8 simulated seconds. In landscape the label layer's alpha is
                    // still 1 after that.
                    s.Frames(400);
                    Assert.Equal(1f, lm.canvasGroup.alpha);
                    s.Send("MessageReceiver Portrait");
                    Assert.True(s.WaitFor("unityProtrait"));
                    // 200 frames are 4 s after the portrait message, short of the 5 s delay, so
                    // the layer must still be fully shown. It must then fade to 0 within the next
                    // 10 s.
                    s.Frames(200);
                    Assert.Equal(1f, lm.canvasGroup.alpha);
                    Assert.True(Until(() => lm.canvasGroup.alpha == 0, 10), "the layer never fades");
                    // A second portrait leaves one turning sand table, which landscape stops.
                    s.Send("MessageReceiver Portrait");
                    Assert.True(s.WaitFor("unityProtrait"));
                    s.Send("MessageReceiver Landscape");
                    Assert.True(s.WaitFor("unityLandscape"));
                    // An angleHA that stays the same across 10 frames means the sand table is no
                    // longer turning.
                    float ha = Manager.main.controls.data.angleHA;
                    s.Frames(10);
                    Assert.Equal(ha, Manager.main.controls.data.angleHA);
                });
            }
        }

        // 7. Compass: after a load it turns with the main camera's yaw (plus 90) and tilts by its
        // pitch (floored at 35).
        [Fact]
        public void CompassFollowsCameraAfterLoad()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // The compass is read through its RectTransform after a plain load. Until is used
                // because the compass follows the camera on later frames.
                Load(s, server);
                var rt = F<RectTransform>(Manager.nui.compass, "m_RectTransform");
                var c = Manager.main.controls;
                // A 0.2 s move to yaw 30 should turn the compass to 30 + 90 = 120 degrees about z.
                // The tilt about x is the value the test expects for pitch 60.
                c.MoveTo(new UControlsData { angleHA = 30, angleVA = 60, distance = 50, time = 0.2f });
                Assert.True(Until(() => !c.isAutoMoving));
                Assert.True(Until(() => Near(rt.eulerAngles.z, 120) && Near(rt.localEulerAngles.x, 30)), "compass " + rt.eulerAngles);
                // Yaw 200 gives 200 + 90 = 290 degrees about z. The x tilt expected for pitch 20
                // is 55.
                c.MoveTo(new UControlsData { angleHA = 200, angleVA = 20, distance = 50, time = 0.2f });
                Assert.True(Until(() => Near(rt.eulerAngles.z, 290) && Near(rt.localEulerAngles.x, 55)), "compass " + rt.eulerAngles);
            }
        }

        /// <summary>
        /// Builds an orbit or walk rig through Build. It sets the rig's mode, lets its target move
        /// within a radius of 5 around its first position, and starts at distance 50. It also gives
        /// the FPS controller the CharacterController found on the rig.
        /// </summary>
        static UControls Rig(UControlMode mode)
        {
            return Build<UControls>(u =>
            {
                var d = F<UControlsData>(u, "m_Data");
                d.mode = mode; d.tgtCanCtrl = true; d.tgtCtrlRadius = 5; d.distance = 50;
                Set(F<object>(u, "m_CtrlFPS"), "controller", u.GetComponent<CharacterController>());
            });
        }

        /// <summary>
        /// Presses a key for the given number of engine steps, then releases it and runs one more
        /// step so the release is seen before the caller reads any values.
        /// </summary>
        static void Hold(KeyCode k, int frames)
        {
            Input.SetKey(k, true);
            for (int i = 0; i < frames; i++) EngineLoop.Step();
            Input.SetKey(k, false);
            EngineLoop.Step();
        }

        // 8a. Camera controls: mouse drags orbit, the wheel, arrows and pinches zoom, keys pan,
        // each within its limits; the walk rig walks forward on W and looks within +-45.
        [Fact]
        public void ControlsOrbitZoomPanAndWalkWithinLimits()
        {
            using (var s = new Session())
            {
                // At a width of 1000 pixels, the 100-pixel drag below should turn the rig by 36
                // degrees.
                Screen.SetResolution(1000, 500, true);
                var u = Rig(UControlMode.OverLook);
                s.Frames(2);
                float ha = u.data.angleHA;
                Input.SetMousePosition(V(100, 100)); Input.SetMouseButton(0, true); s.Frames(1);
                Input.SetMousePosition(V(200, 100)); s.Frames(1);
                Input.SetMouseButton(0, false); s.Frames(1);
                // One tenth of the screen width dragged gives a change in angleHA of 36, compared
                // to three decimal places.
                Assert.Equal(ha + 36, u.data.angleHA, 3);

                // firstPos is where the target started. Panning is measured from this point.
                var first = F<Vector3>(F<object>(u, "m_CtrlTgt"), "firstPos");
                Input.SetKey(KeyCode.W, true);
                // W pans the target until it reaches the control radius of 5. A further 100 frames
                // with W held must not carry it past 5.001.
                Assert.True(Until(() => (u.transform.position - first).magnitude > 4.9f, 10), "no pan " + u.transform.position);
                s.Frames(100);
                Input.SetKey(KeyCode.W, false);
                Assert.InRange((u.transform.position - first).magnitude, 4.9f, 5.001f);
                Assert.Equal(80, u.data.angleVA);
                // Holding S for 200 frames brings angleVA down to 10, where it stops. Before this
                // the test expects 80.
                Hold(KeyCode.S, 200);
                Assert.Equal(10, u.data.angleVA);

                // One wheel notch takes the distance from 50 straight to 10. UpArrow held for 300
                // frames takes it up to 200.
                Input.SetAxis("Mouse ScrollWheel", 1); s.Frames(1); Input.SetAxis("Mouse ScrollWheel", 0);
                Assert.Equal(10, u.data.distance);
                Hold(KeyCode.UpArrow, 300);
                Assert.Equal(200, u.data.distance);
                // A pinch whose fingers spread from 100 to 200 pixels apart cuts the distance from
                // 200 to 170.
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Stationary }, new Touch { fingerId = 1, position = new Vector2(200, 100), phase = TouchPhase.Began });
                s.Frames(1);
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Stationary }, new Touch { fingerId = 1, position = new Vector2(300, 100), phase = TouchPhase.Moved });
                s.Frames(1);
                Input.SetTouches();
                Assert.Equal(170, u.data.distance, 3);
                // The camera's local offset follows the new distance over several frames, so its
                // length is polled until it is within 0.5 of 170.
                Assert.True(Until(() => Math.Abs(F<Transform>(u, "m_CamTrans").localPosition.magnitude - 170) < 0.5f, 5), "the camera never zooms");

                var w = Rig(UControlMode.Walk);
                s.Frames(2);
                var start = w.transform.position;
                // A walk rig moves along its own forward vector while W is held. A positive dot
                // product shows it went forward.
                Hold(KeyCode.W, 30);
                Assert.True(Vector3.Dot(w.transform.position - start, w.transform.forward) > 0.1f, "no walk");
                // Holding UpArrow for 80 frames raises the walk rig's pitch only as far as 45.
                Input.SetKey(KeyCode.UpArrow, true);
                s.Frames(80);
                Input.SetKey(KeyCode.UpArrow, false);
                Assert.Equal(45, F<UControlsData>(w, "m_Data").angleVA);
                // Clears every simulated key, mouse and touch so the next test starts without
                // input held.
                Input.ResetState();
            }
        }

        // 8b. UControlsSet.Play moves the rig over its time and then runs its finished events; while
        // Loading runs, UControls.canCtrl is off and keys move nothing.
        [Fact]
        public void PlayMovesOverTimeRunsFinishedAndLoadingLocksInput()
        {
            using (var s = new Session())
            {
                var u = Rig(UControlMode.OverLook);
                var g = Build<UEventGroup>();
                var flag = Build<UIPlayTween>();
                // The group holds one entry that sets the flag's includeChildren field to false.
                // Because the group is the set's whenFinished, the field changes only after the
                // move ends.
                g.delegates.Add(new UEventEntry { target = flag, memberType = UEventEntry.MemberType.Field, memberName = "includeChildren", valueType = typeof(bool), boolValue = false });
                bool done = false;
                var set = Build<UControlsSet>(x =>
                {
                    var d = F<UControlsData>(x, "m_Data");
                    // Over 1 s the rig should move its target to x 10, yaw 90, pitch 40 and
                    // distance 30.
                    d.time = 1; d.angleHA = 90; d.angleVA = 40; d.distance = 30; d.tgtPos = new Vector3(10, 0, 0); d.whenFinished = g;
                    x.target = u;
                });
                // onFinished is assigned after Build, because the set's data is filled during
                // Build.
                set.data.onFinished = () => done = true;
                s.Frames(1);
                Timed(() =>
                {
                    set.Play();
                    // 25 frames are 0.5 s, half the move's time, so the target is still moving
                    // somewhere between x 1 and x 9.
                    s.Frames(25);
                    Assert.True(u.isAutoMoving);
                    Assert.InRange(u.transform.position.x, 1, 9);
                    // After 55 frames in all (1.1 s) the move is over. The target sits at x 10,
                    // and the finished callback has run.
                    s.Frames(30);
                    Assert.False(u.isAutoMoving);
                    Assert.Equal(10, u.transform.position.x, 2);
                    Assert.True(Near(u.transform.eulerAngles.y, 90), "yaw " + u.transform.eulerAngles.y);
                    Assert.True(done);
                    // The finished group's field change is checked after two more frames.
                    s.Frames(2);
                    Assert.False(flag.includeChildren);
                });

                bool release = false;
                // The load step waits until release is set, which keeps Loading running. During
                // that time canCtrl is off at once and held keys change nothing.
                Loading.Load(() => Wait(() => release));
                Assert.False(UControls.canCtrl);
                float va = u.data.angleVA;
                Hold(KeyCode.W, 10);
                Assert.Equal(va, u.data.angleVA);
                release = true;
                Assert.True(Until(() => !Loading.isLoading));
                Assert.True(UControls.canCtrl);
                // Once Loading has ended and canCtrl is back on, the same 10 frames of W do change
                // angleVA.
                Hold(KeyCode.W, 10);
                Assert.NotEqual(va, u.data.angleVA);
            }
        }

        /// <summary>
        /// Yields one frame at a time until the condition holds. Loading.Load is given this as the
        /// step to run.
        /// </summary>
        static IEnumerator Wait(Func<bool> c) { while (!c()) yield return null; }

        // 9. Start screen and loading overlay: without a network the start button waits for a tap;
        // then progress shows and the screen leaves when the load is done. NUILoading's tween
        // plays before Loading's steps run and after them, and Loading waits for it.
        [Fact]
        public void StartScreenChecksNetworkShowsProgressAndLoadingWaitsForOverlay()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // Runs a Reset first if an earlier test left Manager waiting for one, because this
                // test sends its own load line.
                ResetFirst(s);
                // A fresh install on mobile data without permission: the start button waits for a tap.
                bool fresh = true;
                // The fresh flag makes the handler set CanOfflineLoad to "0" on the first load
                // only. The second load below therefore keeps whatever option value is cached.
                Manager.startLoadEvent += () => { if (fresh) Config.SetOption("CanOfflineLoad", "0"); fresh = false; };
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                // The load line is rewritten so that mobileNetworkDownload is "0". On carrier data
                // this is what makes the start button wait for a tap.
                var line = server.LoadLine().Replace("\"mobileNetworkDownload\":\"1\"", "\"mobileNetworkDownload\":\"0\"");
                // The finally block puts reachability back to a local network even when an
                // assertion fails, so later tests are not left on carrier data.
                try
                {
                    s.Send(line);
                    NUIStart start = null;
                    Assert.True(Until(() => (start = UnityEngine.Object.FindObjectOfType<NUIStart>()) != null && start.beginLoad.gameObject.activeSelf), "no start button");
                    s.Frames(10);
                    Assert.False(start.progress.gameObject.activeSelf);
                    // Ten frames pass with no progress and no unityLoadDone, which shows the load
                    // is waiting for the tap.
                    Assert.DoesNotContain("unityLoadDone", s.activity.calls);
                    Tap(start.beginLoad);
                    Assert.True(Until(() => start.progress.gameObject.activeSelf), "no progress");
                    Assert.False(start.beginLoad.gameObject.activeSelf);
                    Assert.True(s.WaitFor("unityLoadDone"));
                    Assert.Equal("100%", start.progressLabel.text);
                    // A destroyed Unity object compares equal to null, so this waits for the start
                    // screen to be destroyed.
                    Assert.True(Until(() => start == null), "the start screen stays");

                    // With the data cached it shows the offline label and goes on by itself.
                    s.Send("MessageReceiver Reset");
                    Assert.True(s.WaitFor("unityReady"));
                    s.Send(line);
                    // After the Reset, the same line on carrier data finds the data already
                    // cached. The screen shows its offline label and no start button.
                    Assert.True(Until(() => (start = UnityEngine.Object.FindObjectOfType<NUIStart>()) != null && start.offlineLabel.activeSelf), "no offline label");
                    Assert.False(start.beginLoad.gameObject.activeSelf);
                    Assert.True(s.WaitFor("unityLoadDone"));
                }
                finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }

                var nl = UnityEngine.Object.FindObjectOfType<NUILoading>();
                // The loading overlay gets a 0.5 s fade from 0 to 1, so the wait for the overlay
                // can be timed.
                var tw = Target(nl.playTween).AddComponent<UITweenAlpha>();
                tw.from = 0; tw.to = 1; tw.duration = 0.5f;
                float ran = -1;
                Timed(() =>
                {
                    float t0 = Time.time;
                    // ran records the simulated time at which Loading first calls the step.
                    Loading.Load(() => { ran = Time.time - t0; return Wait(() => true); });
                    Assert.True(Until(() => !Loading.isLoading, 5));
                    // The step starts only after the 0.5 s fade-in. The whole load takes at least
                    // 1 s because the overlay fades out again before Loading ends, leaving alpha
                    // at 0.
                    Assert.InRange(ran, 0.5f, 0.7f);
                    Assert.InRange(Time.time - t0, 1f, 1.5f);
                    Assert.Equal(0, Target(nl.playTween).GetComponent<CanvasGroup>().alpha);
                });
            }
        }

        // 9b. The start button with the server gone asks whether to retry; an Unload meanwhile ends that question.
        [Fact]
        public void StartScreenRetryQuestionEndsOnUnload()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                ResetFirst(s);
                // Here the handler sets CanOfflineLoad to "0" on every load, so the tap always
                // needs the network.
                Manager.startLoadEvent += () => Config.SetOption("CanOfflineLoad", "0");
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                try
                {
                    s.Send(server.LoadLine().Replace("\"mobileNetworkDownload\":\"1\"", "\"mobileNetworkDownload\":\"0\""));
                    NUIStart start = null;
                    Assert.True(Until(() => (start = UnityEngine.Object.FindObjectOfType<NUIStart>()) != null && start.beginLoad.gameObject.activeSelf), "no start button");
                    // The server is disposed before the tap, so the download that the start button
                    // begins cannot succeed.
                    server.Dispose();
                    Tap(start.beginLoad);
                    // The retry question reaches the host as a call whose text contains this
                    // string.
                    Assert.True(Until(() => s.activity.calls.Any(c => c.Contains("网络错误"))), "no retry question");
                    s.Send("MessageReceiver Unload");
                    Assert.True(s.WaitFor("unityUnloadDone"));
                }
                finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
            }
        }

        /// <summary>
        /// A target for UEventEntry members. count records method calls through Bump, and level is
        /// a float property that an entry can set.
        /// </summary>
        class Probe : MonoBehaviour { public int count; public float level { get; set; } public void Bump() { count++; } }

        // 10. Designer events: a UEventTrigger sets a field, a property and calls a method on its
        // targets, on the pointer and toggle events its mask names, each after its wait.
        [Fact]
        public void EventTriggerSetsMembersAfterWaitsOnNamedEvents()
        {
            using (var s = new Session())
            {
                var p = new GameObject("probe").AddComponent<Probe>();
                Toggle toggle = null;
                var t = Build<UEventTrigger>(x =>
                {
                    toggle = x.gameObject.AddComponent<Toggle>();
                    // The mask names only PointerClick and the toggle turning off, so pointer
                    // enter and pointer down should do nothing.
                    x.trigger = UITrigger.PointerClick | UITrigger.ToggleFalse;
                    // Bump runs with no wait. level is set to 2.5 after 0.5 s. SetActive(false)
                    // runs on the probe's object after three end-of-frame waits.
                    x.delegates.Add(new UEventEntry { target = p, memberType = UEventEntry.MemberType.Method, memberName = "Bump" });
                    x.delegates.Add(new UEventEntry { target = p, memberType = UEventEntry.MemberType.Property, memberName = "level", valueType = typeof(float), floatValue = 2.5f, waitModel = UEventEntry.WaitMode.WaitForSeconds, waitTime = 0.5f });
                    x.delegates.Add(new UEventEntry { target = p.gameObject, memberType = UEventEntry.MemberType.Method, memberName = "SetActive", valueType = typeof(bool), boolValue = false, waitModel = UEventEntry.WaitMode.WaitForEndOfFrame, waitFrameNumber = 3 });
                });
                // The toggle is turned on first. Only the change to off matches ToggleFalse.
                toggle.isOn = true;
                ExecuteEvents.Execute(t.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
                s.Frames(5);
                Assert.Equal(0, p.count);
                Timed(() =>
                {
                    ExecuteEvents.Execute(t.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
                    s.Frames(1);
                    Assert.Equal(0, p.count);
                    // Turning the toggle off runs Bump inside the same call, before any frame
                    // passes.
                    toggle.isOn = false;
                    Assert.Equal(1, p.count);
                    // One frame later the object is still active. It becomes inactive once three
                    // end-of-frame waits have passed.
                    s.Frames(1);
                    Assert.True(p.gameObject.activeSelf);
                    s.Frames(3);
                    Assert.False(p.gameObject.activeSelf);
                    // The property is still 0 after the first few frames. The 25 further frames
                    // reach the 0.5 s wait at 0.02 s a frame, and level becomes 2.5.
                    Assert.Equal(0, p.level);
                    s.Frames(25);
                    Assert.Equal(2.5f, p.level);
                    // With the probe active again, a click matches PointerClick and runs Bump a
                    // second time.
                    p.gameObject.SetActive(true);
                    Tap(t);
                    Assert.Equal(2, p.count);
                });
            }
        }
    }
}
