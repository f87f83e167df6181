/*
 * Plays a frame animation on this object's RawImage (textures) or Image (sprites), with RawImage
 * checked first. Awake starts a coroutine that loads frames From..To, then sets mDone. execute
 * ignores triggers until mDone is set. Trigger starts playback after Delay, and Update shows one
 * frame every 1/FPS seconds. StopTrigger or stop() ends playback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIFXSpriteAnimation : IUIFXTrigger 
{
	[SerializeField][Range(0, 99)] private int From = 0;
	[SerializeField][Range(0, 99)] private int To = 0;
	[SerializeField][Range(1, 60)] private int FPS;
	[SerializeField] private bool Loop;
	[SerializeField] private string Path;
	[SerializeField] private string StopTrigger;
	
	// Member vars.
	private List<Texture2D> mTextures;
	private List<Sprite> mSprites;
	
	private int mCurrentFrame;
	private Crono mCrono;
	private Crono mDelayCrono;
	
	private bool mUpdating;
	public bool UpdatingAnimation { get{return mUpdating;}}
	
	private bool mDone;
	/// <summary>
	/// Keeps the inspector Loop value, because stop() clears Loop and execute restores it.
	/// </summary>
	private bool mLoop;
	
	public float Duration
	{
		get
		{
			if(GetComponent<RawImage>() != null)
			{
				if(mTextures != null)
				{
					// For example, 30 loaded frames at 15 FPS last 2 seconds. The result is 0
					// before loading finishes.
					return (float)mTextures.Count/FPS;
				}
			}
			else if(GetComponent<Image>() != null)
			{
				if(mSprites != null)
				{
					return (float)mSprites.Count/FPS;
				}
			}
			
			return 0f;
		}		
	}
	
	private IEnumerator __loadImages()
	{
		if(GetComponent<RawImage>() != null)
		{
			mTextures = new List<Texture2D>();
			for(int i = From; i <= To; ++i)
			{
				ResourceRequest request = null;
				// Numbers below 10 are zero-padded, so frame 7 loads Path + "07" and frame 12
				// loads Path + "12".
				if(i < 10)
				{
					request = Resources.LoadAsync(Path + "0" + i);
				}
				else if(i < 100)
				{
					request = Resources.LoadAsync(Path + "" + i);
				}
				
				if(request != null)
				{
					// Each request is polled once per frame, so loading takes at least one frame
					// per image. Missing assets are skipped, so the list can be shorter than To -
					// From + 1.
					while(!request.isDone)
					{
						yield return 0;
					}
					
					if(request.asset != null)
					{
						mTextures.Add(request.asset as Texture2D);
					}
				}
			}
		}
		else if(GetComponent<Image>() != null)
		{
			mSprites = new List<Sprite>();
			for(int i = From; i <= To; ++i)
			{
				ResourceRequest request = null;
				if(i < 10)
				{
					request = Resources.LoadAsync<Sprite>(Path + "0" + i);
				}
				else if(i < 100)
				{
					request = Resources.LoadAsync<Sprite>(Path + "" + i);
				}
				
				if(request != null)
				{
					while(!request.isDone)
					{
						yield return 0;
					}
					
					if(request.asset != null)
					{
						mSprites.Add(request.asset as Sprite);
					}
				}
			}
		}
		
		mDone = true;
		yield return null;
	}
	
	// Use this for initialization
	void Awake() 
	{
		mLoop = Loop;
		StartCoroutine(__loadImages());
	}
	
	public override void execute(string _trigger = "")
	{
		if(mDone)
		{
			if(_trigger == Trigger)
			{
				mDelayCrono = new Crono(Delay);
				mUpdating = true;
				mCurrentFrame = 0;
				Loop = mLoop;
			}
			else if(_trigger == StopTrigger)
			{
				// Clearing the delay timer stops Update from stepping frames; the current image
				// stays shown.
				mDelayCrono = null;
			}	
		}
	}
	
	public override void Update()
	{
		if(mDone)
		{
			base.Update();
		
			if(mDelayCrono != null && mDelayCrono.Finished)
			{
				if(mCrono == null)
				{
					// Created once at the first playback, so changing FPS later does not affect
					// it.
					mCrono = new Crono((1f/FPS));
				}
				
				int elements = 0;
				
				if(GetComponent<RawImage>() != null)
				{
					elements = mTextures.Count;
				}
				else if(GetComponent<Image>() != null)
				{
					elements = mSprites.Count;
				}
				
				if(mCurrentFrame < elements)
				{
					if(mCrono.Finished)
					{
						mCurrentFrame++;
						mCrono.reset(-1f);
					}
					
					// After the last frame, looping wraps to frame 0 at once; otherwise playback
					// ends and mUpdating goes false.
					if(mCurrentFrame == elements)
					{
						if(Loop)
						{
							mCurrentFrame = 0;
							
							if(GetComponent<RawImage>() != null)
							{
								GetComponent<RawImage>().texture = mTextures[mCurrentFrame];
							}
							else if(GetComponent<Image>() != null)
							{
								GetComponent<Image>().sprite = mSprites[mCurrentFrame];
							}
						}
						else
						{
							mUpdating = false;
						}
					}
					else
					{
						if(GetComponent<RawImage>() != null)
						{
							GetComponent<RawImage>().texture = mTextures[mCurrentFrame];
						}
						else if(GetComponent<Image>() != null)
						{
							GetComponent<Image>().sprite = mSprites[mCurrentFrame];
						}
					}
				}
			}
		}
	}
	
	public void stop()
	{
		int elements = 0;
				
		if(GetComponent<RawImage>() != null)
		{
			elements = mTextures.Count;
		}
		else if(GetComponent<Image>() != null)
		{
			elements = mSprites.Count;
		}
		
		// Setting the frame to the count makes Update's mCurrentFrame < elements check fail.
		// Clearing Loop prevents a wrap.
		mCurrentFrame = elements;
		Loop = false;
	}
}
