/*
 * Runs the start-up loading screen through Manager events. beginLoadEvent runs CheckNetwork, which
 * shows either an offline label, a start button, or the progress bar at once, and waits on the
 * start button when there is no usable network. downloadProgressEvent fills the bar, and
 * loadDoneEvent fades the canvas out and destroys the object. The start button re-initialises
 * network data, and a dialog offers a retry until the data is online or the user cancels. While
 * enabled, it rescales the canvas to the screen height and shows the back button only in landscape
 * outside remote mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI {
    [AddComponentMenu("")]
    public sealed class NUIStart : MonoBehaviour {
        public Button back;
        public Button beginLoad;
        public CanvasGroup canvasGroup;
        public Slider progress;
        public Text progressLabel;
        public GameObject animat;
        public GameObject offlineLabel;
        public Text remoteLabel;
        public CanvasScaler canvasScaler;
        public Text tips;

        /// <summary>
        /// Set only once the start button has loaded online data; this releases the wait in
        /// CheckNetwork.
        /// </summary>
        bool m_StartLoad;
        /// <summary>
        /// Handle of the CheckScale loop, kept so OnDisable can stop it.
        /// </summary>
        Coroutine m_ScaleCor;

        void Awake() {
            // Show's flags are start button, progress bar, spinner and offline label, so only the
            // spinner shows here.
            Show(false, false, true, false);
            m_StartLoad = false;
            Manager.beginLoadEvent += CheckNetwork;
            Manager.downloadProgressEvent += Progress;
            Manager.loadDoneEvent += WhenManagerLoadDone;
            OLNectwork.remoteState += RemoteState;
            Manager.startLoadEvent += () => {
                // The remote status label shows only in remote start mode.
                remoteLabel.gameObject.SetActive(Manager.startMode == StartMode.Remote);
            };
        }

        void RemoteState(string msg) {
            remoteLabel.text = msg;
        }

        /// <summary>
        /// The screen destroys itself once loading is done, while the remote status event lives on.
        /// </summary>
        void OnDestroy() {
            OLNectwork.remoteState -= RemoteState;
        }

        void LandscapeEvent() {
            // In remote mode the back button is left as it is.
            if(Manager.startMode != StartMode.Remote) {
                back.gameObject.SetActive(true);
            }
        }

        void PortraitEvent() {
            if(Manager.startMode != StartMode.Remote) {
                back.gameObject.SetActive(false);
            }
        }

        System.Collections.IEnumerator CheckNetwork() {
            // Cached data allows an offline load, so the spinner and offline label show. With
            // offline data, no reachability, or carrier data while mobile downloads are off, the
            // screen waits for the start button. Otherwise the progress bar shows at once.
            if(NetDataManager.canOfflineLoad) {
                Show(false, false, true, true);
            } else if(NetDataManager.offline || (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && !Manager.mobileNetworkDownload) || Application.internetReachability == NetworkReachability.NotReachable) {
                Show(true, false, false, false);
                // Holds this coroutine until Internal_BeginLoadOnClickEvent sets m_StartLoad.
                while(!m_StartLoad) {
                    yield return new WaitForEndOfFrame();
                }
            } else {
                Show(false, true, true, false);
            }

            yield return null;
        }

        public void Show(bool beginLoad, bool progress, bool animat, bool offlineLabel) {
            this.beginLoad.gameObject.SetActive(beginLoad);
            this.progress.gameObject.SetActive(progress);
            this.animat.SetActive(animat);
            this.offlineLabel.SetActive(offlineLabel);
        }

        void BackOnClickEvent() {
            Manager.Portrait();
        }

        void BeginLoadOnClickEvent() {
            UCoroutine.Start(Internal_BeginLoadOnClickEvent());
        }

        System.Collections.IEnumerator Internal_BeginLoadOnClickEvent() {
            while(true) {
                // Waits for Init with the project id to finish before reading the offline flag.
                yield return UCoroutine.Start(NetDataManager.Init(Manager.projectID));
                if(!NetDataManager.offline) {
                    m_StartLoad = true;
                    Show(false, true, true, false);
                    break;
                } else {
                    // A dialog whose OK button retries and whose Cancel button gives up.
                    Manager.DisplayDialog("网络错误,是否重试？", "重试", "取消");
                    bool retry = false;
                    // Polls the dialog state each frame; an Unload that cleared the dialog (None)
                    // counts as Cancel.
                    while(!retry) {
                        switch(Manager.dialogState) {
                            case DialogState.Wait:
                                yield return new WaitForEndOfFrame();
                                // This break leaves only the switch, so the while loop polls again
                                // next frame.
                                break;
                            case DialogState.None:
                            case DialogState.Cancel:
                                // Cancelling restores the start button, and m_StartLoad stays
                                // false, so CheckNetwork keeps waiting for another try.
                                Show(true, false, false, false);
                                yield break;
                            case DialogState.OK:
                                // OK ends the poll, and the outer loop calls Init again.
                                retry = true;
                                break;
                        }
                    }
                }
            }
        }

        void WhenManagerLoadDone() {
            UCoroutine.Start(Hide());
        }

        System.Collections.IEnumerator Hide() {
            // Fades over 0.5 seconds: at 60 fps each frame adds about 0.033, so alpha reaches 0
            // after about 30 frames. Clamp01 makes factor land exactly on 1, which ends the loop.
            float factor = 0, time = 0.5f;
            while(factor != 1) {
                factor += Time.deltaTime / time;
                factor = Mathf.Clamp01(factor);
                canvasGroup.alpha = Mathf.Lerp(1, 0, factor);
                yield return new WaitForEndOfFrame();
            }

            // Destroying the object runs OnDisable and OnDestroy, which unhook the orientation and
            // remote status handlers.
            DestroyImmediate(gameObject);
        }

        private void OnDisable() {
            UCoroutine.Stop(m_ScaleCor);
            Manager.landscapeEvent -= LandscapeEvent;
            Manager.portraitEvent -= PortraitEvent;
        }

        private void OnEnable() {
            back.onClick.AddListener(BackOnClickEvent);
            beginLoad.onClick.AddListener(BeginLoadOnClickEvent);
            // All state widgets start hidden until CheckNetwork picks one.
            offlineLabel.SetActive(false);
            beginLoad.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
            animat.SetActive(false);
            m_ScaleCor = UCoroutine.Start(CheckScale());
            Manager.landscapeEvent += LandscapeEvent;
            Manager.portraitEvent += PortraitEvent;
        }

       public void Progress(float progress) {
            this.progress.value = progress;
            // For example, 0.456 shows as "46%".
            progressLabel.text = string.Format("{0}%", Mathf.RoundToInt(progress * 100));
        }

        System.Collections.IEnumerator CheckScale() {
            while(true) {
                // A screen height of 750 is scale 1, so a 1500-pixel-tall screen gives 2; the
                // factor is recomputed every third frame.
                canvasScaler.scaleFactor = Screen.height / 750.0f;
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
