/*
 * Turns voice commands into static events that other code subscribes to. Each Speech_* method does
 * nothing while the component is disabled. Otherwise it raises its event if anyone has subscribed,
 * then logs the command name. Awake disables the component and listens for display-mode changes,
 * and the component enables itself only for VR, where it also starts
 * ExternalCall.InitSpeechControl. The events are static, so subscribers need no reference to this
 * object, and OnDestroy clears every one of them along with the mode subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using VELNELIA.VALDEZO.Internal;
using System;

namespace VELNELIA.VALDEZO {
	[AddComponentMenu("")]
	public sealed class SpeechManager : MonoBehaviour {

        ///放大
        public static event Callback zoomIn;
        ///缩小
        public static event Callback zoomOut;
        ///前进
        public static event Callback forward;
        ///后退
        public static event Callback backward;
        ///停止
        public static event Callback stop;
        ///返回
        public static event Callback back;
        ///裸空间/设计介绍
        public static event Callback intro;
        ///承重/结构
        public static event Callback supports;
        ///道路
        public static event Callback roads;
        ///户型/功能
        public static event Callback roomType;
		/// <summary>
		/// Receives the room name exactly as Speech_ActiveRoomType gets it, with no checks, so null
		/// or empty names are passed through too.
		/// </summary>
		public static event StringCallback activeRoomType;
		/// <summary>
		/// The parsed integer is cast straight to RoomFloor, and a C# enum cast succeeds even for
		/// numbers that match no named member, so subscribers may get such a value.
		/// </summary>
		public static event System.Action<RoomFloor> activeRoomFloor;
        ///打开户型分析
        public static event Callback openRoomType;
        ///空间
        public static event Callback size;
        ///步行体验
        public static event Callback walk;
        ///总览
        public static event Callback overlook;
        ///客厅
        public static event Callback livingroom;
        ///卧室
        public static event Callback bedroom;
        ///卫生间
        public static event Callback toilets;
        ///厨房
        public static event Callback kitchen;

        void Speech_ZoomIn() {
            // The component stays disabled until a display-mode change reports VR, so commands
            // that arrive in any other mode are dropped without a log line.
            if (!enabled) return;
            // The null check matters when no handler has subscribed, because invoking a null event
            // would throw; the command is still logged in that case.
            if (zoomIn != null) zoomIn();
            // Logging runs only after every subscriber has returned, so a subscriber that throws
            // stops the log line, and the exception goes on to the caller.
            UDebug.LogFormat("Speech:{0}"
                , "zoomIn");
        }

        void Speech_ZoomOut() {
            if (!enabled) return;
            if (zoomOut != null) zoomOut();
            UDebug.LogFormat("Speech:{0}"
                            , "zoomOut");
        }

        void Speech_Forward() {
            if (!enabled) return;
            if (forward != null) forward();
            UDebug.LogFormat("Speech:{0}"
                            , "forward");
        }

        void Speech_Backward() {
            if (!enabled) return;
            if (backward != null) backward();
            UDebug.LogFormat("Speech:{0}"
                            , "backward");
        }

        void Speech_Stop() {
            if (!enabled) return;
            if (stop != null) stop();
            UDebug.LogFormat("Speech:{0}"
                            , "stop");
        }

        void Speech_Back() {
            if (!enabled) return;
            if (back != null) back();
            UDebug.LogFormat("Speech:{0}"
                            , "back");
        }

        void Speech_Intro() {
            if (!enabled) return;
            if (intro != null) intro();
            UDebug.LogFormat("Speech:{0}"
                            , "intro");
        }

        void Speech_Supports() {
            if (!enabled) return;
            if (supports != null) supports();
            UDebug.LogFormat("Speech:{0}"
                            , "supports");
        }

        void Speech_Roads() {
            if (!enabled) return;
            if (roads != null) roads();
            UDebug.LogFormat("Speech:{0}"
                            , "roads");
        }

        void Speech_RoomType() {
            if (!enabled) return;
            if (roomType != null) roomType();
            UDebug.LogFormat("Speech:{0}"
                            , "roomType");
        }

		void Speech_ActiveRoomType(string roomName) {
            if (!enabled) return;
            if (activeRoomType != null) activeRoomType(roomName);
            UDebug.LogFormat("Speech:{0}"
                            , "activeRoomType");
		}

		/// <summary>
		/// A string that is not an integer makes int.Parse throw; the catch logs the exception and
		/// drops the command, without the log line below.
		/// </summary>
		void Speech_ActiveRoomFloor(string roomFloor) {
            if (!enabled) return;
            try {
                // An exception thrown by a subscriber is logged by the same catch.
                if (activeRoomFloor != null) activeRoomFloor((RoomFloor)int.Parse(roomFloor));
            }
            catch (Exception e) {
                UDebug.LogException(e);
                return;
            }
            UDebug.LogFormat("Speech:{0}"
                            , "activeRoomFloor");
		}

        void Speech_OpenRoomType() {
            if (!enabled) return;
            if (openRoomType != null) openRoomType();
            UDebug.LogFormat("Speech:{0}"
                            , "openRoomType");
        }

        void Speech_Size() {
            if (!enabled) return;
            if (size != null) size();
            UDebug.LogFormat("Speech:{0}"
                            , "size");
        }

        void Speech_Walk() {
            if (!enabled) return;
            if (walk != null) walk();
            UDebug.LogFormat("Speech:{0}"
                            , "walk");
        }

        void Speech_Overlook() {
            if (!enabled) return;
            if (overlook != null) overlook();
            UDebug.LogFormat("Speech:{0}"
                            , "overlook");
        }

        void Speech_Livingroom() {
            if (!enabled) return;
            if (livingroom != null) livingroom();
            UDebug.LogFormat("Speech:{0}"
                            , "livingroom");
        }

        void Speech_Bedroom() {
            if (!enabled) return;
            if (bedroom != null) bedroom();
            UDebug.LogFormat("Speech:{0}"
                            , "bedroom");
        }

        void Speech_Toilets() {
            if (!enabled) return;
            if (toilets != null) toilets();
            UDebug.LogFormat("Speech:{0}"
                            , "toilets");
        }

        void Speech_Kitchen() {
            if (!enabled) return;
            if (kitchen != null) kitchen();
            UDebug.LogFormat("Speech:{0}"
                            , "kitchen");
        }

        void Awake() {
            // Disabling here, before the first frame, keeps the Speech_* methods inert until a
            // mode change turns them on.
            enabled = false;
            Manager.changeDisplayModeEvent += OnChangeDisplayModeEvent;
        }

        void OnChangeDisplayModeEvent(DisplayMode mode) {
            // Any later switch away from VR disables the component again, so speech commands stop
            // taking effect at once.
            enabled = mode == DisplayMode.VR;
            // Runs on every change event that reports VR, so repeated VR notifications call
            // InitSpeechControl repeatedly.
            if (enabled) ExternalCall.InitSpeechControl();
        }

        void Update() {
            if (Input.GetMouseButtonDown(0)) {

            }
            if (Input.GetMouseButtonUp(0)) {

            }
        }

        void OnDisable() {
            try {
            }
            catch {
            }
        }

        void OnDestroy() {
            // These events are static and shared by every instance, so destroying any one
            // SpeechManager removes all subscribers, including those added by other objects.
            zoomIn = null;
            zoomOut = null;
            forward = null;
            backward = null;
            stop = null;
            back = null;
            intro = null;
            supports = null;
            roads = null;
            roomType = null;
            activeRoomType = null;
            activeRoomFloor = null;
            openRoomType = null;
            size = null;
            walk = null;
            overlook = null;
            livingroom = null;
            bedroom = null;
            toilets = null;
            kitchen = null;
			// Without this, Manager would keep a delegate to the destroyed component and call into
			// it on the next mode change.
			Manager.changeDisplayModeEvent -= OnChangeDisplayModeEvent;
        }
	}
}
