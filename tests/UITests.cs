// The landscape UI, picture viewer, labels, compass and camera controls, used as a person would:
// taps go through ExecuteEvents; objects the placeholder scenes lack (room groups, floors, labels)
// are built through the program's own classes, their fields set as a designer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VELNELIA.VALDEZO;
using VELNELIA.VALDEZO.UI;
using Xunit;

namespace Tests
{
    public class UITests
    {
        const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo Field(object o, string n)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType) { var f = t.GetField(n, BF); if (f != null) return f; }
            throw new MissingFieldException(o.GetType().Name, n);
        }
        internal static T F<T>(object o, string n) { return (T)Field(o, n).GetValue(o); }
        internal static void Set(object o, string n, object v) { Field(o, n).SetValue(o, v); }

        internal static void Tap(Component c, int clicks = 1)
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current) { clickCount = clicks }, ExecuteEvents.pointerClickHandler);
        }

        internal static bool Until(Func<bool> c, double s = 10) { return EngineLoop.RunUntil(c, s); }

        /// <summary>An object as a scene would hold it: the serialized references filled, each rig's camera a Camera.</summary>
        internal static T Build<T>(Action<T> designer = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var c = go.AddComponent<T>();
            typeof(SceneManager).GetMethod("Fill", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { go, new List<GameObject> { go } });
            foreach (var u in go.GetComponentsInChildren<UControls>(true))
                if (F<Transform>(u, "m_CamTrans").GetComponent<Camera>() == null) F<Transform>(u, "m_CamTrans").gameObject.AddComponent<Camera>();
            if (designer != null) designer(c);
            go.SetActive(true);
            return c;
        }

        static Room BuildRoom(string bundle, UControlsSet trigger = null)
        {
            return Build<Room>(r =>
            {
                Set(r, "m_AssetBundle", new DLAssetBundle(bundle));
                // The type boxes stand on the sand table, outside the room, which stays hidden until opened.
                var box = new GameObject("box" + bundle);
                F<UDictionaryGameObject>(r, "m_TypeBox").Add("1#", box);
                if (trigger != null) Set(r, "m_Triggers", new[] { trigger });
            });
        }

        /// <summary>The sand table as a designer lays it out: type A on floors 1 and 2, type B on floor 1.</summary>
        static Main BuildMain()
        {
            return Build<Main>(m =>
            {
                var a = new RoomGroup();
                a[RoomFloor.F1] = BuildRoom("RoomA", Build<UControlsSet>());
                a.Add(RoomFloor.F2, BuildRoom("RoomA"));
                var b = new RoomGroup();
                b[RoomFloor.F1] = BuildRoom("RoomB");
                F<UDictionaryRoomGroup>(m, "m_RoomGroup").Add("A", a);
                F<UDictionaryRoomGroup>(m, "m_RoomGroup").Add("B", b);
            });
        }

        /// <summary>Loads the sample; the scene's Main and the UI's floor buttons and toggle group are the designer's.</summary>
        internal static void LoadWithRooms(Session s, DataServer server)
        {
            Manager.endLoadEvent = (CoroutineCallback)Delegate.Combine(new CoroutineCallback(ReplaceMain), Manager.endLoadEvent);
            Load(s, server);
        }

        /// <summary>A load after an earlier test's Unload waits for a Reset (Manager's m_ResetDone), so one is sent first.</summary>
        internal static void ResetFirst(Session s)
        {
            if (!(bool)typeof(Manager).GetField("m_ResetDone", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
            {
                s.Send("MessageReceiver Reset");
                Assert.True(s.WaitFor("unityReady"));
            }
        }

        internal static void Load(Session s, DataServer server)
        {
            ResetFirst(s);
            s.Send(server.LoadLine());
            Assert.True(s.WaitFor("unityLoadDone"));
        }

        static IEnumerator ReplaceMain()
        {
            UnityEngine.Object.DestroyImmediate(Manager.main.gameObject);
            BuildMain();
            var nui = Manager.nui.landscape;
            // The VR menu's copies of the buttons need the VR scene's prefab, which the placeholder lacks.
            nui.second.buttons.onCreateButton = null;
            var group = nui.second.buttons.unactive.gameObject.AddComponent<ToggleGroup>();
            nui.second.buttons.unactive.group = group;
            F<Toggle>(F<NUIRoomTypeButton>(nui.second.buttons, "m_RoomTypeButton"), "m_Toggle").group = group;
            nui.second.buttons.unactive.isOn = true;
            foreach (var f in new[] { RoomFloor.F1, RoomFloor.F2, RoomFloor.F3 })
                nui.third.floors.list.Add(Build<NUIRoomFloorButton>(b => b.floor = f));
            yield break;
        }

        // 1. Layer 1: the section toggles show their labels and play their views; off plays the
        // default view; back tells the host the section and turns to portrait.
        [Fact]
        public void SectionsToggleLabelsAndViewsAndBackTellsHost()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                Load(s, server);
                var b = Manager.nui.landscape.first.buttons;
                var menu = F<CanvasGroup>(Manager.nui.landscape, "m_CanvasGroup");
                s.Send("MessageReceiver Landscape");
                Assert.True(s.WaitFor("unityLandscape"));
                Assert.Equal(1f, menu.alpha);
                Assert.True(menu.blocksRaycasts);

                Until(() => !Manager.main.defaultView.target.isAutoMoving);
                Tap(b.intro);
                Assert.True(b.intro.isOn);
                Assert.True(Manager.main.intro.labelGroup.activeSelf);
                Assert.True(Manager.main.intro.view.target.isAutoMoving);
                Assert.True(Until(() => !Manager.main.intro.view.target.isAutoMoving), "the intro view never ends");
                Tap(b.intro);
                Assert.False(Manager.main.intro.labelGroup.activeSelf);
                Assert.True(Manager.main.defaultView.target.isAutoMoving);

                Tap(b.supports);
                Assert.True(Manager.main.supports.labelGroup.activeSelf);
                Tap(Manager.nui.landscape.first.topbar.back);
                Assert.True(s.WaitFor("unitySupports"));
                Assert.True(s.WaitFor("unityProtrait"));
                Assert.Equal(0f, menu.alpha);
                Assert.False(menu.blocksRaycasts);
            }
        }

        // 2. Location map: the toggle is locked until a load sets the map; tapping it opens the
        // viewer, which downloads and caches the image, zooms within its limits and closes on Escape.
        [Fact]
        public void LocationToggleOpensViewerThatLoadsZoomsAndCloses()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                var b = Manager.nui.landscape.first.buttons;
                s.Frames(2);
                Assert.False(b.location.interactable);
                Load(s, server);
                b = Manager.nui.landscape.first.buttons;
                s.Frames(2);
                Assert.True(Until(() => b.location.interactable), "the location toggle stays locked");

                Tap(b.location);
                var v = PictureViewer.current;
                Assert.NotNull(v);
                var image = F<RawImage>(v, "m_Image");
                Assert.True(Until(() => image.texture != null), "the map never shows");
                Assert.False(F<GameObject>(v, "m_Progress").activeSelf);
                var png = System.IO.File.ReadAllBytes(System.IO.Path.Combine(DataServer.SampleRoot, "1001", "files", "location.png"));
                Assert.True(Cache.Exists("Image/location.png"));
                Assert.Equal(png, Cache.Read("Image/location.png"));

                var scaler = F<CanvasScaler>(v, "m_CanvasScaler");
                float awake = scaler.scaleFactor;
                Input.SetAxis("Mouse ScrollWheel", 1f);
                s.Frames(3);
                Input.SetAxis("Mouse ScrollWheel", 0f);
                Assert.True(Until(() => scaler.scaleFactor == awake * 4), "zoom " + scaler.scaleFactor);

                Input.SetKey(KeyCode.Escape, true);
                s.Frames(1);
                Input.SetKey(KeyCode.Escape, false);
                Assert.Null(PictureViewer.current);
                Assert.False(b.location.isOn);
                Assert.True(Until(() => v == null), "the viewer stays");

                // Opened again, it shows the cached image.
                Tap(b.location);
                Assert.True(Until(() => F<RawImage>(PictureViewer.current, "m_Image").texture != null));
            }
        }

        // 2b. A pinch in the picture viewer stops the scrolling; once the fingers lift, the picture can
        // be dragged again and the controls are as before.
        [Fact]
        public void ViewerScrollsAgainAfterAPinchEnds()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                Load(s, server);
                var b = Manager.nui.landscape.first.buttons;
                Assert.True(Until(() => b.location.interactable));
                Tap(b.location);
                var scroll = F<ScrollRect>(PictureViewer.current, "m_ScrollRect");
                bool canCtrl = UControls.canCtrl;
                Touch T(int id, float x, TouchPhase p) { return new Touch { fingerId = id, position = new Vector2(x, 100), phase = p }; }
                Input.SetTouches(T(0, 100, TouchPhase.Stationary), T(1, 200, TouchPhase.Began));
                s.Frames(1);
                Assert.False(scroll.enabled);
                UControls.canCtrl = !canCtrl;
                Input.SetTouches(T(0, 100, TouchPhase.Ended), T(1, 300, TouchPhase.Ended));
                s.Frames(1);
                Input.SetTouches();
                Assert.True(scroll.enabled, "the picture cannot be dragged");
                Assert.Equal(canCtrl, UControls.canCtrl);
            }
        }

        // 3. Room-type list: one button per type of the sample's Data; choosing one plays its type
        // view, shows its boxes and the title; back, or a section event from the host, returns to layer 1.
        [Fact]
        public void RoomTypeListBuiltFromDataChoosesTypeAndGoesBack()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                LoadWithRooms(s, server);
                var l = Manager.nui.landscape;
                Assert.Equal(new[] { "A", "B" }, l.second.buttons.list.Select(x => x.data.name));
                Tap(l.first.buttons.roomType);
                Assert.Equal(NUI.Layer.Second, Manager.nui.currentLayer);
                var groupA = Manager.main.roomGroup["A"];
                var boxA = groupA.typeBox["1#"];
                Assert.False(boxA.activeSelf);

                Tap(F<Toggle>(l.second.buttons.list[0], "m_Toggle"));
                Assert.Equal("A", Manager.activeRoomTypeName);
                Assert.True(groupA.typeView.target.isAutoMoving);
                Assert.True(boxA.activeSelf);
                Assert.True(l.second.func.detail.gameObject.activeSelf);
                Assert.Equal(Manager.activeRoomTypeData.GetInfoString(), F<Text>(l.second.topbar, "m_TitleText").text);

                Tap(F<Toggle>(l.second.buttons.list[1], "m_Toggle"));
                Assert.Equal("B", Manager.activeRoomTypeName);
                Assert.False(boxA.activeSelf);

                Tap(l.second.topbar.back);
                Assert.Equal(NUI.Layer.First, Manager.nui.currentLayer);
                Assert.Equal("", Manager.activeRoomTypeName);
                Assert.False(Manager.main.roomGroup["B"].typeBox["1#"].activeSelf);

                // Opened by a tap, the list is closed by the host's section event, which turns that section on.
                Tap(l.first.buttons.roomType);
                s.Send("MessageReceiver Intro");
                Assert.Equal(NUI.Layer.First, Manager.nui.currentLayer);
                Assert.True(l.first.buttons.intro.isOn);
            }
        }

        // 4. Room detail: a double tap on a type box loads floor 1 under Loading; floor buttons
        // switch floors; size shows the measurements; plan opens the plan; share tells the host the
        // floor's id; back returns to layer 2.
        [Fact]
        public void RoomDetailLoadsFloorsSizePlanShareAndBack()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                LoadWithRooms(s, server);
                var l = Manager.nui.landscape;
                Tap(l.first.buttons.roomType);
                Tap(F<Toggle>(l.second.buttons.list[0], "m_Toggle"));
                var groupA = Manager.main.roomGroup["A"];
                Tap(groupA.typeBox["1#"].GetComponent<UIEventListener>(), 2);
                Assert.True(Loading.isLoading);
                Assert.True(Until(() => !Loading.isLoading && Manager.nui.currentLayer == NUI.Layer.Third), "detail never opens");
                Assert.Equal(RoomFloor.F1, Manager.activeFloor);
                Assert.True(groupA[RoomFloor.F1].gameObject.activeSelf);
                Assert.True(Until(() => groupA[RoomFloor.F1].isDone), "floor 1 never loads");

                Tap(l.third.buttons.size);
                Assert.True(groupA[RoomFloor.F1].sizeObject.activeSelf);
                Tap(l.third.buttons.size);
                Assert.False(groupA[RoomFloor.F1].sizeObject.activeSelf);

                Assert.True(Until(() => l.third.buttons.plan.interactable), "plan stays locked");
                Tap(l.third.buttons.plan);
                Assert.Equal("planA.png", PictureViewer.current.texture.name);
                Assert.True(Until(() => F<RawImage>(PictureViewer.current, "m_Image").texture != null));
                PictureViewer.current.Close();
                Assert.False(l.third.buttons.plan.isOn);

                // The sample's types have no web 3D page (mode3dFlag 0), so share stays locked and a tap sends nothing.
                Assert.False(Until(() => l.third.buttons.share.interactable, 2));
                Tap(l.third.buttons.share);
                s.Frames(2);
                Assert.DoesNotContain(s.activity.calls, c => c.StartsWith("unityShareRoom"));

                Tap(F<Toggle>(l.third.floors.list[1], "m_Toggle"));
                Assert.True(Until(() => !Loading.isLoading && Manager.activeFloor == RoomFloor.F2), "floor 2 never opens");
                Assert.False(groupA[RoomFloor.F1].gameObject.activeSelf);
                Assert.True(groupA[RoomFloor.F2].gameObject.activeSelf);

                Tap(l.third.topbar.back);
                Assert.True(Until(() => !Loading.isLoading && Manager.nui.currentLayer == NUI.Layer.Second), "back never returns");
                Assert.Equal(RoomFloor.None, Manager.activeFloor);
                Assert.False(groupA[RoomFloor.F2].gameObject.activeSelf);
                Assert.True(Manager.main.controls.gameObject.activeSelf);
            }
        }

        // 4b. A floor whose download fails asks whether to try again; OK downloads it again and the detail
        // opens. An Unload while that question is open ends the floor's load.
        [Fact]
        public void FloorDownloadThatFailedIsDownloadedAgainOnOK()
        {
            var root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "valdezo-root-" + Guid.NewGuid().ToString("N"));
            foreach (var f in System.IO.Directory.GetFiles(DataServer.SampleRoot, "*", System.IO.SearchOption.AllDirectories))
            {
                var to = System.IO.Path.Combine(root, System.IO.Path.GetRelativePath(DataServer.SampleRoot, f));
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
                System.IO.File.Copy(f, to);
            }
            var bundle = System.IO.Path.Combine(root, "1001", "bundles", "RoomA");
            var bytes = System.IO.File.ReadAllBytes(bundle);
            System.IO.File.Delete(bundle);
            System.IO.File.Delete(System.IO.Path.Combine(root, "1001", "bundles", "RoomB"));
            using (var server = new DataServer(root: root))
            using (var s = new Session())
            {
                LoadWithRooms(s, server);
                Cache.Delete(Config.assetBundleFolder + "/RoomA");
                Cache.Delete(Config.assetBundleFolder + "/RoomB");
                var l = Manager.nui.landscape;
                Tap(l.first.buttons.roomType);
                Tap(F<Toggle>(l.second.buttons.list[0], "m_Toggle"));
                Tap(Manager.main.roomGroup["A"].typeBox["1#"].GetComponent<UIEventListener>(), 2);
                Assert.True(s.WaitFor("unityDisplayDialog"), "no dialog");
                System.IO.File.WriteAllBytes(bundle, bytes);
                s.Send("MessageReceiver DisplayDialogReturn 2");
                Assert.True(Until(() => !Loading.isLoading && Manager.nui.currentLayer == NUI.Layer.Third), "the floor is never downloaded again");

                Tap(l.third.topbar.back);
                Assert.True(Until(() => !Loading.isLoading && Manager.nui.currentLayer == NUI.Layer.Second));
                Tap(F<Toggle>(l.second.buttons.list[1], "m_Toggle"));
                Tap(Manager.main.roomGroup["B"].typeBox["1#"].GetComponent<UIEventListener>(), 2);
                Assert.True(s.WaitFor("unityDisplayDialog"), "no dialog for B");
                s.Send("MessageReceiver Unload");
                Assert.True(s.WaitFor("unityUnloadDone"));
            }
        }
    }
}
