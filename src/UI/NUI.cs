/*
 * Holds the top-level UI and ties landscape visibility to the Manager's orientation events. Awake
 * registers this component as Manager.nui and subscribes to those events, and Init prepares the
 * remote and landscape panels. Landscape UI is shown only outside remote mode or for property
 * consultants, and both Awake and Init apply that rule. GetTips fills the tips array from the
 * server and falls back to the saved option.
 */
using System;
using System.Collections;
using UDebug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI : NUIBase
    {
        const string tipsKey = "Tips";

        public enum Layer : int
        {
            First = 0,
            Second = 1,
            Third = 2,
            Fourth = 3,
            Fifth = 4
        }

        public Layer currentLayer;
        public CanvasGroup canvasGroup;
        public NUILandscape landscape;
        public NUIAutoFit autoFit;
        public NUIPortrait portrait;
        public NUIRemote remote;
        public NUICompass compass;
        public CanvasGroup speechControl;
        public string[] tips;

        void Awake()
        {
            // NUI1stButtons and NUI1stTopbar reach the landscape panels and the label manager
            // through Manager.nui.
            Manager.nui = this;
            Manager.landscapeEvent += () =>
              {
                  if (Manager.startMode != StartMode.Remote || Manager.userType == UserType.PropertyConsultant)
                  {
                      landscape.Show(true);
                  }
              };
            Manager.portraitEvent += () =>
              {
                  landscape.Show(false);
              };
        }

        IEnumerator GetTips()
        {
            UWWW www = new UWWW(Config.url + Config.getTips);
            yield return www.WaitComplete();
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    JsonData jd = JsonMapper.ToObject(www.text);
                    // Only an operFlag of "1000" counts as success; any other flag, a request
                    // error or a parse exception falls through to the saved tips below.
                    if (jd["operFlag"].ToString() == "1000")
                    {
                        tips = jd["tips"].ToString().Split(',');
                        // Saves the raw comma-separated string so a later failed fetch can reuse
                        // it.
                        Config.SetOption(tipsKey, jd["tips"].ToString());
                        yield break;
                    }
                }
                catch { }
            }
            tips = Config.GetOption(tipsKey).Split(',');
        }

        public IEnumerator Init()
        {
            remote.Init();
            landscape.Init();
            if (Manager.startMode == StartMode.Remote && Manager.userType != UserType.PropertyConsultant)
            {
                landscape.Show(false);
            }
            yield return null;
        }
    }
}
