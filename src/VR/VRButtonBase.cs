/*
 * Turns gaze into button presses. Each frame, Update casts the head UI's gaze ray against this
 * object's collider and drives enter, gazing, exit and timeout callbacks that subclasses override.
 * elapsedTime counts seconds of continuous gaze and is zero whenever the gaze is off. The
 * callbacks swap the normal and active images and update the shared crosshairs. SetDisable and
 * SetEnable switch the disabled look and mCollider together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    [RequireComponent(typeof(Collider))]
    public class VRButtonBase : MonoBehaviour
    {
        public VRManager vrManager;

        /// <summary>
        /// Seconds of continuous gaze before OnGazeTimeout fires; also the divisor of the progress
        /// sent to the crosshairs, so keep it positive.
        /// </summary>
        public float duration = 2.0f;

        float elapsedTime;

        /// <summary>
        /// Cleared on timeout so a held gaze fires once; set again on enter, exit or show.
        /// </summary>
        bool isReady = true;

        public Image imageNormal;

        public Image imageActive;

        public Image imageHover;

        public Image imageDisable;

        public Collider mCollider;

        void Awake()
        {
            if (imageActive != null)
            {
                imageActive.gameObject.SetActive( false);
            }
        }

        void Update()
        {
            RaycastHit hit;

            // Tests only this object's collider against the gaze ray with no distance limit, so
            // other colliders in front of it do not block the hit.
            bool isOn = GetComponent<Collider>().Raycast(vrManager.vrPlayer.vrHeadUI.gaze, out hit, Mathf.Infinity);

            if (isOn)
            {
                // The first gazed frame still has elapsedTime at zero and calls OnGazeEnter; later
                // frames call OnGazing.
                if (elapsedTime == 0)
                {
                    OnGazeEnter();
                }
                else
                {
                    OnGazing();
                }

                elapsedTime += Time.deltaTime;
            }
            else
            {
                if (elapsedTime != 0)
                {
                    OnGazeExit();
                    // Reset here as well as in the base OnGazeExit, so subclasses that override
                    // OnGazeExit without calling base still start the next gaze from zero.
                    elapsedTime = 0;
                }
            }

            // Example: with duration 2 at 60 frames per second, this fires on about the 121st
            // gazed frame. Overrides of OnGazeTimeout that skip base never clear isReady, so they
            // are called again every frame past the duration.
            if (elapsedTime > duration && isReady)
            {
                OnGazeTimeout();
            }
        }    

        public virtual void OnGazeTimeout()
        {
            isReady = false;
        }

        public virtual void OnGazeEnter()
        {
            if (imageActive != null)
            {
                imageActive.gameObject.SetActive( true);
            }

            if (imageNormal != null)
            {
                imageNormal.gameObject.SetActive( false);
            }

            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateCenterCross(false);

            isReady = true;
        }

        public virtual void OnGazing()
        {
            // Progress rises from 0 toward 1, e.g. 1 second of a 2-second duration gives 0.5; it
            // can pass 1 if gazing continues after the timeout.
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(true, elapsedTime / duration);
        }

        public virtual void OnGazeExit()
        {
            isReady = true;

            if (imageActive != null)
            {
                imageActive.gameObject.SetActive( false);
            }

            if (imageNormal != null)
            {
                imageNormal.gameObject.SetActive( true);
            }

            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateCenterCross(true);
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(false, 0);

            elapsedTime = 0;
        }

        /// <summary>
        /// Shows only the disabled image and turns off mCollider if assigned, then restores the
        /// center cross that OnGazeEnter hides.
        /// </summary>
        public void SetDisable()
        {
            if (imageNormal != null)
            {
                imageNormal.gameObject.SetActive( false);
            }

            if (imageActive != null)
            {
                imageActive.gameObject.SetActive(false);
            }

            if (imageDisable != null)
            {
                imageDisable.gameObject.SetActive(true);
            }

            if (mCollider != null)
            {
                mCollider.enabled = false;
            }

            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateCenterCross(true);
        }

        public void SetEnable()
        {
            if (imageNormal != null)
            {
                imageNormal.gameObject.SetActive(true);
            }

            if (imageActive != null)
            {
                imageActive.gameObject.SetActive(false);
            }

            if (imageDisable != null)
            {
                imageDisable.gameObject.SetActive(false);
            }

            if (mCollider != null)
            {
                mCollider.enabled = true;
            }
        }

        /// <summary>
        /// Re-enabling clears timing and images, so a gaze cut short by deactivation carries
        /// neither its time nor a spent timeout into the next showing.
        /// </summary>
        void OnEnable()
        {
            if ( imageActive != null)
            {
                imageActive.gameObject.SetActive(false);
            }

            if ( imageNormal != null)
            {
                imageNormal.gameObject.SetActive(true);
            }

            if ( imageDisable != null)
            {
                imageDisable.gameObject.SetActive(false);
            }

            elapsedTime = 0;
            isReady = true;
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(false, 0);
        }

        /// <summary>
        /// Leaves the normal image showing and clears the progress ring; elapsedTime and isReady
        /// are reset later by OnEnable.
        /// </summary>
        void OnDisable()
        {
            if ( imageActive != null)
            {
                imageActive.gameObject.SetActive( false);
            }

            if ( imageNormal != null)
            {
                imageNormal.gameObject.SetActive( true);
            }

            if ( imageDisable != null)
            {
                imageDisable.gameObject.SetActive(false);
            }

            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(false, 0);
        }
    }
}
