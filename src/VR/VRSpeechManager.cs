/*
 * Maps voice commands from the static SpeechManager events onto the same VR buttons and toggles
 * that gaze would press. Awake subscribes one handler per command. Each handler checks
 * vrManager.curMenuLevel or whether the matching button is active, and only then calls that
 * button's OnGazeTimeout or OnGazing, so speech and gaze share one code path. Commands that do not
 * fit the current level are dropped silently. Start briefly activates the main 3D UI once.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VRSpeechManager : MonoBehaviour
    {
        public VRManager vrManager;

        /// <summary>
        /// Subscribes each of the nineteen handlers below to its SpeechManager event; running in
        /// Awake puts them in place before any Start runs.
        /// </summary>
        void Awake()
        {
            SpeechManager.zoomIn += OnZoomInEvent;


            SpeechManager.zoomOut += OnZoomOutEvent;
            SpeechManager.forward += OnForwardEvent;
            SpeechManager.stop += OnStopEvent;
            SpeechManager.back += OnBackEvent;
            SpeechManager.intro += OnIntroEvent;
            SpeechManager.supports += OnSupportsEvent;
            SpeechManager.roads += OnRoadsEvent;
            SpeechManager.roomType += OnRoomTypeEvent;
            SpeechManager.activeRoomType += OnActiveRoomType;
            SpeechManager.activeRoomFloor += OnActiveRoomFloor;
            SpeechManager.openRoomType += OnOpenRoomTypeEvent;
            SpeechManager.size += OnSizeEvent;
            SpeechManager.walk += OnWalkEvent;
            SpeechManager.overlook += OnOverlookEvent;
            SpeechManager.livingroom += OnLivingRoomEvent;
            SpeechManager.bedroom += OnBedRoomEvent;
            SpeechManager.toilets += OnToiletsEvent;
            SpeechManager.kitchen += OnKitchenEvent;
        }

        private void Start()
        {
            StartCoroutine(CoroutineReactiveMainUI());
        }

        /// <summary>
        /// Keeps the main 3D UI active for the rest of one frame plus one second, then deactivates
        /// it; while active, Unity runs Awake and OnEnable on its components.
        /// </summary>
        IEnumerator CoroutineReactiveMainUI()
        {
            vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(1);
            vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(false);
        }


        #region From VR 3D UI Main
        private void OnZoomInEvent()
        {
            // Only an active zoom button responds, so a zoom command does nothing while the
            // trigger's zoom buttons are hidden.
            VRButtonBase buttonZoomIn = vrManager.vrPlayer.vr3DUIMainMenuTrigger.buttonZoomIn;
            if (buttonZoomIn.gameObject.activeSelf)
            {
                StartCoroutine(CoroutineZoomIn(buttonZoomIn));
            }
        }

        private void OnZoomOutEvent()
        {
            VRButtonBase buttonZoomOut = vrManager.vrPlayer.vr3DUIMainMenuTrigger.buttonZoomOut;
            if (buttonZoomOut.gameObject.activeSelf)
            {
                StartCoroutine( CoroutineZoomout(buttonZoomOut));
            }
        }

        /// <summary>
        /// Calls OnGazing 30 times, once per frame end, so one spoken command zooms about as far as
        /// 30 frames of gaze would.
        /// </summary>
        private IEnumerator CoroutineZoomIn(VRButtonBase zoomin)
        {
            for (int i = 0; i < 30; i++)
            {
                zoomin.OnGazing();
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Same 30-frame loop as CoroutineZoomIn, in the other direction.
        /// </summary>
        private IEnumerator CoroutineZoomout(VRButtonBase zoomout)
        {
            for (int i = 0; i < 30; i++)
            {
                zoomout.OnGazing();
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Calling the walk button's timeout directly skips its gaze timer; since base
        /// OnGazeTimeout clears isReady, a gaze already resting on that button will not fire it
        /// again until the gaze exits.
        /// </summary>
        private void OnForwardEvent()
        {
            VRButtonBase walk = vrManager.vrPlayer.vr3DUIMainMenuTrigger.buttonWalk;
            if (walk.gameObject.activeSelf)
            {
                walk.OnGazeTimeout();
            }
        }

        private void OnStopEvent()
        {
            VRButtonBase stop = vrManager.vrPlayer.vr3DUIMainMenuTrigger.buttonStop;
            if (stop.gameObject.activeSelf)
            {
                stop.OnGazeTimeout();
            }
        }

        /// <summary>
        /// Chooses the back action for the current level; in the walk view the overlook button
        /// serves as back, and every other level ignores the command.
        /// </summary>
        private void OnBackEvent()
        {
            switch (vrManager.curMenuLevel)
            {
                case MenuLeve.None:
                    break;
                case MenuLeve.MainTotal:
                    break;
                case MenuLeve.MainRoomType:
                    vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.back.OnGazeTimeout();
                    break;
                case MenuLeve.RoomOverLook:
                    vrManager.vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.back.OnGazeTimeout();
                    break;
                case MenuLeve.RoomWalk:
                    vrManager.vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.overlook.OnGazeTimeout();
                    break;
                case MenuLeve.RoomOutPosition:
                    break;
                case MenuLeve.Welcome:
                    break;
                default:
                    break;
            }
        }

        private void OnIntroEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.MainTotal)
            {
                // Activating and then deactivating leaves the main UI inactive whatever its
                // earlier state, running its components' enable and disable callbacks before the
                // introduction toggle is flipped.
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(true);
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(false);
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainTotal.toggleIntroduction.OnGazeTimeout();
            }
        }

        private void OnSupportsEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.MainTotal)
            {
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(true);
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(false);
                // Same activate-then-deactivate step as OnIntroEvent, then flips the supports
                // toggle.
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainTotal.toggleSupports.OnGazeTimeout();
            }
        }

        private void OnRoadsEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.MainTotal)
            {
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(true);
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(false);
                // Same step, then flips the roads toggle.
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainTotal.toggleRoads.OnGazeTimeout();
            }
        }

        private void OnRoomTypeEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.MainTotal)
            {
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(true);
                vrManager.vrPlayer.vr3DUIMain.gameObject.SetActive(false);
                // The room-type command flips the building-number toggle, whose switch-on moves
                // the manager to the room-type level.
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainTotal.toggleBuildingNumber.OnGazeTimeout();
            }
        }

        /// <summary>
        /// roomName must not be null, since Equals is called on it. The first toggle whose
        /// GameObject name matches exactly is pressed; no match does nothing.
        /// </summary>
        private void OnActiveRoomType(string roomName)
        {
            if (vrManager.curMenuLevel == MenuLeve.MainRoomType)
            {
                foreach (var item in vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.listToggleRoomType)
                {
                    if (roomName.Equals(item.name))
                    {
                        item.OnGazeTimeout();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only in the overlook view, and returns at once when the active room type's group
        /// has exactly one entry. Example: with keys for two floors, naming the floor already
        /// active does nothing. Naming the other floor presses the toggle whose GameObject name
        /// equals roomFloor.ToString().
        /// </summary>
        private void OnActiveRoomFloor(RoomFloor roomFloor)
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomOverLook)
            {
                bool isHaved = false;
                RoomGroup roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeName];
                if (roomGroup.Count == 1)
                {
                    return;
                }

                foreach (var item in roomGroup.keys)
                {
                    if (roomFloor.Equals(item))
                    {
                        isHaved = true;
                        break;
                    }
                }
                if (isHaved && !roomFloor.Equals(Manager.activeFloor))
                {
                    foreach (var item in vrManager.vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.listToggleRoomFloor)
                    {
                        if (item.name.Equals(roomFloor.ToString()))
                        {
                            item.OnGazeTimeout();
                            break;
                        }
                    }
                }
            }
        }

        private void OnOpenRoomTypeEvent()
        {
            // Without an active room type name the command is ignored, even at the room-type
            // level.
            if (string.IsNullOrEmpty(Manager.activeRoomTypeName))
            {
                return;
            }
            if (vrManager.curMenuLevel == MenuLeve.MainRoomType)
            {
                // Goes through the trigger's detail button, which forwards to the room-type
                // panel's detail button and its loading sequence.
                vrManager.vrPlayer.vr3DUIMainMenuTrigger.vrButtonDetailTrigger.OnGazeTimeout();
            }
        }

        private void OnSizeEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomOverLook)
            {
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.size.OnGazeTimeout();
            }
        }

        private void OnWalkEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomOverLook)
            {
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_RoomOverlook.roaming.OnGazeTimeout();
            }
        }

        private void OnOverlookEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                vrManager.vrPlayer.vr3DUIMain.vr3DUI_RoomWalk.overlook.OnGazeTimeout();
            }
        }

        /// <summary>
        /// Each room command passes a fixed name string to TogglePositionByName and acts only in
        /// the walk view.
        /// </summary>
        private void OnLivingRoomEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                vrManager.vrPlayer.TogglePositionByName("客厅");
            }
        }

        private void OnBedRoomEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                vrManager.vrPlayer.TogglePositionByName("卧");
            }
        }

        public void OnToiletsEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                vrManager.vrPlayer.TogglePositionByName("卫生间");
            }
        }

        public void OnKitchenEvent()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                vrManager.vrPlayer.TogglePositionByName("厨房");
            }
        }
        #endregion
    }
}
