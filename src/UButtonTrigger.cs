/*
 * Base class for UI components that run Execute when Unity's EventSystem delivers pointer, select,
 * submit or cancel events. m_Trigger is a set of flags, and each handler calls Execute only when
 * its own flag is set. Several flags may be combined, so one component can respond to several
 * events, and subclasses supply what Execute does.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO {


	public abstract class UButtonTrigger : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler {

		[Tooltip("触发条件")]
		[SerializeField]
		UITrigger m_Trigger;

		public UITrigger trigger {
			get { return m_Trigger; }
			set { m_Trigger = value; }
		}

		public void OnCancel(BaseEventData eventData) {
			if ((m_Trigger & UITrigger.Cancel) != 0) Execute();
		}

		public void OnSelect(BaseEventData eventData) {
			if ((m_Trigger & UITrigger.Select) != 0) Execute();
		}

		public void OnDeselect(BaseEventData eventData) {
			if ((m_Trigger & UITrigger.Deselect) != 0) Execute();
		}

		public void OnPointerClick(PointerEventData eventData) {
			var toggle = GetComponent<Toggle>();
			// Click fires Execute if PointerClick is set, or if a Toggle on this object is on with
			// ToggleTrue set, or off with ToggleFalse set. For example, with only ToggleTrue set
			// and the toggle off, nothing runs. Without a Toggle, only PointerClick counts.
			if ((m_Trigger & UITrigger.PointerClick) != 0 || toggle != null && (toggle.isOn && (m_Trigger & UITrigger.ToggleTrue) != 0 || (m_Trigger & UITrigger.ToggleFalse) != 0 && !toggle.isOn))
				Execute();
		}

		public void OnPointerDown(PointerEventData eventData) {
			if ((m_Trigger & UITrigger.PointerDown) != 0) Execute();
		}

		public void OnPointerEnter(PointerEventData eventData) {
			if ((m_Trigger & UITrigger.PointerEnter) != 0) Execute();
		}

		public void OnPointerExit(PointerEventData eventData) {
			if ((m_Trigger & UITrigger.PointerExit) != 0) Execute();
		}

		public void OnPointerUp(PointerEventData eventData) {
			if ((m_Trigger & UITrigger.PointerUp) != 0) Execute();
		}

		public void OnSubmit(BaseEventData eventData) {
			if ((m_Trigger & UITrigger.Submit) != 0) Execute();
		}

		public abstract void Execute();

	}
}
