using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The currency a killed enemy drops: shown above the creature's model with the amount won.
/// </summary>
public class ICreatureReward : MonoBehaviour
{
	/// <summary>
	/// Places the reward _height above its parent (the creature's model) and writes the amount into
	/// its text, if it has one.
	/// </summary>
	public void setUp(int _amount, float _height)
	{
		transform.localPosition = new Vector3(0f, _height, 0f);
		Text text = GetComponentInChildren<Text>();
		if(text != null)
		{
			text.text = _amount.ToString();
		}
	}
}
