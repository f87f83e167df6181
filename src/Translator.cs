using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Put beside a Text: writes the text of its TID in the current language when it starts and on
/// every translate(). An empty TID takes the text the prefab holds as the TID.
/// </summary>
public class Translator : MonoBehaviour
{
	[SerializeField]
	private string mTID = string.Empty;

	public string TID
	{
		get
		{
			if (mTID == string.Empty && GetComponent<Text>() != null)
			{
				mTID = GetComponent<Text>().text;
			}
			return mTID;
		}
	}

	void Start()
	{
		translate();
	}

	public void SetTID(string _tid)
	{
		mTID = _tid;
		translate();
	}

	public void translate()
	{
		if (GetComponent<Text>() != null)
		{
			GetComponent<Text>().text = TranslationsManager.Instance.get(TID);
		}
	}
}
