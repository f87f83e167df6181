/*
 * Holds the background image and text that the text-render canvas captures.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraStrokeRenderer : MonoBehaviour {

	public RawImage _background;
	public Text _text;
}
