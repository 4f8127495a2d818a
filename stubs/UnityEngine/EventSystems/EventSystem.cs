// Stand-in for the Unity engine: EventSystem keeps the selected UI object; made on first use when the scenes hold none.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();
        static readonly List<EventSystem> s_Known = new List<EventSystem>();
        static int s_PressFrame = int.MinValue / 2;

        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                if (s_Enabled.Count > 0) return s_Enabled[s_Enabled.Count - 1];
                s_Known.RemoveAll(e => e == null);
                if (s_Known.Count > 0) return null;
                var go = new GameObject("EventSystem");
                DontDestroyOnLoad(go);
                return go.AddComponent<EventSystem>();
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (ReferenceEquals(selected, m_CurrentSelected)) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        // A press handed in through ExecuteEvents is the stand-in's pointer input: as the input module does, it drops
        // the selection unless the pressed object's select handler is the selected one.
        internal static void NotePress(GameObject target, PointerEventData data)
        {
            s_PressFrame = Time.frameCount;
            var es = current;
            if (es == null || es.m_CurrentSelected == null) return;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(target) != es.m_CurrentSelected) es.SetSelectedGameObject(null, data);
        }

        // A mouse or touch press that reached no UI object (none handed in this frame or just before) lands on the
        // scene, which clears the selection.
        void Update()
        {
            if (m_CurrentSelected == null || Time.frameCount - s_PressFrame <= 1) return;
            bool pressed = Input.GetMouseButtonDown(0);
            for (int i = 0; !pressed && i < Input.touchCount; i++) pressed = Input.GetTouch(i).phase == TouchPhase.Began;
            if (pressed) SetSelectedGameObject(null);
        }

        protected override void Awake() { base.Awake(); if (!s_Known.Contains(this)) s_Known.Add(this); }
        protected override void OnEnable() { base.OnEnable(); s_Enabled.Remove(this); s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); base.OnDisable(); }
        protected override void OnDestroy() { s_Known.Remove(this); base.OnDestroy(); }
    }
}
