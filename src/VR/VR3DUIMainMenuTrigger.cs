/*
 * Floating main menu that, while isAutoMoving is set, swings its yaw smoothly after the head UI's
 * yaw and tilts itself down 30 degrees in RoomWalk or 15 otherwise. It also fades its canvas the
 * further the head's pitch strays from that tilt. It starts hidden in Awake, Show and Hide toggle
 * its GameObject, and OnEnable refreshes the walk and stop buttons from the player's moving state
 * each time it appears.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VR3DUIMainMenuTrigger : MonoBehaviour
    {
        public VRManager vrManager;
        public CanvasGroup canvasGroup;
        
        // button
        public VRButtonBase buttonTrigger;
        public VRButtonBase buttonZoomIn;
        public VRButtonBase buttonZoomOut;
        public VRButtonBase buttonWalk;
        public VRButtonBase buttonStop;
        public VRButtonBase buttonBackground;

        public VRButtonDetailTrigger vrButtonDetailTrigger;


        private Transform mTransHead;
        private Transform mTrans;

        [HideInInspector] public bool isShowing = false;

        private float velocityRot;
        private float velocityAlpha;

        private Vector3 rotTemp = new Vector3();
        private float alphaTemp = 1.0f;

        [HideInInspector] public bool isAutoMoving = true;

        void Awake()
        {
            // Cached before the object deactivates itself on the next line, for the per-frame
            // pitch check in Update.
            mTransHead = vrManager.vrPlayer.vrHeadUI.transform;
            mTrans = transform;
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            UpdateWalkStopButtons();
        }

        void Update()
        {
            if (isAutoMoving)
            {
                rotTemp = mTrans.localEulerAngles;
                // The 0.25 s smoothing gives the menu a lag behind the head, and SmoothDampAngle
                // takes the shortest way across the 0/360 wrap.
                rotTemp.y = Mathf.SmoothDampAngle(rotTemp.y, vrManager.vrPlayer.vrHeadUI.transform.localEulerAngles.y, ref velocityRot, 0.25f);
                if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
                {
                    rotTemp.x = 30.0f;
                }
                else
                {
                    rotTemp.x = 15.0f;
                }
                mTrans.localEulerAngles = rotTemp;
            }

            float finalValue = 1.0f;

            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                // Target alpha runs from 1 at the menu's own tilt down to 0.2 once the gap equals
                // that tilt again. In RoomWalk, a head pitch of 45 gives |45-30|/30 = 0.5 and
                // alpha 0.6. Unity reports pitch in 0–360, so a head tilted slightly upward (say
                // 350) clamps straight to 0.2.
                finalValue = Mathf.Lerp(1.0f, 0.2f, Mathf.Clamp01(Mathf.Abs(mTransHead.localEulerAngles.x - 30f) / 30f));
            }
            else
            {
                finalValue = Mathf.Lerp(1.0f, 0.2f, Mathf.Clamp01(Mathf.Abs(mTransHead.localEulerAngles.x - 15f) / 15f));
            }
            alphaTemp = Mathf.SmoothDamp(canvasGroup.alpha, finalValue, ref velocityAlpha, 0.15f);
            canvasGroup.alpha = alphaTemp;
        }

        public void UpdateWalkStopButtons()
        {
            // Outside RoomWalk neither button is touched.
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                if (vrManager.vrPlayer.isMoving)
                {
                    buttonWalk.SetDisable();
                    buttonStop.SetEnable();
                }
                else
                {
                    buttonWalk.SetEnable();
                    buttonStop.SetDisable();
                }
            }
        }


        public void Show()
        {
            isShowing = true;
            // Alpha jumps to 1 at once, and Update then eases it toward the head-pitch target.
            canvasGroup.alpha = 1.0f;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            isShowing = false;

            gameObject.SetActive(false);

            // Hiding the menu also resets the crosshairs.
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();
        }
    }
}
