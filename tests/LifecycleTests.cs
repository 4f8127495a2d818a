/*
 * Each test drives the program the way the host does: it starts a DataServer process and a
 * Session, sends MessageReceiver lines, and then checks Manager, NUI and the calls the activity
 * recorded. The helpers build scene parts by reflection, as a designer's scene would hold them:
 * Set fills fields the tests cannot assign directly, Make wakes a component only after its fields
 * are set, and BuildRoom assembles a whole Room from those. HoldRoomGroups puts a room-group
 * builder at the front of Manager.endLoadEvent, so rooms exist before the room-type buttons are
 * made. The nested usings dispose the Session before the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VELNELIA.VALDEZO;
using VELNELIA.VALDEZO.Internal;
using VELNELIA.VALDEZO.UI;
using Xunit;

namespace Tests
{
    // The host's lifecycle messages (Unload, Reset, LoadOfRoomType) and the section and room-type
    // messages, each sent through MessageReceiver as the host does.
    public class LifecycleTests
    {
        // Everything the module logs while a test runs.
        sealed class LogTap : IDisposable
        {
            /// <summary>
            /// Both the log handler and Has lock this list before touching it.
            /// </summary>
            public readonly List<string> lines = new List<string>();
            readonly Action<LogType, string> m_Handler;
            /// <summary>
            /// The handler is kept in a field so that Dispose can remove the same delegate instance
            /// it added.
            /// </summary>
            public LogTap() { m_Handler = (t, m) => { lock (lines) lines.Add(t + " " + m); }; UnityEngine.Debug.onLog += m_Handler; }
            /// <summary>
            /// The type is matched as a prefix of the LogType name, so "Exception" matches lines
            /// logged as LogType.Exception; the text may sit anywhere in the line.
            /// </summary>
            public bool Has(string type, string text) { lock (lines) return lines.Any(l => l.StartsWith(type) && l.Contains(text)); }
            public void Dispose() { UnityEngine.Debug.onLog -= m_Handler; }
        }

        /// <summary>
        /// The room fields are added inside the Load JSON, and then the message name is swapped;
        /// floor "1" and roomID "1001-B1" give MessageReceiver LoadOfRoomType
        /// {...,"roomFloor":"1","roomID":"1001-B1"}.
        /// </summary>
        static string RoomTypeLoadLine(DataServer server, string floor, string roomID)
        {
            return server.LoadLine(extra: ",\"roomFloor\":\"" + floor + "\",\"roomID\":\"" + roomID + "\"").Replace("MessageReceiver Load ", "MessageReceiver LoadOfRoomType ");
        }

        static int Count<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Length; }

        /// <summary>
        /// The field is looked up on the runtime type, so a target that is only typed as object (as
        /// at the m_CtrlFPS value) still works.
        /// </summary>
        static T Set<T>(T target, string field, object value)
        {
            target.GetType().FindField(field).SetValue(target, value);
            return target;
        }

        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        // A component on a new object under parent, its fields set before it wakes, as a scene holds it.
        static T Make<T>(Transform parent, string name, Action<T> setup = null) where T : Component
        {
            // The object stays inactive until setup has run, so the component's wake-up sees the
            // filled fields.
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            if (setup != null) setup(c);
            go.SetActive(true);
            go.transform.SetParent(parent, false);
            return c;
        }

        // A room as the designer sets it up: its controls with a camera, its views, box and wall,
        // and the bundle that holds its meshes.
        static Room BuildRoom(string bundle)
        {
            // The room root stays inactive until every field is set, so Room wakes only once its
            // parts are complete.
            var go = new GameObject(bundle);
            go.SetActive(false);
            // The camera is made without a parent and is moved under the controls once the
            // controls exist.
            var cam = Make<Camera>(null, "Camera");
            var ctrls = Make<UControls>(go.transform, "Ctrls", c =>
            {
                Set(c, "m_CamTrans", cam.transform);
                // The controller field of the object held in m_CtrlFPS gets the
                // CharacterController from the controls' own object.
                Set(c.GetType().FindField("m_CtrlFPS").GetValue(c), "controller", c.GetComponent<CharacterController>());
            });
            cam.transform.SetParent(ctrls.transform, false);
            var room = go.AddComponent<Room>();
            Set(room, "m_Ctrls", ctrls);
            // Each view field gets a UControlsSet on its own child, named after that field.
            foreach (var view in new[] { "m_OverLookView", "m_WalkView", "m_WallView" })
                Set(room, view, Make<UControlsSet>(go.transform, view));
            Set(room, "m_Box", Child(go.transform, "Box"));
            Set(room, "m_Wall", Child(go.transform, "Wall"));
            // Triggers get an empty array, not null.
            Set(room, "m_Triggers", new UControlsSet[0]);
            // The bundle name is the one the room was built with, e.g. "RoomA".
            Set(room, "m_AssetBundle", new DLAssetBundle(bundle));
            go.SetActive(true);
            return room;
        }

        // The VR room-type grid (a UI object) and its toggle template, which each room-type button
        // is copied from.
        static void AddVRRoomTypeTemplates()
        {
            foreach (var vr in UnityEngine.Object.FindObjectsOfType<VELNELIA.VALDEZO.VR.VRManager>())
            {
                var grid = vr.vrPlayer.vr3DUIMain.vr3DUI_MainRoomType;
                // The grid's rectTrans field gets a RectTransform added to the grid's own object.
                Set(grid, "rectTrans", grid.gameObject.AddComponent<RectTransform>());
                var go = new GameObject("RoomTypeToggle");
                // The template stays inactive, because it serves only as the prefab the buttons
                // are copied from.
                go.SetActive(false);
                go.AddComponent<RectTransform>();
                go.transform.SetParent(grid.transform, false);
                go.AddComponent<VELNELIA.VALDEZO.VR.VRToggleRoomType>().text = Child(go.transform, "Text").AddComponent<Text>();
                grid.prefab = go;
            }
        }

        // The room groups of the Main scene (one first-floor room per room type, with its type
        // view), put in place when the load reaches its end, before the room-type buttons are
        // made from them.
        static void HoldRoomGroups()
        {
            AddVRRoomTypeTemplates();
            CoroutineCallback build = () => BuildRoomGroups();
            // Delegate.Combine(build, existing) places build first in the invocation list, so the
            // room groups exist before the handlers that were already subscribed run; when the
            // event is null, build becomes its only handler.
            Manager.endLoadEvent = (CoroutineCallback)Delegate.Combine(build, Manager.endLoadEvent);
        }

        static IEnumerator BuildRoomGroups()
        {
            // Each room type yields one group, keyed by its name; type "A" gives the room "RoomA",
            // the view "TypeViewA" and the key "A".
            foreach (var type in Data.roomTypeDatas)
            {
                var group = new RoomGroup();
                group[RoomFloor.F1] = BuildRoom("Room" + type.name);
                var view = Child(Manager.main.transform, "TypeView" + type.name).AddComponent<UControlsSet>();
                view.target = Manager.main.controls;
                Set(group, "m_TypeView", view);
                Manager.main.roomGroup.Add(type.name, group);
            }
            // The builder does all its work on the first step; the coroutine shape is there only
            // to match CoroutineCallback.
            yield break;
        }

        // The first-floor button of layer 3's floor picker.
        static NUIRoomFloorButton AddFloorButton()
        {
            // The button stays inactive until its Toggle and Text fields are set.
            var go = new GameObject("F1");
            go.SetActive(false);
            var button = go.AddComponent<NUIRoomFloorButton>();
            Set(button, "m_Toggle", Child(go.transform, "Toggle").AddComponent<Toggle>());
            Set(button, "m_Text", Child(go.transform, "Text").AddComponent<Text>());
            button.floor = RoomFloor.F1;
            go.SetActive(true);
            Manager.nui.landscape.third.floors.list.Add(button);
            return button;
        }

        [Fact]
        public void UnloadTellsTheHostAndHoldsTheNextLoadUntilReset()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // A full load is needed, because the test checks that Unload clears the state the
                // load set.
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                s.Send("MessageReceiver Unload");
                Assert.True(s.WaitFor("unityUnloadDone"));
                // After Unload, the load flag, project ID, Main and loadDoneEvent are all empty
                // again.
                Assert.False(Manager.isDone);
                Assert.Equal(string.Empty, Manager.projectID);
                Assert.Null(Manager.main);
                Assert.Null(Manager.loadDoneEvent);
                // Unload drops the start scene's Settings and Prefabs, so a new Load waits for the
                // Reset that reloads them, and then loads.
                s.Send(server.LoadLine());
                // The load is held, so no unityLoadDone arrives within 2 seconds.
                Assert.False(s.WaitFor("unityLoadDone", 2));
                s.Send("MessageReceiver Reset");
                // Reset reports unityReady first, and only then does the held load go on to
                // unityLoadDone.
                Assert.True(s.WaitFor("unityReady"));
                Assert.True(s.WaitFor("unityLoadDone"));
                Assert.True(Manager.isDone);
                Assert.NotNull(Manager.settings);
            }
        }

        [Fact]
        public void ResetAfterALoadReloadsTheScenesOnceAndLoadsAgain()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // The Manager from before is kept, to check whether a Reset replaces it.
                var manager = Manager.instance;
                Func<int[]> counts = () => new[] { Count<Manager>(), Count<MessageReceiver>(), Count<Settings>(), Count<Prefabs>(), Count<NUI>(), Count<SpeechManager>(), Count<VELNELIA.VALDEZO.VR.VRManager>(), Count<VELNELIA.VALDEZO.VR.VRSpeechManager>() };
                var fresh = counts();
                // The subscriber count is taken before any Reset, to check later that reloading
                // the scenes adds no second set of handlers.
                int landscapeSubscribers = Manager.landscapeEvent.GetInvocationList().Length;
                s.Send("MessageReceiver Reset");
                s.Frames(10);
                // With no load yet, Reset changes nothing the host sees: there is no unload, no
                // second unityReady, and the Manager stays the same.
                Assert.DoesNotContain(s.activity.calls, c => c == "unityUnloadDone");
                Assert.Equal(1, s.activity.calls.Count(c => c == "unityReady"));
                Assert.Same(manager, Manager.instance);

                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                s.Send("MessageReceiver Reset");
                Assert.True(s.WaitFor("unityUnloadDone"));
                Assert.True(s.WaitFor("unityReady"));
                // After a load, Reset unloads and then reloads, and the exact order of calls is
                // checked.
                Assert.Equal(new[] { "unityReady", "unityLoadDone", "unityUnloadDone", "unityReady" }, s.activity.calls.ToArray());
                // UnityEngine.Object's == makes a destroyed Manager compare as null; Assert.Null
                // checks the plain reference and would not see that.
                Assert.True(manager == null);
                // The reload recreates each scene object exactly once, leaving the same counts as
                // before.
                Assert.Equal(fresh, counts());
                // Main belongs to a load, so none exists until the next Load.
                Assert.Equal(0, Count<Main>());
                Assert.Equal(landscapeSubscribers, Manager.landscapeEvent.GetInvocationList().Length);

                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                // Loading again after the reset gives exactly one Main.
                Assert.Equal(1, Count<Main>());
            }
        }

        // A second Manager removes itself at its start and loads the UI and VR scenes no second time.
        [Fact]
        public void ASecondManagerRemovesItselfAndLoadsNoSceneAgain()
        {
            using (var s = new Session())
            {
                // A second Manager is added to the running session; ten frames later there is
                // still one each of Manager, NUI and VRManager.
                new GameObject("Manager2").AddComponent<Manager>();
                s.Frames(10);
                Assert.Equal(new[] { 1, 1, 1 }, new[] { Count<Manager>(), Count<NUI>(), Count<VELNELIA.VALDEZO.VR.VRManager>() });
            }
        }

        [Fact]
        public void SectionMessagesTurnOnTheirToggleShowTheLabelsAndPlayTheView()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                var buttons = Manager.nui.landscape.first.buttons;
                // Each entry pairs a message with the first layer's toggle for it and the Main
                // section it shows.
                foreach (var (message, toggle, section) in new[] { ("Intro", buttons.intro, Manager.main.intro), ("Supports", buttons.supports, Manager.main.supports), ("Roads", buttons.roads, Manager.main.roads) })
                {
                    Assert.False(section.labelGroup.activeSelf);
                    s.Send("MessageReceiver " + message);
                    // No frames run after Send, so the toggle, the labels and the move all happen
                    // within the message itself.
                    Assert.True(toggle.isOn, message);
                    Assert.True(section.labelGroup.activeSelf, message);
                    Assert.True(section.view.target.isAutoMoving, message);
                    // The move is stopped before the next message is sent.
                    section.view.target.StopMoveTo();
                }
            }
        }

        [Fact]
        public void RoomTypeWithoutANameOpensTheRoomTypeList()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                Assert.Equal(NUI.Layer.First, Manager.nui.currentLayer);
                s.Send("MessageReceiver RoomType");
                // A RoomType message with no name moves the UI from the first layer to the second
                // and shows the room-type labels.
                Assert.Equal(NUI.Layer.Second, Manager.nui.currentLayer);
                Assert.True(Manager.main.roomType.labelGroup.activeSelf);
            }
        }

        [Fact]
        public void LoadOfRoomTypeChoosesTheTypeOfTheRoomIDAndOpensItsDetail()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // The floor button and the room-group builder must be in place before the load,
                // because the groups are built when the load ends.
                AddFloorButton();
                HoldRoomGroups();
                // Room "1001-B1" on floor "1" is expected to end on type B, floor F1 and the third
                // layer, with its room shown and its bundle loaded.
                s.Send(RoomTypeLoadLine(server, "1", "1001-B1"));
                Assert.True(s.WaitFor("unityLoadDone"));
                Assert.Equal("B", Manager.activeRoomTypeName);
                Assert.True(Manager.nui.landscape.second.buttons.list.Single(b => b.isOn).data.name == "B");
                Assert.Equal(RoomFloor.F1, Manager.activeFloor);
                Assert.Equal(NUI.Layer.Third, Manager.nui.currentLayer);
                Assert.True(Manager.activeRoom.gameObject.activeSelf);
                Assert.True(Manager.activeRoom.assetBundle.isDone);
            }
        }

        [Fact]
        public void LoadOfRoomTypeWithARoomIDNoTypeHasEndsWithALoggedError()
        {
            using (var log = new LogTap())
            using (var server = new DataServer())
            using (var s = new Session())
            {
                AddFloorButton();
                HoldRoomGroups();
                // The sample data has no type for "1001-Z1", so the load stops with an exception
                // and never reports unityLoadDone.
                s.Send(RoomTypeLoadLine(server, "1", "1001-Z1"));
                Assert.False(s.WaitFor("unityLoadDone", 5));
                Assert.True(log.Has("Exception", "InvalidOperationException"));
                // The logged exception names the method it came from.
                Assert.True(log.Has("Exception", "Manager.Internal_LoadOfRoomType"));
                // No room type was chosen, whether the name is null or empty.
                Assert.Equal(string.Empty, Manager.activeRoomTypeName ?? string.Empty);
            }
        }

        [Fact]
        public void RoomTypeWithANameChoosesThatTypesButton()
        {
            using (var log = new LogTap())
            using (var server = new DataServer())
            using (var s = new Session())
            {
                // No floor button is added here, since this test uses only the second layer.
                HoldRoomGroups();
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                var list = Manager.nui.landscape.second.buttons.list;
                s.Send("MessageReceiver RoomType A");
                Assert.Equal("A", Manager.activeRoomTypeName);
                Assert.True(list.Single(b => b.isOn).data.name == "A");
                // Choosing a named type also opens the detail panel for that type.
                Assert.True(Manager.nui.landscape.second.func.detail.gameObject.activeSelf);
                s.Send("MessageReceiver RoomType Z");
                // An unknown name only logs an error and keeps the type that was chosen before.
                Assert.True(log.Has("Error", "没有找到对应的户型名"));
                Assert.Equal("A", Manager.activeRoomTypeName);
            }
        }

        [Fact]
        public void OpenRoomTypeOpensTheChosenTypesDetailOnThatFloor()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                AddFloorButton();
                HoldRoomGroups();
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"));
                // The list is opened first, then type A is chosen, and then floor 1 of it is
                // opened.
                s.Send("MessageReceiver RoomType");
                s.Send("MessageReceiver RoomType A");
                s.Send("MessageReceiver OpenRoomType 1");
                // Opening a room loads it over several frames, so frames run until the third layer
                // is shown and loading has finished.
                Assert.True(EngineLoop.RunUntil(() => Manager.nui.currentLayer == NUI.Layer.Third && !Loading.isLoading, 20));
                Assert.Equal(RoomFloor.F1, Manager.activeFloor);
                Assert.Same(Manager.main.roomGroup["A"][RoomFloor.F1], Manager.activeRoom);
                Assert.True(Manager.activeRoom.gameObject.activeSelf);
                // While the room is shown, the main controls' object is turned off.
                Assert.False(Manager.main.controls.gameObject.activeSelf);
            }
        }
    }
}
