/*
 * Mirrors UI and camera state between a property consultant and a remote viewer. On the consultant
 * side, input coroutines and UI bindings write into the shared data object and queue snapshots
 * through Send, and SendListen drains that queue over OLNectwork. On the other side, received
 * bytes are decoded into receiveList, and ReceiveListen applies them in arrival order, one at a
 * time. Nothing runs outside the Remote start mode, and Manager.userType decides which side starts
 * when loading finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VELNELIA.VALDEZO.UI;
using UnityEngine.EventSystems;

namespace VELNELIA.VALDEZO
{
	public class OLManager : MonoBehaviour
	{
		/// <summary>
		/// Live state that the consultant's listeners write into and that the receiving side
		/// replaces with each applied entry.
		/// </summary>
		[System.NonSerialized]
		public OLData data	= new OLData();
		[System.NonSerialized]
		public List<OLData> sendList	= new List<OLData>();
		/// <summary>
		/// Incoming states, filled by OnReceiveBytes and consumed from the front by ReceiveListen.
		/// </summary>
		[System.NonSerialized]
		public List<OLData> receiveList = new List<OLData>();

		void Awake()
		{
			// Outside Remote mode the component removes itself when loading starts; only the
			// consultant wires UI changes to Send.
			Manager.startLoadEvent += delegate()
			{
				if(Manager.startMode != StartMode.Remote)
				{
					Object.DestroyImmediate(this);
					return;
				}

				if(Manager.userType == UserType.PropertyConsultant)
				{
                    data.Bind(Send);
				}
			};

			// The mode is tested only when the events fire, so StartRemote repeats the Remote
			// check itself.
			Manager.loadDoneEvent += StartRemote;
		}

		void StartRemote()
		{
			if(Manager.startMode != StartMode.Remote)
			{
				return;
			}

			if(Manager.userType != UserType.PropertyConsultant)
			{
				OLNectwork.onReceiveBytes += OnReceiveBytes;
				UCoroutine.Start(ReceiveListen());
			}
			else
			{
				UCoroutine.Start(SendListen());
				UCoroutine.Start(PictureViewerListen());
				UCoroutine.Start(ControlsListen());
			}
		}

        /// <summary>
        /// Builds a snapshot. When isControls is false, the camera block is marked inactive and its
        /// angles and distance are zeroed. With no open PictureViewer, the viewer block is zeroed
        /// as well.
        /// </summary>
        void Send(bool isControls)
        {
            data.csd.active = isControls ? 1 : 0;
            if (data.csd.active == 0)
            {
                data.csd.angleH = 0;
                data.csd.angleV = 0;
                data.csd.distance = 0;
            }
            if(PictureViewer.current == null)
            {
                data.pvd.horizontal = 0;
                data.pvd.vertical = 0;
                data.pvd.scale = 0;
            }
            // Queues the result of Clone rather than the live data object, which the listeners
            // keep overwriting.
            sendList.Add(data.Clone());
        }

        /// <summary>
        /// Used for picture-viewer updates, so those snapshots always go out with csd.active 0.
        /// </summary>
        void Send()
        {
            Send(false);
        }

        /// <summary>
        /// While keys are held, sends camera state at most once per 0.1 s, then sends once more
        /// after release through keyUp, so the resting position also goes out. Keys are ignored
        /// while a UI element has focus. A floor's room controls are read when one is active;
        /// otherwise the main controls are read.
        /// </summary>
        IEnumerator ControlsListen()
        {
            bool keyUp = false;

            while (true)
            {
                if (Loading.isLoading)
                {
                    yield return new WaitForEndOfFrame();
                }
                else if (Manager.activeFloor != RoomFloor.None)
                {
                    if (Input.anyKey)
                    {
                        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
                        {
                            keyUp = true;
                            data.csd.Update(Manager.activeRoom.controls);
                            Send(true);
                            // About ten sends a second; continue skips the release branch while
                            // keys stay down.
                            yield return new WaitForSeconds(0.1f);
                            continue;
                        }
                    }

                    if (keyUp)
                    {
                        data.csd.Update(Manager.activeRoom.controls);
                        Send(true);
                        keyUp = false;
                    }
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    if (Input.anyKey)
                    {
                        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
                        {
                            keyUp = true;
                            data.csd.Update(Manager.main.controls);
                            Send(true);
                            yield return new WaitForSeconds(0.1f);
                            continue;
                        }
                    }

                    if (keyUp)
                    {
                        data.csd.Update(Manager.main.controls);
                        Send(true);
                        keyUp = false;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Uses the same throttle-and-final-send pattern for the picture viewer, with the scroll
        /// wheel also counting as input.
        /// </summary>
        IEnumerator PictureViewerListen()
        {
            bool keyUp = false;

            while (true)
            {
                if (PictureViewer.current != null)
                {
                    if (Input.anyKey || Input.GetAxis("Mouse ScrollWheel") != 0)
                    {
                        keyUp = true;
                        data.pvd.Update(PictureViewer.current);
                        Send();
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }

                    if (keyUp)
                    {
                        data.pvd.Update(PictureViewer.current);
                        Send();
                        keyUp = false;
                    }

                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// The head entry stays queued until its network send completes, and a 0.1 s pause follows
        /// each send.
        /// </summary>
        IEnumerator SendListen()
        {
            while (true)
            {
                if (sendList.Count > 0)
                {
                    UDebug.Log(OLData.GetData(OLData.GetBytes(sendList[0])).ToString());
                    yield return OLNectwork.Send(OLNetworkSendType.Bytes, OLData.GetBytes(sendList[0]));
                    sendList.RemoveAt(0);
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Each state's Apply coroutine, which may wait on page changes and loading, finishes
        /// before the next entry is taken.
        /// </summary>
        IEnumerator ReceiveListen()
        {
            while (true)
            {
                if (receiveList.Count > 0)
                {
                    OLData target = receiveList[0];
                    yield return UCoroutine.Start(data.Apply(receiveList[0]));
                    // data becomes the applied entry only after Apply has run against the previous
                    // state.
                    data = target;
                    receiveList.RemoveAt(0);
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// The parameter shadows the data field. Decoding happens here; applying happens later in
        /// ReceiveListen.
        /// </summary>
        void OnReceiveBytes(byte[] data)
        {
            OLData d = OLData.GetData(data);
            UDebug.Log(d.ToString());
            receiveList.Add(d);
        }
    }
}
