/*
 * Adds UI pieces under named children of this object and then acts on them. configure walks the
 * child transforms: a child named "Shop" gets a shop prefab, the first child named "Back" gets a
 * back button, and a child whose name matches a currency anchor name gets that currency's image,
 * kept in an 11-slot array indexed by currency type. getAnchorPoint, remove and glowCurrency read
 * that array, so they do nothing until configure has run, and Update steps the glow effect each
 * frame.
 */
using UnityEngine;

public class CommonReplacements : MonoBehaviour 
{
	private GameObject[] 		mGOCurrenciesAnchors = null;
    private VisualFXManager     mFXs = null;
    private GameObject          mGOBackButton = null;

	private void __create(GameObject _go, Currency.eType _type)
    {
        GameObject lGO = (GameObject)GameObject.Instantiate(Resources.Load(Currency.get2DAsset(_type)));
        if (lGO != null)
        {
            // The slot is indexed by currency type, so if two children share an anchor name only
            // the latest image stays tracked here.
            mGOCurrenciesAnchors[(int)_type] = lGO;
            lGO.transform.SetParent(_go.transform, false);
        }
    }
    public void configure()
    {
        // Create currencies placeholders
        mGOCurrenciesAnchors = new GameObject[11];

        // The array is read once before the loop, so prefabs created during the loop are not
        // themselves visited; by default inactive children are left out.
        Transform[] lTransforms = base.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in lTransforms)
		{
            if(t.name == "Shop")
            {
                GameObject lGo = (GameObject)GameObject.Instantiate(Resources.Load(Currency.get2DShopAsset()));
                if(lGo != null)
                {
                    lGo.transform.SetParent(t.gameObject.transform, false);
                }
            }
            else if(t.name == "Back" && mGOBackButton == null)
            {
                mGOBackButton = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Navigation/BackButton"));
                if (mGOBackButton != null)
                {
                    mGOBackButton.transform.SetParent(t.gameObject.transform, false);
                }
            }
            else
            {
                // Create all needed placeholders
                for (int i = 0; i < 11; ++i)
                {
                    if (t.name == Currency.getAnchorName((Currency.eType)i))
                    {
                        // Add currency image UI
                        __create(t.gameObject, (Currency.eType)i);
                    }
                }
            }
		}
        // Steps the effect manager once, if a glow has already created one.
        this.Update();
    }

    public void setBackCallback(System.Action _actionForBack = null)
    {
        if (mGOBackButton == null)
        {
            Transform[] lTransforms = base.gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform t in lTransforms)
            {
                if (t.name == "Back")
                {
                    // This uses a different back button prefab from configure and runs only when
                    // configure made no button; each matching "Back" child gets a new button, and
                    // the field keeps the last one.
                    mGOBackButton = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Navigation/ButtonsBackClose/BackButton"));
                    if (mGOBackButton != null)
                    {
                        mGOBackButton.transform.SetParent(t.gameObject.transform, false);
                    }
                }
            }
        }
    }

	public void setBackMode(IBackButton.eType _type)
	{
		if(mGOBackButton != null)
		{
			mGOBackButton.GetComponent<IBackButton>().setMode(_type);
		}
	}

	public Vector3 getAnchorPoint(Currency.eType _type)
	{
		// Check if present
		if(mGOCurrenciesAnchors != null && mGOCurrenciesAnchors.Length == 11)
		{
            // A missing image and an unconfigured array both give Vector3.zero, so callers cannot
            // tell these cases apart.
            return mGOCurrenciesAnchors[(int)_type] != null ? mGOCurrenciesAnchors[(int)_type].transform.position : Vector3.zero;
		}
		return Vector3.zero;
	}

    /// <summary>
    /// Update the visual effects.
    /// </summary>
    void Update()
    {
        if (mFXs != null)
        {
            mFXs.update();
        }
    }
	/// <summary>
	/// Remove the specified _type.
	/// </summary>
	/// <param name="_type">Type.</param>
	public void remove(Currency.eType _type)
	{
		if(mGOCurrenciesAnchors != null && mGOCurrenciesAnchors.Length == 11 && mGOCurrenciesAnchors[(int)_type] != null)
		{
			GameObject.Destroy(mGOCurrenciesAnchors[(int)_type]);
			// Clearing the slot makes later getAnchorPoint and glowCurrency calls treat the
			// currency as absent.
			mGOCurrenciesAnchors[(int)_type] = null;
		}
	}

    public void glowCurrency(Currency.eType _type, float _time, float _delay)
    {
        // Check if present
        if(mGOCurrenciesAnchors != null && mGOCurrenciesAnchors.Length == 11 && mGOCurrenciesAnchors[(int)_type] != null)
        {
            if(mFXs == null)
            {
                mFXs = new VisualFXManager();
            }

            // Clearing first leaves at most one glow running, so a new call replaces any earlier
            // glow.
            mFXs.clear();
            // Adjust
            mFXs.addScale(mGOCurrenciesAnchors[(int)_type], _time, _delay, IEaseFunction.eType.E_SIN_PI, false, false, 
                mGOCurrenciesAnchors[(int)_type].transform.localScale, mGOCurrenciesAnchors[(int)_type].transform.localScale * 1.5f, ICrono.eType.E_FIXED);
        }
    }

	public void translate()
	{
		if(mGOBackButton != null &&  mGOBackButton.GetComponent<IBackButton>() != null)
		{
			mGOBackButton.GetComponent<IBackButton>().translate();
		}
	}
}
