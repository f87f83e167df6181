/*
 * Draws a UI Text with shader effects (inner stroke, shadow, overlay texture) and can add an outer
 * stroke by capturing the text into a RenderTexture that a sibling RawImage then shows. ModifyMesh
 * measures the text rectangle and writes normalized uv1 coordinates. Update watches the transform
 * and the text string for changes and starts RenderCanvasToTexture. That coroutine pushes settings
 * into the materials through RefreshMaterialValues, sizes the background and the render canvas
 * camera, and briefly moves the text onto that canvas to render it. It then puts the text back and
 * hides the original glyphs. OnEnable runs before Start and finds or creates the background that
 * Start gives a material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TextMeshModifier : BaseMeshEffect {
    private Text m_kText;
	private RawImage m_kBackgroundRawImage;
	private CanvasRenderer canvasRenderer;
	public RenderTexture m_kTargetTexture;
	/// <summary>
	/// Transform and text values from the last capture, compared each frame in Update to detect
	/// changes.
	/// </summary>
	private Vector3 previousPos;
	private Vector3 previousScl;
	private Quaternion previousRot;
	private string previousText;

	//Pseudo Bounds of the text
	private float textWidth;
	private float textHeight;

	//Materials
	public Material _materialToRenderText;
	public Material _materialToRenderPostProcess;
	/// <summary>
	/// Per-object copies made in Start, so editing shader values never alters the shared material
	/// assets.
	/// </summary>
	private Material _materialToRenderInstance;
	private Material _materialToRenderPostProcessInstance;

	//Inner Stroke
	public bool _innerStroke;
	public Color _innerStrokeColor;
	public float _innerStrokeAmount;

	//Shadows
	public bool _shadow;
	public float _shadowDistance;
	public Vector2 _shadowDirection;
	public Color _shadowColor;
	public bool _shadowGradient;
	public Color _shadowGradientColor;

	//Overlay Texture
	public bool _overlayTexture;
	public Texture _overlayTextureObject;

	//Stroke
	public bool _stroke;
	public Color _strokeColor;
	public float _strokeAmount;
	public bool _strokeGradient;
	public Color _strokeGradientColor;

	//Internal Variables
	//Basically used for changing the Materials for rendering
	//and sending the proper shader variables aroudn

	//We store the textbounds for the shader, so that it covers the entire text
	private Vector4 textbounds;
	/// <summary>
	/// Scratch vector, used first for the padded capture size and then for the background position.
	/// </summary>
	private Vector3 temp;
    private List<UIVertex> m_kVertices = new List<UIVertex>();

    private bool fromUpdate;
    /// <summary>
    /// Set by ForceUpdate or by a detected change, and cleared only after a capture completes.
    /// </summary>
    private bool dirty;
	private bool isUpdating;
	/// <summary>
	/// Appended to this object's name to find or create its background sibling, so each text keeps
	/// one background across enable cycles.
	/// </summary>
	readonly string BG_SUFFIX = "__BG_IMG";



	void CloneTransform (Transform _from) {
		previousScl = _from.localScale;
		previousRot = _from.localRotation;
		previousPos = _from.localPosition;
	}
    
    protected override void Start() {

		//Setting shader if null
		if(_materialToRenderPostProcess == null) {
			_materialToRenderPostProcess = Resources.Load<Material>("Shaders/PostProcess/Materials/Stroke");
		}
		// Relies on OnEnable having already found or created the background image.
		m_kBackgroundRawImage.material = (Material)Instantiate(_materialToRenderPostProcess);
		_materialToRenderPostProcessInstance = m_kBackgroundRawImage.material;
		//Casting stuff
        previousText = string.Empty;
        m_kText = GetComponent<Text>();
        canvasRenderer = GetComponent<CanvasRenderer>();

		//Setting shader if null
		if(_materialToRenderText == null) {
			_materialToRenderText = Resources.Load<Material>("Shaders/PostProcess/Materials/FancyTextMaterial");
		}
		_materialToRenderInstance = (Material)Instantiate(_materialToRenderText);
		m_kText.material = _materialToRenderInstance;
	}

	protected override void OnDestroy() {
		if (m_kBackgroundRawImage && m_kBackgroundRawImage.gameObject) {
		}
	}

	protected override void OnEnable () {
		// The background is a sibling rather than a child, so it is not captured when the text is
		// moved to the render canvas.
		Transform t = transform.parent.FindChild (name + BG_SUFFIX);
		if (t == null) {
			//Creating new RawImage for texct Render
			GameObject _go = new GameObject (name + BG_SUFFIX);
			_go.transform.SetParent (transform.parent);
			m_kBackgroundRawImage = _go.AddComponent<RawImage> ();
			m_kBackgroundRawImage.raycastTarget = false;
			CanvasGroup _group = _go.AddComponent<CanvasGroup> ();
			_group.interactable = false;
			_group.blocksRaycasts = false;
		} else {
			m_kBackgroundRawImage = t.gameObject.GetComponent<RawImage> ();
		}
		m_kBackgroundRawImage.transform.localScale = Vector3.one;
		isUpdating = false;
		m_kText.material = _materialToRenderInstance;
	}

	/// <summary>
	/// Capturing sets the text alpha to 0, so it is restored here to make the plain text visible
	/// again.
	/// </summary>
	protected override void OnDisable () {
		if (canvasRenderer) {
			canvasRenderer.SetAlpha (1.0f);
		}
		m_kText.material = null;
	}
    protected override void Awake()
    {
		m_kText = GetComponent<Text>();
		canvasRenderer = GetComponent<CanvasRenderer>();
	}

    //Pseudo Utility to estimate bounds of the current text
    public override void ModifyMesh(VertexHelper vh)
    {
        // GetUIVertexStream gives six vertices per glyph quad (two triangles), while the helper
        // stores four per quad, so the quad count converts between them: 3 glyphs give 18 stream
        // vertices and a stride of 12.
        m_kVertices.Clear();
        vh.GetUIVertexStream(m_kVertices);

        UIVertex vt;
		vt = new UIVertex ();
		int stride = (m_kVertices.Count / 6) * 4;
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;

		//Generating a Pseudo 4 rect bounds of the current text
		for (int index = 0; index < stride; index += 4)
        {
			// Corners are read as top-left, top-right, bottom-right and bottom-left, so each
			// corner updates only the edges it can extend.
			vh.PopulateUIVertex(ref vt, index);
            minX = Mathf.Min(minX, vt.position.x);
            maxY = Mathf.Max(maxY, vt.position.y);
			vh.PopulateUIVertex(ref vt, index + 1);
            maxX = Mathf.Max(maxX, vt.position.x);
            maxY = Mathf.Max(maxY, vt.position.y);
			vh.PopulateUIVertex(ref vt, index + 2);
            maxX = Mathf.Max(maxX, vt.position.x);
            minY = Mathf.Min(minY, vt.position.y);
			vh.PopulateUIVertex(ref vt, index + 3);
            minX = Mathf.Min(minX, vt.position.x);
            minY = Mathf.Min(minY, vt.position.y);
        }
		textWidth = maxX - minX;
        textHeight = maxY - minY;
		// Stored as (minX, maxX, minY, maxY), which the capture code uses to centre the
		// background.
		textbounds = new Vector4 (minX, maxX, minY, maxY);

		//UV transformation so that the current text is covered in 0-1 UV Space
		for (int i = 0; i < stride; i++) {
			vh.PopulateUIVertex (ref vt, i);
			// Maps the text rectangle onto 0 to 1, so a vertex at minX plus half the width gets u
			// equal to 0.5, letting the shader spread gradients and overlays across the whole
			// text.
			vt.uv1 = new Vector2 ((vt.position.x - minX) / textWidth, (vt.position.y - minY) / textHeight);
			vh.SetUIVertex (vt, i);
		}
	}

	public void ForceUpdate() {		//Forcing an Update
		dirty = true;
	}

	void RefreshMaterialValues() {
		// The material the text is currently drawn with, normally the instance assigned in Start
		// or OnEnable.
		Material mat = canvasRenderer.GetMaterial ();
		//Setting Up Inner stroke Shader Variables
		mat.SetInt ("_FontSize", m_kText.fontSize);
		mat.SetColor ("_Color", m_kText.color);
		mat.SetInt ("_StrokeOn", _innerStroke ? 1 : 0);
		mat.SetColor ("_StrokeColor", _innerStrokeColor);
		mat.SetFloat ("_StrokeAmount", _innerStrokeAmount);

		//Setting Up Shadow Shader Variables
		mat.SetInt ("_ShadowsOn", _shadow ? 1 : 0);
		mat.SetFloat ("_ShadowDistance", _shadowDistance);
		mat.SetVector ("_ShadowDirection", new Vector4 (_shadowDirection.x, _shadowDirection.y, 0, 0));
		mat.SetColor ("_ShadowColor", _shadowColor);
		mat.SetInt ("_ShadowsGradientOn", _shadowGradient ? 1 : 0);
		mat.SetColor ("_ShadowColorTop", _shadowGradientColor);

		//Setting Up Overlay Texture Variables
		mat.SetInt ("_TextureOn", _overlayTexture ? 1 : 0);
		mat.SetTexture ("_OverTex", _overlayTextureObject);

		if (_stroke) {//If stroke is requested we change the stroke material for rendering
			m_kBackgroundRawImage.material = _materialToRenderPostProcessInstance;
			mat = m_kBackgroundRawImage.material;
			mat.SetColor ("_StrokeOutColor", _strokeColor);
			mat.SetFloat ("_StrokeOutAmount", _strokeAmount);
			mat.SetInt ("_StrokeGradientOn", _strokeGradient ? 1 : 0);
			mat.SetColor ("_StrokeColorTop", _strokeGradientColor);
		} else {
			// Without stroke the background draws with no custom material.
			m_kBackgroundRawImage.material = null;
		}
	}

	// Update is called once per frame
	void Update () {

		//Trigger notification
		dirty |= !previousPos.Equals (transform.localPosition) || !previousScl.Equals (transform.localScale) || !previousRot.Equals (transform.localRotation) || !previousText.Equals (m_kText.text);
		if (dirty && !isUpdating) {
			StartCoroutine (RenderCanvasToTexture ());
		}
	}

	//To Update the Text Effect texture
    IEnumerator RenderCanvasToTexture()
    {
        // When the text is too small to measure or has no material, nothing happens and dirty
        // stays set, so Update retries the next frame.
        if (textWidth > 1.0f && textHeight > 1.0f && canvasRenderer.GetMaterial () != null)
        {
            Canvas rendererCanvas = UIManager.GetTextRenderCanvas ();
			CameraStrokeRenderer camStrokeRen = rendererCanvas.GetComponentInChildren<CameraStrokeRenderer>();

			Debug.Log ("Rendering");
			RefreshMaterialValues ();

			Camera cam = rendererCanvas.GetComponentInChildren <Camera>();
			if (cam != null) {
				//Moving the background and the capturing camera to encapsulate the text
                if (m_kBackgroundRawImage != null)
                {
                    // Pads the text by 50 units plus 10 percent on each axis, so a 200 by 40 text
                    // gives a 270 by 94 capture area, leaving room for the outer stroke.
                    temp.x = (textWidth + 50 + textWidth * 0.1f);
                    temp.y = (textHeight + 50 + textHeight * 0.1f);
                    temp.z = 1;
					m_kBackgroundRawImage.GetComponent<RectTransform>().sizeDelta = new Vector2(temp.x, temp.y);

					// An orthographic size of half the height (47 in that example) and a matching
					// aspect make the camera frame exactly the capture area.
					cam.orthographicSize = temp.y / 2;
					cam.aspect = temp.x / (temp.y);

					//Creating a new Rendertexture to hold text Information
					if (m_kTargetTexture == null || m_kTargetTexture.width != (int)temp.x || m_kTargetTexture.height != (int)temp.y) {
						if (m_kTargetTexture != null) {
							m_kTargetTexture.Release ();
							Destroy (m_kTargetTexture);
						}
						m_kTargetTexture = new RenderTexture ((int)temp.x, (int)temp.y, 16);
					}
						
					m_kBackgroundRawImage.material.SetTexture ("_MainTex", m_kTargetTexture);
					m_kBackgroundRawImage.texture = m_kTargetTexture;
					temp = m_kBackgroundRawImage.gameObject.transform.localPosition;

					//Calculating the precise mid of the bounding rect
					temp.x = (textbounds.x + textbounds.y) / 2.0f;
					temp.y = (textbounds.z + textbounds.w) / 2.0f;
					temp.z = 50;
					// Places the background at the centre of the measured text relative to the
					// text's own position, with a depth offset of 50.
					m_kBackgroundRawImage.transform.localPosition = gameObject.transform.localPosition + temp;

					camStrokeRen._background = m_kBackgroundRawImage;
					camStrokeRen._text = m_kText;
				}
				canvasRenderer.SetAlpha(1.0f);

				//Zeroing our Transform Information and Layer for rendering
				Transform par = transform.parent;
				int l = this.gameObject.layer;
				int sibling = transform.GetSiblingIndex();
				// The text is moved to the render canvas with identity transform, centred
				// alignment and a dedicated layer, so the camera sees it alone and centred in its
				// frame.
				transform.SetParent(rendererCanvas.transform, false);

				Debug.Log("Current position is : " + m_kBackgroundRawImage.transform.localPosition);

				Vector3 localpos = transform.localPosition;
				Vector3 localscl = transform.localScale;
				Quaternion localrot = transform.localRotation;
				TextAnchor a = m_kText.alignment;
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				transform.localRotation = Quaternion.identity;
				m_kText.alignment = TextAnchor.MiddleCenter;
				
				int temporaryLayer = LayerMask.NameToLayer( "Text Rendering" );
				this.gameObject.layer = temporaryLayer;
				cam.targetTexture = m_kTargetTexture;

				RenderTexture.active = m_kTargetTexture;
				cam.enabled = true;
				isUpdating = true;

				isUpdating = false;
				// Forces the canvas to rebuild the moved text before the single manual render.
				Canvas.ForceUpdateCanvases();
				cam.Render();
				cam.enabled = false;
				RenderTexture.active = null;

				//Restoring Old Transform Information
				transform.localPosition = localpos;
				transform.localScale = localscl;
				transform.localRotation = localrot;
				m_kText.alignment = a;
				this.gameObject.layer = l;
				transform.SetParent(par, false);
				transform.SetSiblingIndex(sibling);
				// After capture the original glyphs are hidden, leaving only the background image
				// showing the rendered result.
				canvasRenderer.SetAlpha (0.0f);
			}
			// Caching the restored state keeps the next Update from triggering the same capture
			// again.
			CloneTransform (transform);
			previousText = m_kText.text;
			dirty = false;
			Debug.Log ("Ended rendering");
		}
		// All the work above runs synchronously in the frame the coroutine starts.
		yield return null;
    }
}
