// Stand-in for UnityEngine.UI.Selectable, Button, Toggle, Scrollbar and ScrollRect: controls that hold their value and raise their
// events when it changes; no pointer reaches them (tests set values or invoke the events).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour { }

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		// Setting a new value raises onValueChanged, as in Unity.
		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;

		// Kept within 0..1.
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class ScrollRect : UIBehaviour { }
}
