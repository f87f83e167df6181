/*
 * Presents three curve buttons that act as a single choice. Pressing one reports its index (0, 1
 * or 2) to an optional listener, then disables that button and enables the other two, so the
 * disabled button marks the current curve. Awake binds the buttons by child name.
 * SetCurrentSelected reuses the press handlers, so a selection made from code updates both the
 * listener and the buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class AEEffectCurveLogic : MonoBehaviour
{
	#region AEEffectCurveLogicListener
	//------------------------------------------------------------------------
    public abstract class AEEffectCurveLogicListener
    {
		/// <summary>
		/// Receives the 0-based index of the pressed curve button.
		/// </summary>
		public abstract void onChangeCurve(int iCurveIndex);
	}
	#endregion
	
	AEEffectCurveLogicListener m_pListener;
	
	Button m_kCurve01Button;
	Button m_kCurve02Button;
	Button m_kCurve03Button;
	
	//------------------------------------------------------------------------
    public void onCurve01ButtonPressed()
    {
		// The listener is optional; the buttons are updated even without one.
		if (m_pListener != null)
		{
			m_pListener.onChangeCurve(0);
		}

		this.m_kCurve01Button.interactable = false;
		this.m_kCurve02Button.interactable = true;
		this.m_kCurve03Button.interactable = true;
	}

	//------------------------------------------------------------------------
    public void onCurve02ButtonPressed()
    {
		if (m_pListener != null)
		{
			m_pListener.onChangeCurve(1);
		}

		this.m_kCurve01Button.interactable = true;
		this.m_kCurve02Button.interactable = false;
		this.m_kCurve03Button.interactable = true;
	}
	
	//------------------------------------------------------------------------
    public void onCurve03ButtonPressed()
    {
		if (m_pListener != null)
		{
			m_pListener.onChangeCurve(2);
		}

		this.m_kCurve01Button.interactable = true;
		this.m_kCurve02Button.interactable = true;
		this.m_kCurve03Button.interactable = false;
	}

	//------------------------------------------------------------------------
    public void SetListener(AEEffectCurveLogicListener pListener)
    {
		m_pListener = pListener;
    }
	
	//------------------------------------------------------------------------
    public void SetCurrentSelected(int iIndex)
    {
		// Goes through the press handlers, so the listener is notified here too. Any index other
		// than 0, 1 or 2 changes nothing.
		switch(iIndex)
		{
			case 0:
				onCurve01ButtonPressed();
				break;
				
			case 1:
				onCurve02ButtonPressed();
				break;
				
			case 2:
				onCurve03ButtonPressed();
				break;
		}
	}
	
	//------------------------------------------------------------------------
	void Awake()
	{
		// Buttons are looked up by child name. The handlers dereference these fields, so presses
		// and SetCurrentSelected depend on Awake having run.
		m_kCurve01Button = this.transform.Find("Curve01Button").GetComponent<Button>();
		m_kCurve02Button = this.transform.Find("Curve02Button").GetComponent<Button>();
		m_kCurve03Button = this.transform.Find("Curve03Button").GetComponent<Button>();
		
		Button.ButtonClickedEvent buttonClicked = new Button.ButtonClickedEvent();
		buttonClicked.AddListener(onCurve01ButtonPressed);
		// Assigning a new ButtonClickedEvent replaces whatever onClick held, so each button calls
		// only its own handler.
		m_kCurve01Button.onClick = buttonClicked;
		
		buttonClicked = new Button.ButtonClickedEvent();
		buttonClicked.AddListener(onCurve02ButtonPressed);
		m_kCurve02Button.onClick = buttonClicked;
		
		buttonClicked = new Button.ButtonClickedEvent();
		buttonClicked.AddListener(onCurve03ButtonPressed);
		m_kCurve03Button.onClick = buttonClicked;
	}
}
