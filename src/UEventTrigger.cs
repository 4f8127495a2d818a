/*
 * Runs the inherited UEventGroup entries in response to EventSystem callbacks and Toggle changes,
 * filtered by the m_Trigger flags. Each handler tests its own UITrigger bit with a bitwise AND, so
 * with several bits set several kinds of event run the same group. A Toggle on the same GameObject
 * is hooked in Awake, where the ToggleTrue and ToggleFalse bits pick which new toggle state runs
 * the group.
 */
namespace VELNELIA.VALDEZO
{

	[UnityEngine.AddComponentMenu("My Flying/Event Trigger")]
	public sealed class UEventTrigger : UEventGroup,
		UnityEngine.EventSystems.IEventSystemHandler, 
		UnityEngine.EventSystems.IPointerEnterHandler,
		UnityEngine.EventSystems.IPointerExitHandler,
		UnityEngine.EventSystems.IPointerDownHandler,
		UnityEngine.EventSystems.IPointerUpHandler,
		UnityEngine.EventSystems.IPointerClickHandler,
		UnityEngine.EventSystems.ISelectHandler,
		UnityEngine.EventSystems.IDeselectHandler,
		UnityEngine.EventSystems.ISubmitHandler,
		UnityEngine.EventSystems.ICancelHandler
	{
		/// <summary>
		/// Read on every event, so changing it at run time affects later events.
		/// </summary>
		[UnityEngine.SerializeField]
		UITrigger m_Trigger;

		public UITrigger trigger
		{
			get
			{
				return this.m_Trigger;
			}
			set
			{
				this.m_Trigger = value;
			}
		}

		void Awake()
		{
			UnityEngine.UI.Toggle toggle = GetComponent<UnityEngine.UI.Toggle>();
			// With no Toggle component here, only the EventSystem handlers below can run the
			// group.
			if (null != toggle)
			{
				toggle.onValueChanged.AddListener(
					(b) =>
					{
						if (this.trigger != UITrigger.None)
						{
							// && binds tighter than ||, so this runs for ToggleTrue with b true or
							// ToggleFalse with b false; with both bits set, every change runs the
							// group.
							if ((this.trigger & UITrigger.ToggleTrue) != UITrigger.None && b ||
								(this.trigger & UITrigger.ToggleFalse) != UITrigger.None && !b)
							{
								this.Execute();
							}
						}
					}
					);
			}
		}

		#region ICancelHandler
		public void OnCancel(UnityEngine.EventSystems.BaseEventData eventData)
		{
			// Same test in every handler: e.g. with m_Trigger set to Cancel | Submit, only
			// OnCancel and OnSubmit run the group; eventData is never read.
			if ((this.m_Trigger & UITrigger.Cancel) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region ISelectHandler
		public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.Select) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region IDeselectHandler
		public void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.Deselect) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region IPointerClickHandler
		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.PointerClick) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region IPointerDownHandler
		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.PointerDown) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region IPointerEnterHandler
		public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.PointerEnter) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region IPointerExitHandler
		public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.PointerExit) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region IPointerUpHandler
		public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.PointerUp) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion

		#region ISubmitHandler
		public void OnSubmit(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if ((this.m_Trigger & UITrigger.Submit) != UITrigger.None)
			{
				this.Execute();
			}
		}
		#endregion
	}
}
