// Stands in for Unity (UnityEngine.UI controls): Selectable, Button, Toggle, Slider, Scrollbar, ScrollRect, InputField,
// Dropdown. Nothing is drawn; values are held and the events really call their listeners when a value changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;

		/// <summary>
		/// Here IsInteractable checks only this flag and whether the object is active and enabled;
		/// Unity's Selectable also stops being interactable under a parent CanvasGroup whose
		/// interactable is off.
		/// </summary>
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		/// <summary>
		/// Stored only: no tint, sprite swap or animation is applied as the control's state
		/// changes, as Unity would.
		/// </summary>
		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

		// Only a live, interactable control reacts to the pointer.
		protected bool IsInteractable() { return isActiveAndEnabled && m_Interactable; }

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		// Setting a different value raises onValueChanged.
		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(m_IsOn); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable()) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }
		public virtual float value { get { return m_Value; } set { Set(value); } }

		// Clamped to the range, rounded for whole numbers; a change raises onValueChanged.
		protected virtual void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;
		/// <summary>
		/// Raises no event and moves no ScrollRect; in Unity a scrollbar has onValueChanged,
		/// through which a linked ScrollRect follows it.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private Vector2 m_NormalizedPosition;
		[SerializeField] private Scrollbar m_HorizontalScrollbar;
		[SerializeField] private Scrollbar m_VerticalScrollbar;

		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set { m_HorizontalScrollbar = value; if (value != null) value.value = m_NormalizedPosition.x; }
		}
		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set { m_VerticalScrollbar = value; if (value != null) value.value = m_NormalizedPosition.y; }
		}

		public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { SetNormalizedPosition(value, 0); } }
		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { SetNormalizedPosition(value, 1); } }

		// A move of the content raises onValueChanged and brings the scrollbar along.
		private void SetNormalizedPosition(float v, int axis)
		{
			Vector2 p = m_NormalizedPosition;
			if (axis == 0) p.x = v; else p.y = v;
			if (p.x == m_NormalizedPosition.x && p.y == m_NormalizedPosition.y) return;
			// Only the stored position changes and content is not moved; Unity places the content
			// to match the new position.
			m_NormalizedPosition = p;
			Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
			if (bar != null) bar.value = v;
			onValueChanged.Invoke(p);
		}
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public OnValidateInput onValidateInput;
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		/// <summary>
		/// Nothing here raises onEndEdit; Unity raises it when editing of the field ends.
		/// </summary>
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		/// <summary>
		/// Stored only: the text setter applies no content-type rules, while Unity filters each set
		/// character by the content type when no onValidateInput is given.
		/// </summary>
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }

		// Passes each character through onValidateInput (a '\0' drops it) and the character limit; a change
		// raises onValueChanged.
		public string text
		{
			get { return m_Text; }
			set
			{
				string input = value ?? string.Empty;
				if (onValidateInput != null)
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					foreach (char c in input)
					{
						char v = onValidateInput(sb.ToString(), sb.Length, c);
						if (v != '\0') sb.Append(v);
					}
					input = sb.ToString();
				}
				if (m_CharacterLimit > 0 && input.Length > m_CharacterLimit) input = input.Substring(0, m_CharacterLimit);
				if (input == m_Text) return;
				m_Text = input;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		// No keyboard: there is nothing to focus.
		public void ActivateInputField() { }
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Kept inside the options; a change raises onValueChanged.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); }
		public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
	}
}
