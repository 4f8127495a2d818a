/*
 * Runs the remote-session overlay. Outside remote start mode, Init removes the overlay entirely.
 * In remote mode a property consultant loses only remoteUI, while other users get the topbar and
 * room type panels wired to the landscape screens. Init then shows the overlay, starts an
 * elapsed-time clock, hooks the end-session controls and loads the remote user's avatar. The off
 * toggle shows the background button; tapping that button or cancel turns the toggle off again,
 * and ok ends the session.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    [AddComponentMenu("")]
    public class NUIRemote : MonoBehaviour
    {
        public GameObject remoteUI;
        public NUIRemoteRoomType roomType;
        public NUIRemoteTopbar topbar;
        public Button background;
        public Toggle off;
        public Button ok;
        public Button cancel;
        public Text timeLabel;
        public RawImage avatar;
        public Texture defaultAvatar;

        public UIPlayTween playTween;
        public CanvasGroup canvasGroup;

        public void Init()
        {
            if (Manager.startMode != StartMode.Remote)
            {
                DestroyImmediate(gameObject);
                DestroyImmediate(remoteUI);
            }
            else
            {
                if (Manager.userType == UserType.PropertyConsultant)
                {
                    DestroyImmediate(remoteUI);
                }
                else
                {
                    topbar.Init();
                    roomType.Init();
                }
                
                canvasGroup.alpha = 1;
                canvasGroup.blocksRaycasts = true;
                gameObject.SetActive(true);

                UCoroutine.Start(Timing());
                background.onClick.AddListener(CancelEvent);
                ok.onClick.AddListener(OffRemote);
                cancel.onClick.AddListener(CancelEvent);
                off.onValueChanged.AddListener(OffEvent);
                
                // The default shows at once and stays if the user lookup fails or returns no
                // avatar.
                avatar.texture = defaultAvatar;

                UCoroutine.Start(GetAvatarName());
            }
        }

        /// <summary>
        /// Posts remoteUserID to the user info URL; a request error is logged and leaves the
        /// default avatar.
        /// </summary>
        IEnumerator GetAvatarName()
        {
            WWWForm form = new WWWForm();

            form.AddField("userId", Manager.remoteUserID);

            UWWW www = new UWWW(Config.url + Config.userInfoURL, form);

            yield return www.WaitComplete();

            if (!string.IsNullOrEmpty(www.error))
            {
                UDebug.LogError("获取头像出错[UserID]:" + Manager.remoteUserID + "\n错误信息:" + www.error);
                yield break;
            }

            JsonData jdata = JsonMapper.ToObject(www.text);

            // Only an operFlag of "1000" goes on; any other value ends with no log. A headName of
            // "0" is logged as empty, and any other value is downloaded as this user's avatar.
            if (jdata["operFlag"].ToString() == "1000")
            {
                string headName = jdata["headName"].ToString();
                if (headName != "0")
                {
                    DLTexture tex = new DLTexture(Manager.remoteUserID, DLTextureType.Avatar, jdata["headName"].ToString());
                    UCoroutine.Start(DownLoadAvatar(tex));
                }
                else
                {
                    UDebug.Log(Manager.remoteUserID + ":头像为空！");
                }
            }
        }

        /// <summary>
        /// Registers the texture with DLManager, waits for its load, then shows it in place of the
        /// default.
        /// </summary>
        IEnumerator DownLoadAvatar(DLTexture tex)
        {
            DLManager.Add(tex);
            yield return UCoroutine.Start(tex.Load());

            avatar.texture = tex.texture;
        }

        /// <summary>
        /// Counts whole seconds from Init and writes hh:mm:ss once a second; the loop has no exit.
        /// </summary>
        IEnumerator Timing()
        {
            int time = 0;

            while (true)
            {
                yield return new WaitForSeconds(1f);

                time++;

                // For 3725 seconds, s is 3725 % 60 = 5, m is 62 wrapped to 2 and h is 62 / 60 = 1,
                // giving 01:02:05; hours never wrap, so they pass two digits after 99.
                int s = time % 60;
                if (time < 60)
                    s = time;

                int m = Mathf.FloorToInt(time / 60);
                if (m >= 60)
                    m %= 60;

                int h = Mathf.FloorToInt((time / 60) / 60);

                string strS = s.ToString();
                string strH = h.ToString();
                string strM = m.ToString();

                if (s < 10)
                    strS = "0" + strS;
                if (m < 10)
                    strM = "0" + strM;
                if (h < 10)
                    strH = "0" + strH;

                timeLabel.text = string.Format("{0}:{1}:{2}", strH, strM, strS);
            }
        }

        /// <summary>
        /// Turning the toggle off fires its change event, which hides the background through
        /// OffEvent.
        /// </summary>
        void CancelEvent()
        {
            off.isOn = false;
        }

        void OffEvent(bool state)
        {
            background.gameObject.SetActive(state);
        }

        /// <summary>
        /// Hides the overlay and blocks no more clicks before handing the close to
        /// Manager.CloseRemote.
        /// </summary>
        void OffRemote()
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
            UDebug.Log("结束讲盘");

            Manager.CloseRemote();
        }
    }
}
