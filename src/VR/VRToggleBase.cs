/*
 * Gaze-driven on/off toggle using the same per-frame raycast timing as VRButtonBase: continuous
 * gaze for duration seconds flips Value once per gaze. The Value setter calls OnToggleTrue or
 * OnToggleFalse, which subclasses override for their effects. A toggle with a group registers
 * itself there in Awake and reports each switch-on through UpdateVRToggleGroup. Images follow
 * three states: hover while gazed, active when on, normal when off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    [RequireComponent(typeof(Collider))]
    public class VRToggleBase : MonoBehaviour
    {
        public VRManager vrManager;

        /// <summary>
        /// Backing field; setting it in the inspector fixes the start state without calling the
        /// toggle callbacks, and OnEnable then shows the matching image.
        /// </summary>
        [SerializeField]
        bool m_value;

        public float duration = 2.0f;

        float elapsedTime;

        /// <summary>
        /// Cleared by a timeout that flips the value and set again on enter, exit or enable, so a
        /// held gaze flips the value once.
        /// </summary>
        bool isReady = true;

        public Image imageNormal;

        public Image imageActive;

        public Image imageHover;

        public Collider mCollider;

        public bool Value
        {
            set
            {
                // Assigning the current value is a no-op, so the callbacks never run twice for one
                // state.
                if (m_value == value)
                {
                    return;
                }

                // The callback runs before m_value is stored, so inside it Value still reads the
                // old state; turning on calls OnToggleTrue while Value is still false.
                if (m_value)
                {
                    OnToggleFalse();
                }
                else
                {
                    OnToggleTrue();
                }

                m_value = value;
            }

            get
            {
                return m_value;
            }
        }

        public VRToggleGroup group;

        void Awake()
        {
            // Registration happens in Awake, so only toggles that have been active at least once
            // are in the group's list.
            if (group)
            {
                group.listVRToggles.Add(this);
            }

            if (imageActive)
            {
                imageActive.gameObject.SetActive(false);
            }

            if (imageHover)
            {
                imageHover.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            RaycastHit hit;

            bool isOn = GetComponent<Collider>().Raycast(vrManager.vrPlayer.vrHeadUI.gaze, out hit, Mathf.Infinity);

            if (isOn)
            {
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
                    elapsedTime = 0;
                }
            }

            if (elapsedTime > duration && isReady)
            {
                OnGazeTimeout();
            }
        }

        public virtual void OnGazeTimeout()
        {
            // An on toggle in a group that forbids switching off ignores the gaze; one in no group
            // switches off.
            if (Value && group && !group.allowSwitchOff)
            {
                return;
            }

            // Cleared before the flip so this timeout does not repeat during the same gaze; the
            // blocked case above leaves isReady set and is retried every frame.
            isReady = false;

            bool oldvalue = Value;

            Value = !oldvalue;
        }

        public virtual void OnGazeEnter()
        {
            // Hover replaces both the normal and active images while gazed, whatever the value.
            isReady = true;

            if (imageHover)
            {
                imageHover.gameObject.SetActive(true);
            }

            if (imageNormal)
            {
                imageNormal.gameObject.SetActive(false);
            }

            if (imageActive)
            {
                imageActive.gameObject.SetActive(false);
            }
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateCenterCross(false);
        }

        public virtual void OnGazing()
        {
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(true, elapsedTime / duration);
        }

        public virtual void OnGazeExit()
        {
            Debug.Log(name + " -> OnGazeExit()");
            isReady = true;

            // The image is chosen from Value on exit, so a toggle flipped during this gaze now
            // shows its new state.
            if (this.Value)
            {
                if (imageHover)
                {
                    imageHover.gameObject.SetActive(false);
                }

                if (imageNormal)
                {
                    imageNormal.gameObject.SetActive(false);
                }

                if (imageActive)
                {
                    imageActive.gameObject.SetActive(true);
                }
            }
            else
            {
                if (imageHover)
                {
                    imageHover.gameObject.SetActive(false);
                }

                if (imageNormal)
                {
                    imageNormal.gameObject.SetActive(true);
                }

                if (imageActive)
                {
                    imageActive.gameObject.SetActive(false);
                }
            }

            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateCenterCross(true);
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(false, 0);

            elapsedTime = 0;
        }

        public virtual void OnToggleTrue()
        {
            if (imageHover)
            {
                imageHover.gameObject.SetActive(false);
            }

            if (imageNormal)
            {
                imageNormal.gameObject.SetActive(false);
            }

            if (imageActive)
            {
                imageActive.gameObject.SetActive(true);
            }

            // The group is told only on switch-on; OnToggleFalse does not notify it.
            if (group)
            {
                group.UpdateVRToggleGroup(this);
            }
        }

        public virtual void OnToggleFalse()
        {
            if (imageNormal)
            {
                imageNormal.gameObject.SetActive(true);
            }

            if (imageActive)
            {
                imageActive.gameObject.SetActive(false);
            }

            if (imageHover)
            {
                imageHover.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the active or normal image to match Value and clears any gaze timing left from
        /// before the disable.
        /// </summary>
        void OnEnable()
        {
            if (imageActive)
            {
                imageActive.gameObject.SetActive(Value);
            }

            if (imageNormal)
            {
                imageNormal.gameObject.SetActive(!Value);
            }

            if (imageHover)
            {
                imageHover.gameObject.SetActive(false);
            }

            elapsedTime = 0;
            isReady = true;
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(false, 0);
        }

        /// <summary>
        /// Shows the normal image even when Value is true; OnEnable puts the active image back.
        /// </summary>
        void OnDisable()
        {
            if (imageActive)
            {
                imageActive.gameObject.SetActive(false);
            }

            if (imageNormal)
            {
                imageNormal.gameObject.SetActive(true);
            }

            if (imageHover)
            {
                imageHover.gameObject.SetActive(false);
            }

            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(false, 0);
        }


    }
}
