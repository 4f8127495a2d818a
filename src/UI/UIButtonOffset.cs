/*
 * Nudges a UI element when it is hovered, selected or pressed by tweening tweenTarget to its
 * resting local position plus an offset. Enter, up and select use hover; down and submit use
 * pressed; exit and deselect use no offset. Every target is computed from the position cached in
 * Start, so repeated events never add up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VELNELIA.VALDEZO.UI
{
    /// <summary>
    /// Simple example script of how a button can be offset when the mouse hovers over it or it gets pressed.
    /// </summary>
    [AddComponentMenu("My Flying/UI/Button Offset")]
    public class UIButtonOffset
        : MonoBehaviour
        , IEventSystemHandler
        , IPointerEnterHandler
        , IPointerExitHandler
        , IPointerDownHandler
        , IPointerUpHandler
        , ISelectHandler
        , IDeselectHandler
        , ISubmitHandler
    {
        public Transform tweenTarget;
        public Vector3 hover = Vector3.zero;
        /// <summary>
        /// The default press offset moves the target 2 units right and 2 units down from rest.
        /// </summary>
        public Vector3 pressed = new Vector3(2f, -2f, 0f);
        public float duration = 0.1f;

        private Vector3 mPos;
        private bool mStarted;

        void Start()
        {
            // The flag keeps the rest position from being captured a second time; an unset
            // tweenTarget falls back to this object's transform.
            if (!mStarted)
            {
                mStarted = true;
                if (tweenTarget == null)
                    tweenTarget = transform;
                mPos = tweenTarget.localPosition;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            UITweenPosition.Begin(tweenTarget.gameObject, duration, pressed + mPos).method = UITweener.Method.EaseInOut;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            UITweenPosition.Begin(tweenTarget.gameObject, duration, hover + mPos).method = UITweener.Method.EaseInOut;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            UITweenPosition.Begin(tweenTarget.gameObject, duration, hover + mPos).method = UITweener.Method.EaseInOut;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            UITweenPosition.Begin(tweenTarget.gameObject, duration, mPos).method = UITweener.Method.EaseInOut;
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            UITweenPosition.Begin(tweenTarget.gameObject, duration, mPos).method = UITweener.Method.EaseInOut;
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            UITweenPosition.Begin(tweenTarget.gameObject, duration, hover + mPos).method = UITweener.Method.EaseInOut;
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            // Submit has no release event to pair with, so the press tween chains a second tween
            // back to the hover position when it finishes.
            UITweenPosition tween = UITweenPosition.Begin(tweenTarget.gameObject, duration, pressed + mPos);
            tween.method = UITweener.Method.EaseInOut;
            tween.onFinishedEvent += delegate
            {
                UITweenPosition.Begin(tweenTarget.gameObject, duration, hover + mPos).method = UITweener.Method.EaseInOut;
            };
        }
    }
}
