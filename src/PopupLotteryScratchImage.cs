/*
 * Implements one scratch-card cell. setUp finds the Foreground child, sets up the reward display
 * and gives the foreground its own editable copy of a scratch texture. While the cell is enabled
 * and the left button is held over it, update maps the pointer to texture coordinates, clears
 * alpha in a circle and uploads the changed pixels, which marks the cell Scratched. show, hide,
 * showAndHide and center each start a new VisualFXManager animation, and update ticks it. setUp
 * and reInit leave the cell disabled, so the caller must set Enabled before scratching can happen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class PopupLotteryScratchImage : MonoBehaviour 
{
	//FOR Circle
	private Vector2 mImageSize = Vector2.zero;

	private bool mScratched = false;
	/// <summary>
	/// Set only when setUp finds Foreground; until then update does no scratching.
	/// </summary>
	private bool mInitialized = false;
	private bool mEnabled = true;
	private bool mRewarded = false;
	private Vector3 mInitialPos = new Vector3();
	/// <summary>
	/// Duration passed to every effect this cell starts.
	/// </summary>
	private readonly float TIME = 0.2f;
	private TReward mReward = null;
	/// <summary>
	/// Pixel copy on the CPU; scratches edit this array, which is then pushed into mTexture.
	/// </summary>
	private Color[] mPixels = null;
	private Texture2D mTexture = null;
	private GameObject mGOForeground = null;
	private VisualFXManager mFXs = null;
	private Vector3 mCenterVector;

	//------------------------------------------------------------------
	public bool Scratched
	{
		get { return mScratched; }
	}

	//------------------------------------------------------------------
	public bool Updating
	{
		// True while the current effect manager is still running.
		get { return mFXs != null && mFXs.Updating; }
	}

	//------------------------------------------------------------------
	public TReward RewardStruct
	{
		get { return mReward; }
	}

	//------------------------------------------------------------------
	public bool Enabled
	{
		set { mEnabled = value; }
	}

	//------------------------------------------------------------------
	public bool Rewarded
	{
		get { return mRewarded; }
		set { mRewarded = value; }
	}

	//------------------------------------------------------------------
	private void __load()
	{
		// The pixels are copied into a new Texture2D so that scratches change only this cell's
		// texture, not the loaded asset.
		Texture2D texture = (Texture2D)Resources.Load("UI/Assets/Lists/Rewards Slots Items/cell-scratching");
		mImageSize = new Vector2(texture.width,texture.height);
		Color[] pixels = texture.GetPixels();
		mTexture = new Texture2D((int)mImageSize.x,(int)mImageSize.y);
		
		mTexture.SetPixels(pixels);
		mTexture.Apply();
		mGOForeground.gameObject.GetComponent<RawImage>().texture = mTexture;
		
		// Reads the pixels back from the copy so that later edits start from the unscratched
		// image.
		mPixels = mTexture.GetPixels();

	}

	//------------------------------------------------------------------
	public void setUp(IUIReward.eRewardType _rewardType, int _amount)
	{
		// Scratching stays off until the caller sets Enabled to true.
		Enabled = false;
		mInitialPos = gameObject.transform.position;
		// Screen-centre point in pixels, used as the target of center().
		mCenterVector = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);

		Transform[] kids = this.GetComponentsInChildren<Transform>();
		foreach(Transform t in kids)
		{
			if(t.name == "Foreground")
			{
				mGOForeground = t.gameObject;
			}
		}

		// If Foreground is missing, mReward stays null and the cell can never be scratched.
		if(mGOForeground != null)
		{
			Reward.configureExternal(gameObject, _rewardType, _amount);
			__load();
			mInitialized = true;
			mReward = new TReward(_amount,_rewardType);
		}
	}

	//------------------------------------------------------------------
	public void reInit(IUIReward.eRewardType _rewardType, int _amount)
	{
		// Assumes setUp succeeded, because mGOForeground and mReward are used directly. Each call
		// to __load creates a fresh texture copy.
		Enabled = false;
		Reward.configureExternal(gameObject, _rewardType, _amount);
		__load();
		mReward.Amount = _amount;
		mReward.RewardStruct = _rewardType;
		mEnabled = false;
		mScratched = false;
		mRewarded = false;
		// Dropping the manager stops any running effect, since update only ticks the current one.
		mFXs = null;
		mGOForeground.GetComponent<CanvasGroup>().alpha = 1.0f;
		gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
		gameObject.transform.localScale = Vector3.one;
		// Puts back the scale and position saved in setUp, undoing center().
		gameObject.transform.position = mInitialPos;
	}

	//------------------------------------------------------------------
	void OnDestroy()
	{
		mTexture = null;
		mReward = null;
	}
	
	//------------------------------------------------------------------
	public void update()
	{
		//GESTOS MAQUINOLA
		if(mInitialized && mEnabled)
		{
			// Half the ratio of screen to reference resolution. Example: screen width 1920 over
			// reference 960 gives scalex 1. For a rect with position.x 500 and sizeDelta.x 200,
			// presses between 300 and 700 count as hits. Dividing by scalex*2 then maps 300..700
			// to 0..200, the local coordinates that __drawCircle uses as texture pixels.
			float scalex = Screen.width  / UIManager.REFERENCE_RESOLUTION.x * 0.5f;
			float scaley = Screen.height / UIManager.REFERENCE_RESOLUTION.y * 0.5f;

			if(Input.GetMouseButton(0) && Input.mousePosition.x >= gameObject.transform.position.x - gameObject.GetComponent<RectTransform>().sizeDelta.x * scalex)
			{
				if(Input.mousePosition.x <= gameObject.transform.position.x + gameObject.GetComponent<RectTransform>().sizeDelta.x * scalex)
				{
					if(Input.mousePosition.y >= gameObject.transform.position.y - gameObject.GetComponent<RectTransform>().sizeDelta.y * scaley)
					{
						if(Input.mousePosition.y <= gameObject.transform.position.y + gameObject.GetComponent<RectTransform>().sizeDelta.y * scaley)
						{
							float x = Input.mousePosition.x - (gameObject.transform.position.x - gameObject.GetComponent<RectTransform>().sizeDelta.x * scalex);
							float y = Input.mousePosition.y - (gameObject.transform.position.y - gameObject.GetComponent<RectTransform>().sizeDelta.y * scaley);

							x /= scalex * 2.0f;
							y /= scaley * 2.0f;

							// Clears a radius of 40 in those local units around the pointer.
							if(__drawCircle((int)x, (int)y, 40))
							{
								// Apply uploads the edited pixels; this happens only when at least
								// one pixel was inside the texture.
								mTexture.SetPixels(mPixels);
								mTexture.Apply();
								// Once set, this stays true until reInit.
								mScratched = true;
							}
						}
					}
				}
			}
		}
		
		// Effects keep running even while scratching is disabled.
		if(mFXs != null)
		{
			mFXs.update();
		}
	}

	//------------------------------------------------------------------
	public void show()
	{
		if(mGOForeground != null)
		{
			// Each effect method replaces mFXs, so a new effect stops the previous one from being
			// ticked.
			mFXs = new VisualFXManager();
			mFXs.addAlpha(mGOForeground, TIME, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 0.0f);
		}
	}

	//------------------------------------------------------------------
	public void hide()
	{
		mFXs = new VisualFXManager();
		// The third argument is random in the range 0 to 1, so it varies between cells and between
		// calls.
		mFXs.addAlpha(gameObject, TIME, UnityEngine.Random.Range(0.0f,1.0f), IEaseFunction.eType.E_LINEAL, false, false, 0.0f);
	}

	//------------------------------------------------------------------
	public void showAndHide()
	{
		if(mGOForeground != null)
		{
			mFXs = new VisualFXManager();
			mFXs.addAlpha(mGOForeground, TIME, UnityEngine.Random.Range(1.0f,2.0f), IEaseFunction.eType.E_LINEAL, false, false, 0.0f);
			mFXs.addAlpha(gameObject, TIME, TIME+2.0f+UnityEngine.Random.Range(0.0f,1.0f), IEaseFunction.eType.E_LINEAL, false, false, 0.0f);
		}
	}

	//------------------------------------------------------------------
	public void center()
	{
		mFXs = new VisualFXManager();
		// Moves from the current position to the screen centre while scaling from 1 to 1.5.
		mFXs.addMovement(gameObject, TIME, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, gameObject.transform.position, mCenterVector);
		mFXs.addScale(gameObject, TIME, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, Vector3.one, Vector3.one * 1.5f);
	}

	//------------------------------------------------------------------
	public class TReward
	{
		//-------------------------------------------------------------------
		private IUIReward.eRewardType mReward = IUIReward.eRewardType.E_NONE;
		private int mAmount = 0;

		//-------------------------------------------------------------------
		private TReward(){}
		/// <summary>
		/// The parameterless constructor is private, so outside code must supply both the amount
		/// and the type.
		/// </summary>
		public TReward(int _amount, IUIReward.eRewardType _rewardType)
		{
			mAmount = _amount; 
			mReward = _rewardType; 
		}

		//-------------------------------------------------------------------
		public IUIReward.eRewardType RewardStruct
		{
			get { return mReward; }
			set { mReward = value; }
		}

		//-------------------------------------------------------------------
		public int Amount
		{
			get { return mAmount; }
			set { mAmount = value; }
		}
	}

	//------------------------------------------------------------------
	public bool __drawCircle(int cx, int cy, int r)
	{
		bool changed = false;
		
		float rSquare = r * r;
		// Walks one quarter of the disc and mirrors each point into all four quadrants. Example
		// with r 40 and x 24: sqrt(1600 - 576) = 32, so rows cy-32 through cy+32 are cleared at
		// columns cx-24 and cx+24. Points on the axes are visited twice. Out-of-range rows are
		// skipped here, and out-of-range columns in __changePixel.
		for(int x = 0; x <= r; x++ )
		{
			int fin = (int)Mathf.Ceil( Mathf.Sqrt(rSquare - x * x) );
			int posX1 = cx+x;
			int posX2 = cx-x;
			for(int y=0;y<=fin;y++)
			{
				int posY1 = cy+y;
				int posY2 = cy-y;
				if(posY1 >= 0.0f && posY1 < mImageSize.y)
				{
					changed |= __changePixel((posX1),(posY1));
					changed |= __changePixel((posX2),(posY1));
				}
				if(posY2 >= 0.0f && posY2 < mImageSize.y)
				{
					changed |= __changePixel((posX1),(posY2));
					changed |= __changePixel((posX2),(posY2));
				}
			}
		}
		// True if any in-range pixel was touched, even one that was already transparent, so a drag
		// inside the texture uploads it again every frame.
		return changed;
	}

	//------------------------------------------------------------------
	private bool __changePixel(int _x,int _y)
	{
		// Only the column is checked here; __drawCircle has already limited the row.
		if(_x >= 0.0f && _x < mImageSize.x)
		{
			// Row-major index: with a width of 128, pixel (10, 3) is entry 10 + 3 * 128 = 394.
			mPixels[_x + _y * (int)mImageSize.x].a = 0.0f;
			return true;
		}
		return false;
	}
}
