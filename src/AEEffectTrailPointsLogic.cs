/*
 * Lets the user switch between trail point 0 (init) and trail point 1 (end) with two child
 * buttons. Awake finds the buttons and replaces their click events. Each press tells the listener,
 * if one is set, which index was chosen. It then disables the pressed button and enables the
 * other, so only the other choice stays clickable. SetCurrentSelected runs the same handlers, so a
 * programmatic selection notifies the listener too.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEditor;

public class AEEffectTrailPointsLogic : MonoBehaviour
{
	public abstract class AEEffectTrailPointsListener
	{
		public abstract void onChangeTrailPoint(int iTrailPointIndex);
	}

	private AEEffectTrailPointsListener m_pListener;

	private Button m_kInitButton;
	private Button m_kEndButton;

	public AEEffectTrailPointsLogic() :
		base()
	{
	}

	public void onTrailInitButtonPressed()
	{
		if (m_pListener != null)
		{
			m_pListener.onChangeTrailPoint(0);
		}
		m_kInitButton.interactable = false;
		m_kEndButton.interactable = true;
	}

	public void onTrailEndButtonPressed()
	{
		if (m_pListener != null)
		{
			m_pListener.onChangeTrailPoint(1);
		}
		m_kInitButton.interactable = true;
		m_kEndButton.interactable = false;
	}

	public void EnableAll()
	{
		m_kInitButton.interactable = true;
		m_kEndButton.interactable = true;
	}

	public void SetListener(AEEffectTrailPointsListener pListener)
	{
		m_pListener = pListener;
	}

	/// <summary>
	/// Any index other than 0 or 1 leaves both the buttons and the listener untouched.
	/// </summary>
	public void SetCurrentSelected(int iIndex)
	{
		switch (iIndex)
		{
			case 0:
				onTrailInitButtonPressed ();
				break;
			case 1:
				onTrailEndButtonPressed ();
				break;
		}
	}

	void Awake()
	{
		m_kInitButton = this.transform.Find ("TrailInitButton").GetComponent<Button>();
		m_kEndButton = this.transform.Find ("TrailEndButton").GetComponent<Button>();
		
		// Assigning a fresh event object replaces any click listeners set up in the inspector, so
		// these handlers are the only ones.
		Button.ButtonClickedEvent kInitEvent = new Button.ButtonClickedEvent ();
		kInitEvent.AddListener(onTrailInitButtonPressed);
		m_kInitButton.onClick = kInitEvent;
		
		Button.ButtonClickedEvent kEndEvent = new Button.ButtonClickedEvent ();
		kEndEvent.AddListener(onTrailEndButtonPressed);
		m_kEndButton.onClick = kEndEvent;
	}
}
