/*
 * Toggle for one floor of the active room type. Choosing a floor other than Manager.activeFloor
 * runs LoadEvent under Loading, which waits for the floor's asset bundle and prompts on slow or
 * failed downloads. It then hides and unloads the previous floor, shows the new one, sets
 * Manager.activeFloor, refreshes the third and fourth screen buttons and reports a view count.
 * onLoadComplete gets true on success, and false only when a failed download is cancelled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIRoomFloorButton : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;
        [SerializeField]
        private Text m_Text;

        public RoomFloor floor = RoomFloor.F1;
        public BoolCallback onLoadComplete;

        public bool isOn
        {
            get { return m_Toggle.isOn; }
            set { m_Toggle.isOn = value; }
        }

        public Toggle.ToggleEvent onValueChanged
        {
            get { return m_Toggle.onValueChanged; }
        }

        /// <summary>
        /// The label text is the floor enum's name, taken from the serialized floor value.
        /// </summary>
        void Awake()
        {
            m_Text.text = floor.ToString();
            m_Toggle.onValueChanged.AddListener(ToggleValueChanged);
        }

        void ToggleValueChanged(bool state)
        {
            // Selecting or deselecting the floor that is already active does nothing.
            if (Manager.activeFloor == floor)
            {
                return;
            }

            if (state)
                Loading.Load(LoadEvent);

            // Any change of a floor that is not active, on or off, also turns on the third
            // screen's unactive toggle.
            Manager.nui.landscape.third.buttons.unactive.isOn = true;
        }

        /// <summary>
        /// Runs the load with no error callback, in the parameterless form passed to Loading.Load.
        /// </summary>
        IEnumerator LoadEvent()
        {
            yield return UCoroutine.Start(LoadEvent(null));
        }

        public IEnumerator LoadEvent(Callback errorCallback)
        {
            Room room = Manager.main.roomGroup[Manager.activeRoomTypeName][floor];

            bool redownload = true;

            // 检查下载
            while (redownload)
            {
                redownload = false;

                // A bundle that is neither cached nor finished is moved up in the download queue.
                if (!room.assetBundle.beCached && !room.assetBundle.isDone)
                {
                    DLManager.Priority(room.assetBundle);
                }

                // Reset on each pass, so after OK the wait starts over and the prompt returns
                // after another 15 seconds.
                float waitTime = 0;

                // Adds up frame time while waiting; past 15 seconds it prompts instead, with only
                // a confirm button in remote mode.
                while (!room.assetBundle.isDone)
                {
                    waitTime += Time.deltaTime;
                    if (waitTime > 15)
                    {
                        if (Manager.startMode == StartMode.Remote)
                            Manager.DisplayDialog("网速太慢,请耐心等待.", "确定", string.Empty);
                        else
                            Manager.DisplayDialog("网速太慢,是否继续等待？", "确定", "取消");

                        // Checks the dialog each frame; OK restarts the outer check without
                        // unloading the bundle.
                        while (!redownload)
                        {
                            switch (Manager.dialogState)
                            {
                                case DialogState.Wait:
                                    yield return new WaitForEndOfFrame();
                                    break;
                                // An Unload that cleared the dialog (None) ends the load as Cancel does.
                                case DialogState.None:
                                case DialogState.Cancel:
                                    if (errorCallback != null)
                                        errorCallback();
                                    yield break;
                                case DialogState.OK:
                                    redownload = true;
                                    break;
                            }
                        }
                        // Leaves the bundle wait so the redownload check below restarts the pass.
                        break;
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                if (redownload)
                    continue;

                // A finished bundle with an error is the failed case; with no error the loop ends
                // and the floor is shown.
                if (!string.IsNullOrEmpty(room.assetBundle.error))
                {
                    // The failed download is dropped, so a retry downloads it again. In remote mode
                    // it is retried at once with no prompt, and may retry without end.
                    room.assetBundle.Unload();
                    if (Manager.startMode == StartMode.Remote)
                    {
                        redownload = true;
                        continue;
                    }

                    Manager.DisplayDialog("下载出错，是否继续尝试？", "确定", "取消");

                    while (!redownload)
                    {
                        switch (Manager.dialogState)
                        {
                            case DialogState.Wait:
                                yield return new WaitForEndOfFrame();
                                break;
                            // Only this cancel path reports onLoadComplete(false); a cancel on the
                            // slow-download prompt does not. An Unload that cleared the dialog
                            // (None) ends the load as Cancel does.
                            case DialogState.None:
                            case DialogState.Cancel:
                                if (errorCallback != null)
                                    errorCallback();
                                if (onLoadComplete != null)
                                    onLoadComplete(false);
                                yield break;
                            case DialogState.OK:
                                redownload = true;
                                break;
                        }
                    }
                }
            }

            // The previous floor is looked up in the current room type's group and hidden before
            // its unload is awaited.
            if (Manager.activeFloor != RoomFloor.None)
            {
                // 释放上一个对象
                RoomGroup roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeName];
                Room roomLast = roomGroup[Manager.activeFloor];
                if (roomLast != null)
                    roomLast.gameObject.SetActive(false);
                if (roomLast != null)
                    yield return UCoroutine.Start(roomLast.Unload());
            }

            room.overLookView.Play();

            room.transform.localScale = Vector3.one;
            // 激活当前对象并加载udv
            room.gameObject.SetActive(true);
            // activeFloor is set as soon as the room is shown, while room.Load runs on without
            // being awaited.
            Manager.activeFloor = floor;
            UCoroutine.Start(room.Load());

            Manager.nui.landscape.third.buttons.CheckPlanAndShare();
            // The fourth screen's buttons are awaited, so onLoadComplete(true) comes after they
            // are set up; the view count request is not awaited.
            yield return UCoroutine.Start(Manager.nui.landscape.fourth.buttons.Init());
            UCoroutine.Start(AddScanCount());

            if (onLoadComplete != null)
                onLoadComplete(true);
        }

        /// <summary>
        /// Posts the model id for the active floor, the user id and type "2"; an error is only
        /// logged together with that id.
        /// </summary>
        IEnumerator AddScanCount()
        {
            WWWForm form = new WWWForm();
            form.AddField("modeId", Manager.activeRoomTypeData.GetID(Manager.activeFloor));
            form.AddField("userId", Manager.userID);
            form.AddField("type", "2");

            UWWW www = new UWWW(Config.url + Config.addScanCountURL, form);

            yield return www.WaitComplete();

            if (!string.IsNullOrEmpty(www.error))
            {
                UDebug.LogError("添加户型浏览量出错：" + www.error);
                UDebug.Log(Manager.activeRoomTypeData.GetID(Manager.activeFloor));
            }
        }
    }
}
