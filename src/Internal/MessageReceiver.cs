/*
 * Receives messages the host app sends to this GameObject by method name, so the private handlers
 * have no callers in code. Each handler logs the call, then calls Manager, sets its dialogState or
 * raises an optional event delegate.
 */
using System;
using UnityEngine;

namespace VELNELIA.VALDEZO.Internal {
	[AddComponentMenu("")]
	internal sealed class MessageReceiver : MonoBehaviour {
		private void Reset() {
			UDebug.LogFormat("MessageReceiver:{0}", "Reset");
			Manager.Reset();
		}
		private void Load(string info) {
			UDebug.LogFormat("MessageReceiver:{0}({1})", "Load", info);
			Manager.Load(info);
		}
		private void LoadOfRoomType(string info) {
			UDebug.LogFormat("MessageReceiver:{0}({1})", "LoadOfRoomType", info);
			Manager.LoadOfRoomType(info);
		}
		private void Unload() {
			UDebug.LogFormat("MessageReceiver:{0}", "Unload");
			Manager.Unload();
		}
		private void Portrait() {
			UDebug.LogFormat("MessageReceiver:{0}", "Portrait");
			Manager.Portrait();
		}
		private void Landscape() {
			UDebug.LogFormat("MessageReceiver:{0}", "Landscape");
			Manager.Landscape();
		}
		private void CloseRemote(string state) {
			UDebug.LogFormat("MessageReceiver:{0}({1})", "CloseRemote", state);
			// Empty, non-numeric or out-of-range text throws here; the exception is logged and
			// Manager is not called.
			try {
				Manager.CloseRemote((CloseRemoteState)int.Parse(state));
			} catch (Exception e) {
				UDebug.LogException(e);
			}
		}
		private void DisplayDialogReturn(string value) {
			UDebug.LogFormat("MessageReceiver:{0}({1})", "DisplayDialogReturn", value);
			// There is no catch here, so a non-numeric value throws and dialogState keeps its
			// previous value.
			Manager.dialogState = (DialogState)int.Parse(value);
		}
		private void Intro() {
			UDebug.LogFormat("MessageReceiver:{0}", "Intro");
			// An event with no subscribers is null, so this check avoids a NullReferenceException,
			// as in the handlers below.
			if(Manager.introEvent != null) {
				Manager.introEvent();
			}
		}
		private void Supports() {
			UDebug.LogFormat("MessageReceiver:{0}", "Supports");
			if(Manager.supportsEvent != null) {
				Manager.supportsEvent();
			}
		}
		private void Roads() {
			UDebug.LogFormat("MessageReceiver:{0}", "Roads");
			if(Manager.roadsEvent != null) {
				Manager.roadsEvent();
			}
		}
		private void RoomType(string roomName) {
			UDebug.LogFormat("MessageReceiver:{0}({1})", "RoomType", roomName);
			if(Manager.roomTypeEvent != null) {
				Manager.roomTypeEvent(roomName);
			}
		}
		private void OpenRoomType(string floorID) {
			UDebug.LogFormat("MessageReceiver:{0}({1})", "OpenRoomType", floorID);
			if(Manager.openRoomTypeEvent != null) {
				Manager.openRoomTypeEvent(floorID);
			}
		}
	}
}
