/*
 * Sends one-way notifications from Unity to the host Android activity. Each public method passes a
 * fixed Java method name, plus any string payload, to Method. Method fetches the current activity
 * through UnityPlayer and calls that method by name.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.Internal {
	internal static class ExternalCall {
		public static void Ready() {
			Method("unityReady");
		}
		public static void Landscape() {
			Method("unityLandscape");
		}
		public static void Protrait() {
			Method("unityProtrait");
		}
		public static void OpenPlan(string roomID) {
			Method("unityOpenPlan", roomID);
		}
		public static void CloseRemote(CloseRemoteState state) {
			// The enum travels as its integer in text form, for example "1", which is the same
			// form MessageReceiver.CloseRemote parses back.
			Method("unityCloseRemote", ((int)state).ToString());
		}
		public static void DisplayDialog(string message, string ok, string cancel) {
			Method("unityDisplayDialog", message, ok, cancel);
		}
		public static void ShareRoom(string roomID) {
			Method("unityShareRoom", roomID);
		}
		public static void UnloadDone() {
			Method("unityUnloadDone");
		}
		public static void LoadDone() {
			Method("unityLoadDone");
		}
		public static void Intro() {
			Method("unityIntro");
		}
		public static void Supports() {
			Method("unitySupports");
		}
		public static void Roads() {
			Method("unityRoads");
		}
		public static void RoomType(string id) {
			Method("unityRoomType", id);
		}
		public static void OpenSpeechControl() {
			Method("unityOpenSpeechControl");
		}
		public static void CloseSpeechControl() {
			Method("unityCloseSpeechControl");
		}
		public static void InitSpeechControl() {
			Method("unityInitSpeechControl");
		}
		/// <summary>
		/// The activity must declare a method with this exact name that takes as many arguments as
		/// are passed. The activity is looked up again on every call, and both wrappers are
		/// released after it.
		/// </summary>
		private static void Method(string name, params object[] args) {
			using (var c_unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var c_currentActivity = c_unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				c_currentActivity.Call(name, args);
			}
		}
	}
}
