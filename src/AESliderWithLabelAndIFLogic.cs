/*
 * Binds a child Slider and an optional child InputField to one float value and reports changes to
 * a listener. Initialise runs from Awake and from SetSliderConfig; it finds the children once and
 * replaces their change events with this class's handlers. Moving the slider writes the value into
 * the text. Typed text within the configured range moves the slider. Empty or out-of-range text
 * starts a 2000-unit timer, after which Update writes the current value back into the field.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEditor;

public class AESliderWithLabelAndIFLogic : MonoBehaviour
{
	public abstract class AESliderWithLabelAndIFListener
	{
		public abstract void onChangeValue(float fValue);
	}

	private AESliderWithLabelAndIFListener m_pListener;

	private float m_fSliderMinValue;
	private float m_fSliderMaxValue;
	private float m_fSliderCurrentValue;

	private InputField m_kInputField;
	private Slider m_kSlider;

	private DeltaTimer m_kResetTextTimer;
	private bool m_bNeedToResetText;

	public AESliderWithLabelAndIFLogic () :
		base()
	{
	}

	/// <summary>
	/// Example with a range of 0 to 10: "7.5" sets the value and the slider and notifies the
	/// listener. "12" and empty text schedule the restore. Text that float.TryParse rejects, such
	/// as "abc", changes nothing and schedules nothing.
	/// </summary>
	public void onInputFieldChanged(string strText)
	{
		bool bFailed = false;
		if (strText.Length > 0)
		{
			float fInputValue = 0.0f;
			bool bIsNumeric = float.TryParse(strText, out fInputValue);

			if(bIsNumeric)
			{			
				if (fInputValue >= m_fSliderMinValue && fInputValue <= m_fSliderMaxValue)
				{
					m_fSliderCurrentValue = fInputValue;
					m_kSlider.value = m_fSliderCurrentValue;
					m_bNeedToResetText = false;

					if (m_pListener != null)
					{
						m_pListener.onChangeValue(m_fSliderCurrentValue);
					}
				}
				else
				{
					bFailed = true;
				}
			}
		}
		else
		{
			bFailed = true;
		}

		if (bFailed)
		{
			// A later in-range entry clears this flag, which cancels the pending restore.
			m_kResetTextTimer.Start(2000.0f);
			m_bNeedToResetText = true;
		}
	}

	public void onSliderValueChange(float fValue)
	{
		m_fSliderCurrentValue = fValue;
		if (m_kInputField != null)
		{
			m_kInputField.text = string.Empty + m_fSliderCurrentValue;
		}
		if (m_pListener != null)
		{
			m_pListener.onChangeValue(m_fSliderCurrentValue);
		}
	}

	public void SetSliderConfig(float fMinValue, float fMaxValue, float fCurrentValue, bool bIntegerValues = false)
	{
		// Initialise runs first so the slider exists. It also resets the stored value to 0 and
		// clears the restore flag before the new range and value are applied.
		Initialise ();
		m_fSliderMinValue = fMinValue;
		m_fSliderMaxValue = fMaxValue;
		m_kSlider.minValue = m_fSliderMinValue;
		m_kSlider.maxValue = m_fSliderMaxValue;
		m_kSlider.wholeNumbers = bIntegerValues;

		if (m_kInputField != null)
		{
			if (!bIntegerValues)
			{
				m_kInputField.contentType = InputField.ContentType.DecimalNumber;
			}
			else
			{
				m_kInputField.contentType = InputField.ContentType.IntegerNumber;
			}
		}
		SetCurrentValue (fCurrentValue);
	}

	public void SetListener(AESliderWithLabelAndIFListener pListener)
	{
		m_pListener = pListener;
	}

	public void SetCurrentValue(float fValue)
	{
		m_fSliderCurrentValue = fValue;
		m_kSlider.value = fValue;
		if (m_kInputField != null)
		{
			m_kInputField.text = string.Empty + m_fSliderCurrentValue;
		}
	}

	public void Initialise()
	{
		if (m_kResetTextTimer == null)
		{
			m_kResetTextTimer = new DeltaTimer(false);
		}
		m_bNeedToResetText = false;
		m_fSliderCurrentValue = 0.0f;

		// The InputField is optional and is null-checked everywhere it is used. The Slider child
		// is required: if it is missing, calling GetComponent on the null transform throws.
		if (m_kInputField == null)
		{
			Transform kInputFieldTrans = this.transform.Find ("InputField");
			if (kInputFieldTrans != null)
			{
				m_kInputField = kInputFieldTrans.GetComponent<InputField>();
				InputField.OnChangeEvent kInputEvent = new InputField.OnChangeEvent ();
				kInputEvent.AddListener(onInputFieldChanged);
				m_kInputField.onValueChanged = kInputEvent;
			}
		}

		if (m_kSlider == null)
		{
			Transform kSliderTrans = this.transform.Find ("Slider");
			m_kSlider = kSliderTrans.GetComponent<Slider> ();
			Slider.SliderEvent kInputEvent = new Slider.SliderEvent ();
			kInputEvent.AddListener(onSliderValueChange);
			m_kSlider.onValueChanged = kInputEvent;
		}
	}

	void Awake()
	{
		Initialise ();
	}

	void Update()
	{
		if (m_kResetTextTimer.IsFinished() && m_bNeedToResetText && m_kInputField != null)
		{
			m_kInputField.text = string.Empty + m_fSliderCurrentValue;
		}
	}
}
