/*
 * Provides a button that switches the app to VR display mode and applies each display mode to the
 * UI and cameras. The button is hidden at Awake and appears after loading only outside remote mode
 * with VR active, and the show setter likewise ignores changes in remote mode. Its scroll content
 * is sized from the viewport and the button size. Clicks are ignored while any camera controls are
 * auto-moving.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

namespace VELNELIA.VALDEZO.UI {
    public class NUIVR : UIBehaviour, IPointerEnterHandler, IPointerExitHandler {
        public ScrollRect scrollRect;
        public RectTransform viewport;
        public RectTransform content;
        public Button button;
        RectTransform m_ButtonRectTrans;

        public bool show {
            get {
                return gameObject.activeInHierarchy;
            }

            set {
                if(Manager.startMode == StartMode.Remote) {
                    return;
                }

                gameObject.SetActive(value);
            }
        }

        protected override void Awake() {
            // Starts hidden until loadDoneEvent decides; the Manager subscriptions below still
            // receive events while the object is inactive.
            gameObject.SetActive(false);
            base.Awake();
            Manager.changeDisplayModeEvent += OnChangeDisplayMode;
            button.onClick.AddListener(OnClickEvent);
            Manager.loadDoneEvent += () => {
                gameObject.SetActive(Manager.startMode != StartMode.Remote && Manager.activeVR);
            };
        }

        protected override void Start() {
            base.Start();
            // The scroll starts at the left edge, 0.35 of the way up the vertical range.
            scrollRect.horizontalNormalizedPosition = 0;
            scrollRect.verticalNormalizedPosition = 0.35f;
        }

        protected override void OnRectTransformDimensionsChange() {
            // The button's RectTransform is looked up on the first call and cached.
            if(m_ButtonRectTrans == null) {
                m_ButtonRectTrans = button.GetComponent<RectTransform>();
            }

            base.OnRectTransformDimensionsChange();
            // Content is twice the viewport minus the button: a 400x300 viewport with a 100x50
            // button gives 700x550.
            content.sizeDelta = viewport.rect.size * 2 - m_ButtonRectTrans.sizeDelta;
        }

        void OnClickEvent() {
            // A click does nothing while the main controls, or an existing active room's controls,
            // are auto-moving.
            if(Manager.main.controls.isAutoMoving || (Manager.activeRoom && Manager.activeRoom.controls.isAutoMoving)) {
                return;
            }

            Manager.displayMode = DisplayMode.VR;
        }

        void OnChangeDisplayMode(DisplayMode mode) {
            // Normal and VR mirror each other. Normal makes the main canvas visible and
            // interactive and turns on the compass camera and the direction camera of the main
            // controls and of every room in every room group. VR hides the canvas and turns all of
            // these off, and any other mode changes nothing.
            switch(mode) {
                case DisplayMode.Normal:
                    Manager.nui.canvasGroup.alpha = 1;
                    Manager.nui.canvasGroup.blocksRaycasts = true;
                    Manager.nui.canvasGroup.interactable = true;
                    Manager.nui.compass.canvasCamera.enabled = true;
                    Manager.main.controls.dirCamera.enabled = true;
                    Manager.main.roomGroup.ToList().ForEach(rg => {
                        rg.value.ToList().ForEach(r => {
                            r.value.controls.dirCamera.enabled = true;
                        });
                    });
                    break;
                case DisplayMode.VR:
                    Manager.nui.canvasGroup.alpha = 0;
                    Manager.nui.canvasGroup.blocksRaycasts = false;
                    Manager.nui.canvasGroup.interactable = false;
                    Manager.nui.compass.canvasCamera.enabled = false;
                    Manager.main.controls.dirCamera.enabled = false;
                    Manager.main.roomGroup.ToList().ForEach(rg => {
                        rg.value.ToList().ForEach(r => {
                            r.value.controls.dirCamera.enabled = false;
                        });
                    });
                    break;
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
        }

        public void OnPointerExit(PointerEventData eventData) {
        }
    }
}
