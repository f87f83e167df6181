using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LazyLoader : MonoBehaviour
{
	[SerializeField]
	private string 	mPath;

	private class TRawImage
	{
		bool 						mIsLoaded = false;

		/// <summary>
		/// A fresh loader is made per call, so mIsLoaded never skips anything in practice.
		/// </summary>
		public IEnumerator loadResource(RawImage _rawImage, string _source) 
		{
			if(!mIsLoaded)
			{
				// S'INICIA LA CÀRREGA
				ResourceRequest o = Resources.LoadAsync<Texture2D>(_source);
				// Mentre no acabi, esperem
				while (!o.isDone)
				{
					// Waits one frame per check until the async load completes.
					yield return 0;
				}
				// Un cop la càrrega s'ha produit, la emagatzemem en la referencia desitjada
				if(o.asset != null)
				{
					_rawImage.texture = (Texture2D)o.asset;
				}

				// Mark as loaded
				mIsLoaded = true;
			}
			else
			{
				yield return null;
			}
		}
	}

	private class TImage
	{
		bool 						mIsLoaded = false;

		public IEnumerator loadResource(Image _image, string _source) 
		{
			if(!mIsLoaded)
			{
				// S'INICIA LA CÀRREGA
				ResourceRequest o = Resources.LoadAsync<Sprite>(_source);
				// Mentre no acabi, esperem
				while (!o.isDone)
				{
					yield return 0;
				}
				// Un cop la càrrega s'ha produit, la emagatzemem en la referencia desitjada
				if(o.asset != null)
				{
					_image.sprite = (Sprite)o.asset;
				}
				// Mark as loaded
				mIsLoaded = true;
			}
			else
			{
				yield return null;
			}
		}
	}

	void Awake()
	{
		load(mPath);
	}

	public void load(string _path)
	{
		mPath = _path;
		// Null or empty paths do nothing, so an unset field in Awake is a no-op.
		if(mPath != null && mPath != string.Empty)
		{
			// Also finds inactive children. A RawImage takes priority and an Image is tried only
			// when none exists; the component is enabled before its texture arrives.
			RawImage rCurrentImage = gameObject.transform.GetComponentInChildren<RawImage>(true);
			if(rCurrentImage != null)
			{
				// Start lazyLoading
				TRawImage t = new TRawImage();
				rCurrentImage.enabled = true;

				// Coroutines stop if this object is disabled or destroyed, so the load may never
				// finish.
				StartCoroutine(t.loadResource(rCurrentImage, mPath));
			}
			else
			{
				Image image = gameObject.transform.GetComponentInChildren<Image>(true);
				if(image != null)
				{
					// Start lazyLoading
					TImage t = new TImage();
					image.enabled = true;

					StartCoroutine(t.loadResource(image, mPath));               
				}
			}
		}
	}
}
