/*
 * Drives the first-level menu toggles, each of which shows or hides its scene content through
 * Manager.main; turning one off plays the default camera view. Manager events set the same toggles
 * from outside, so taps and external calls share one handler path. m_IsRoomType records whether
 * the room-type view is open, so intro, supports and roads events close it through the second
 * panel's back button first. m_IsLandscape follows the orientation events and decides whether the
 * label manager is shown. The location toggle stays disabled until Manager.locationMap is known.
 */
using System.Collections;
using VELNELIA.VALDEZO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI1stButtons : NUIBase
    {
        [SerializeField]
        UIPlayTween m_PlayTween;
        public Toggle location;
        public Toggle intro;
        public Toggle supports;
        public Toggle roads;
        public Button roomType;
        public Toggle unactive;

        bool m_IsLandscape;
        bool m_IsRoomType;

        void Awake()
        {
            location.onValueChanged.AddListener(LocationEvent);
            intro.onValueChanged.AddListener(IntroEvent);
            supports.onValueChanged.AddListener(SupportsEvent);
            roads.onValueChanged.AddListener(RoadsEvent);
            roomType.onClick.AddListener(RoomTypeEvent);
            UCoroutine.Start(CheckLocation());

            // Setting isOn fires onValueChanged, which runs IntroEvent; Unity does not fire it
            // when the toggle is already on.
            Manager.introEvent += () =>
            {
                if (m_IsRoomType)
                {
                    Manager.nui.landscape.second.topbar.back.onClick.Invoke();
                    m_IsRoomType = false;
                }
                intro.isOn = true;
            };
            Manager.supportsEvent += () =>
            {
                if (m_IsRoomType)
                {
                    Manager.nui.landscape.second.topbar.back.onClick.Invoke();
                    m_IsRoomType = false;
                }
                supports.isOn = true;
            };
            Manager.roadsEvent += () =>
            {
                if (m_IsRoomType)
                {
                    Manager.nui.landscape.second.topbar.back.onClick.Invoke();
                    m_IsRoomType = false;
                }
                roads.isOn = true;
            };
            // A non-empty room name is ignored here. Only a null or empty name opens the room-type
            // view, by invoking the button's click, which runs RoomTypeEvent.
            Manager.roomTypeEvent += (roomName) =>
            {
                if (!string.IsNullOrEmpty(roomName))
                {
                    return;
                }
                roomType.onClick.Invoke();
            };

            Manager.landscapeEvent += () =>
            {
                m_IsLandscape = true;
            };

            Manager.portraitEvent += () =>
            {
                m_IsLandscape = false;
            };
        }

        public void Show(bool state)
        {
            m_PlayTween.Play(state);
        }

        /// <summary>
        /// Polls once per frame until Manager.locationMap is non-empty, keeping the location toggle
        /// disabled so LocationEvent never builds a texture request without a map.
        /// </summary>
        IEnumerator CheckLocation()
        {
            location.interactable = false;
            while (string.IsNullOrEmpty(Manager.locationMap))
            {
                yield return new WaitForEndOfFrame();
            }
            location.interactable = true;
        }

        void IntroEvent(bool active)
        {
            Manager.main.intro.Show(active);
            if (!active)
            {
                Manager.main.defaultView.Play();
            }
            // In landscape the labels stay shown; in portrait they fade out after a while.
            Manager.nui.autoFit.labelManager.Show(!m_IsLandscape);
        }

        void SupportsEvent(bool active)
        {
            Manager.main.supports.Show(active);
            if (!active)
            {
                Manager.main.defaultView.Play();
            }
            Manager.nui.autoFit.labelManager.Show(!m_IsLandscape);
        }

        void RoadsEvent(bool active)
        {
            Manager.main.roads.Show(active);
            if (!active)
            {
                Manager.main.defaultView.Play();
            }
            Manager.nui.autoFit.labelManager.Show(!m_IsLandscape);
        }

        /// <summary>
        /// Turning the toggle on opens a PictureViewer for the location map. Remote general users
        /// get a viewer that neither blocks raycasts nor can be cancelled, so it closes only when
        /// the toggle turns off through the branch below. Outside remote mode, or for consultants,
        /// closing the viewer turns the toggle back off.
        /// </summary>
        void LocationEvent(bool state)
        {
            if (state)
            {
                var dl = new DLTexture(Manager.projectID, DLTextureType.LocationMap, Manager.locationMap);
                var viewer = PictureViewer.Open(dl);
                if (Manager.startMode == StartMode.Remote && Manager.userType == UserType.GeneralUser)
                {
                    viewer.canvasGroup.blocksRaycasts = false;
                    viewer.canBeCancel = false;
                }
                if (Manager.startMode != StartMode.Remote || Manager.userType == UserType.PropertyConsultant)
                {
                    viewer.closeEvent += () =>
                    {
                        location.isOn = false;
                    };
                }
            }
            else if (Manager.startMode == StartMode.Remote && PictureViewer.current != null && Manager.userType != UserType.PropertyConsultant)
            {
                PictureViewer.current.Close();
            }
        }

        void RoomTypeEvent()
        {
            // Swaps the first-level panel for the second and marks layer Second as current.
            Manager.nui.landscape.second.Show(true);
            Manager.nui.landscape.first.Show(false);
            Manager.main.roomType.Show(true);
            Manager.nui.autoFit.labelManager.Show(!m_IsLandscape);
            Manager.nui.currentLayer = NUI.Layer.Second;
            // Set on every opening, a tap or the host's event, so that later menu events know they
            // must close the room-type view first.
            m_IsRoomType = true;
        }
    }
}
