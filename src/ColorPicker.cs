/*
 * Runs a drag-around colour picker on a UI gradient image. `configure` finds the child objects by
 * name, copies the gradient texture from Resources and tints every pixel's RGB with the base
 * colour. While the left mouse button is held after pressing on the gradient, `Update` turns the
 * mouse direction into an angle and moves the picker handle around a circle. It then samples the
 * texture under the handle, blends a disc of pixels one step toward the target colour and reports
 * the sampled colour through the callback. The pixel array and the texture are edited together, so
 * each edit ends with an upload.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ColorPicker : MonoBehaviour {

	GameObject mGOBase = null;
	GameObject mGOSelectedColor = null;
	GameObject mGOPickerController = null;

	Texture2D mTexBase = null;
	Color[] mArrayColorBase = null;

	float mMagnitude = 0;
	float mMagnitudeToRender = 0;
	/// <summary>
	/// Starting at float.MaxValue makes the first frame of any drag pass the 3-degree threshold in
	/// Update.
	/// </summary>
	float mLastAngle = float.MaxValue;
	Vector3 mTempVector;
	Color   mNewColor;
	Color mCurrentColor;
	Vector2 mImageSize = new Vector2();
	readonly float MARGIN = 10f;
	bool mUpdating = false;
	Action<Color> mCallbackWhenColorChanged = null;

	public ColorPicker() {
	}
	//========================================================================================
	void __setColorBase(Color _baseColor) {
		// Before configure has built the texture this does nothing. Only r, g and b are
		// overwritten, so the gradient's alpha from the loaded image stays and shapes the flat
		// base colour.
		if (mTexBase != null && mArrayColorBase != null) {
			for (int i = 0; i < mArrayColorBase.Length; i++) {
				mArrayColorBase[i].r = _baseColor.r;
				mArrayColorBase[i].g = _baseColor.g;
				mArrayColorBase[i].b = _baseColor.b;
			}

			mTexBase.SetPixels (mArrayColorBase);
			mTexBase.Apply ();
		}
	}
	//========================================================================================
	public void configure( Color _baseColor, Color _toColor, Action<Color> _callbackWhenColorChanged ) {
		mCallbackWhenColorChanged = _callbackWhenColorChanged;
		Transform[] _array = gameObject.GetComponentsInChildren<Transform>();

		foreach (Transform _child in _array) {
			// Get mixer texture
			if (_child.name == "MixerGradient") {
				mGOBase = _child.gameObject;
			}
			else if (_child.name == "SelectedColor") {
				mGOSelectedColor = _child.gameObject;
				// Sets the radius of the disc that __interpolateColorCircle repaints to half the
				// shorter side of this rect.
				mMagnitudeToRender = Mathf.Min(_child.gameObject.GetComponent<RectTransform>().rect.width, 
				                               _child.gameObject.GetComponent<RectTransform>().rect.height) * 0.5f;
			}
			else if (_child.name == "PickerController") {
				// The handle's orbit radius is half the shorter side minus MARGIN; for example, a
				// 200x180 rect gives 90 - 10 = 80.
				mMagnitude = Mathf.Min(_child.gameObject.GetComponent<RectTransform>().rect.width, _child.gameObject.GetComponent<RectTransform>().rect.height)*0.5f;
				mMagnitude -= MARGIN;
				mGOPickerController = _child.gameObject;
			}
		}

		// The texture is built only when all three children were found. Otherwise
		// mGOPickerController may stay null, and the check in Update then never starts a drag.
		if (mGOBase != null && mGOSelectedColor != null && mGOPickerController != null) {
			// Get image texture info
			Texture2D _iTempTexture = (Texture2D)Resources.Load ("UI/Assets/ColorPicker/colorpicker-mixer-gradient");
			mImageSize = new Vector2 (_iTempTexture.width, _iTempTexture.height);

			Color[] _colorArray = _iTempTexture.GetPixels ();

			// Copies the pixels into a new texture so that later edits change only this copy and
			// not the loaded asset.
			mTexBase = new Texture2D ((int)mImageSize.x, (int)mImageSize.y);
			mTexBase.SetPixels (_colorArray);
			mTexBase.Apply ();
			mArrayColorBase = mTexBase.GetPixels ();
			mGOBase.GetComponent<RawImage> ().texture = mTexBase;

			mArrayColorBase = mTexBase.GetPixels ();
			__setColorBase (_baseColor);

			mCurrentColor = _baseColor;
			mGOSelectedColor.GetComponent<RawImage> ().color = mCurrentColor;
		}
		mTempVector = new Vector3 ();
		mTempVector.z = 0f;
		// mNewColor is the colour each drag step blends toward, and the fallback __getColor
		// returns outside the texture.
		mNewColor = _toColor;
	}
	//========================================================================================
	public void setColor( Color _toColor ) {
		mNewColor = _toColor;
	}
	//========================================================================================
	float __getAngle() {
		// The angle is measured from screen-up toward the mouse. A mouse straight to the right
		// gives a dot product of 0 and acos of 90 degrees.
		Vector3 _direction = (Input.mousePosition - gameObject.transform.position);

		float _dotProduct = Vector3.Dot (new Vector3 (0, 1, 0), _direction.normalized);
		float _angle = Mathf.Acos (_dotProduct);
		float _angleInDeg = _angle * 180 / Mathf.PI;
		Vector3 _crossResult = Vector3.Cross (new Vector3 (0,0,1), _direction.normalized);
		// Cross((0,0,1), d) has y equal to d.x, so a mouse left of centre gives a negative angle
		// and the sin term in Update then places the handle on the left too.
		if (_crossResult.y < 0) {
			_angleInDeg *= -1;
		}
		return _angleInDeg;
	}
	//========================================================================================
	Color __getColor( int cx, int cy ) {
		// Pixels are stored row by row, at index x + y * width. Any point outside the texture
		// returns mNewColor instead of reading past the array.
		if (cx >= 0 && cx < mImageSize.x && cy >= 0 && cy < mImageSize.y) {
			return mArrayColorBase [cx + cy * (int)mImageSize.x];
		}
		return mNewColor;
	}
	//========================================================================================
	bool __interpolateColorPixel( int _x, int _y, Color _dst ) {
		// Only x is range-checked here; __interpolateColorCircle checks y before each call.
		if (_x >= 0f && _x < mImageSize.x ) {
			mArrayColorBase [_x + _y * (int)mImageSize.x].r = _dst.r;
			mArrayColorBase [_x + _y * (int)mImageSize.x].g = _dst.g;
			mArrayColorBase [_x + _y * (int)mImageSize.x].b = _dst.b;
			return true;
		}
		return false;
	}
	//========================================================================================
	bool __interpolateColorCircle( int _cx, int _cy, int _r, Color _dst ) {
		bool _result = false;
		float _r2 = _r * _r;

		// Each call moves the sampled colour 5% of the way toward mNewColor; for example, r of 0.2
		// with a target of 1.0 becomes 0.24.
		_dst.r = _dst.r + (mNewColor.r - _dst.r) * 0.05f;
		_dst.g = _dst.g + (mNewColor.g - _dst.g) * 0.05f;
		_dst.b = _dst.b + (mNewColor.b - _dst.b) * 0.05f;

		for (int i = 0; i <= _r; i++) {
			// Each column offset i gets a half-height of ceil(sqrt(r² - i²)). With r = 2 the
			// half-heights are 2, 2 and 0, and each one is mirrored to both sides and both halves.
			int h = (int)Mathf.Ceil (Mathf.Sqrt (_r2 - i * i));
			int x0 = _cx + i;
			int x1 = _cx - i;

			for (int j=0; j<=h; j++) {
				int y0 = _cy + j;
				int y1 = _cy - j;

				// Force the limit to avoid errors
				if (y0 >= 0f && y0 < mImageSize.y ) {
					_result |= __interpolateColorPixel (x0, y0, _dst);
					_result |= __interpolateColorPixel (x1, y0, _dst);
				}

				if (y1 >= 0f && y1 < mImageSize.y  ) {
					_result |= __interpolateColorPixel (x0, y1, _dst);
					_result |= __interpolateColorPixel (x1, y1, _dst);
				}
			}
		}

		return _result;
	}
	//========================================================================================
	// Update is called once per frame
	void Update () {
		if (mUpdating) {
			// Releasing the button ends the drag. A new drag needs a fresh press over the
			// gradient.
			if ( !Input.GetMouseButton(0) ) {
				mUpdating = false;
			}
			else {
				float _angle = __getAngle ();
				// Avoid low changes
				if (Mathf.Abs (_angle - mLastAngle) > 3) {
					mTempVector.y = mMagnitude * Mathf.Cos (_angle * Mathf.Deg2Rad);
					mTempVector.x = mMagnitude * Mathf.Sin (_angle * Mathf.Deg2Rad);
					mGOPickerController.transform.localPosition = mTempVector;

					// The handle offset is added to the texture centre to find the sampled pixel.
					mCurrentColor = __getColor ((int)(mImageSize.x*0.5f+mTempVector.x), (int)(mImageSize.y*0.5f+mTempVector.y) );
					bool _updated = __interpolateColorCircle ((int)(mImageSize.x*0.5f+mTempVector.x),(int)(mImageSize.y*0.5f+mTempVector.y), (int)mMagnitudeToRender, mCurrentColor);
					mGOSelectedColor.GetComponent<RawImage>().color = mCurrentColor;
					// The texture is uploaded only when at least one pixel of the disc fell inside
					// it.
					if (_updated) {
						mTexBase.SetPixels(mArrayColorBase);
						mTexBase.Apply();
					}

					mLastAngle = _angle;

					if( mCallbackWhenColorChanged != null )
						mCallbackWhenColorChanged.Invoke( mCurrentColor );
				}
			}
		}
		else {
			// A drag starts only when the press lands on the mixer gradient object itself.
			if (mGOPickerController != null && Input.GetMouseButton(0) ) {
				GameObject _go = UIUtils.getUnderMouseUIGO();
				if (_go == mGOBase) {
					mUpdating = true;
				}
			}
		}
	}
}
