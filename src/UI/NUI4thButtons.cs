/*
 * Drives the walk-through menu layer. Init clears the old buttons, then clones one hidden prefab
 * per trigger of the active room, one per frame, and passes each clone to onCreateButton. The
 * panel takes input only once the room's walk view has finished playing. In Update, a touch while
 * no UI object is selected turns the unactive toggle on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI4thButtons : NUIBase
    {
        public delegate void Callback(NUIRoomTriggerButton button);
        public Callback onCreateButton;
        [SerializeField] UIPlayTween m_PlayTween;
        [SerializeField] CanvasGroup m_CanvasGroup;
        [SerializeField] NUIRoomTriggerButton m_ButtonPrefab;
        [SerializeField] UnityEngine.UI.ScrollRect m_ScrollRect;
        public List<NUIRoomTriggerButton> list = new List<NUIRoomTriggerButton>();
        public UnityEngine.UI.Toggle unactive;
        Coroutine m_Cor;

        void Awake()
        {
            m_ButtonPrefab.gameObject.SetActive(false);
        }

        public void Show(bool state)
        {
            // Input is blocked on every show or hide, and only the walk view's finish callback
            // allows it again.
            m_CanvasGroup.blocksRaycasts = false;

            if (state)
            {
                var control = Manager.activeRoom.walkView;
                // Plain assignment replaces any earlier callback, so repeated shows do not stack
                // callbacks.
                control.data.onFinished = () =>
                {
                    m_CanvasGroup.blocksRaycasts = true;
                    Manager.activeRoom.SetCameraLayer(Room.CameraLayer.Walk_In);
                };
                control.Play();
            }

            m_PlayTween.Play(state);
        }

        public IEnumerator Init()
        {
            // Stopping an earlier build keeps two runs from adding buttons to the list at once.
            UCoroutine.Stop(m_Cor);

            ClearButtons();

            m_Cor = UCoroutine.Start(Internal_Init());

            yield return m_Cor;
        }

        IEnumerator Internal_Init()
        {
            Room room = Manager.activeRoom;
            int count = room.triggers.Length;

            for (int i = 0; i < count; i++)
            {
                NUIRoomTriggerButton button = m_ButtonPrefab.Clone(room.triggers[i], i);

                if (onCreateButton != null)
                    onCreateButton(button);

                list.Add(button);

                // Waiting a frame per button lets the layout update before the scroll is reset to
                // its left edge.
                yield return new WaitForEndOfFrame();

                m_ScrollRect.horizontalNormalizedPosition = 0;
            }

            // One more reset after the last layout pass; with zero triggers this is the only
            // reset.
            yield return new WaitForEndOfFrame();
            m_ScrollRect.horizontalNormalizedPosition = 0;
        }

        void ClearButtons()
        {
            if (list.Count > 0)
            {
                // DestroyImmediate removes the old buttons at once, before the new ones are built.
                list.ForEach(b => DestroyImmediate(b.gameObject));
                list.Clear();
            }
        }

        public override void Active(bool state)
        {
            gameObject.SetActive(state);
        }

        void Update()
        {
            if (!unactive.isOn && Input.touchCount > 0 && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
            {
                unactive.isOn = true;
            }
        }
    }
}
